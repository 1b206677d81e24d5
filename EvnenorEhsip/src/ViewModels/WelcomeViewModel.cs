/*
 * Builds the welcome screen text for the stored User. LoadData fetches all sites for the UI
 * language and then chooses a welcome message, a roles message and an SME list. The choice depends
 * on whether the user has a default site with a positive Id and whether the user is an executive
 * admin. LoadData returns at once while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
	{
        string _fullName;
        string _welcomeMessage;
        string _rolesMessage;
        List<Site> _sites;
        List<User> _sme_users_list;
        bool _display_sme;
        bool _display_role_msg;

		public async Task LoadData()
		{
			if (IsBusy)
			{
				return;
			}

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(() =>
				{
					// A User must already be stored through EntityManager; user is dereferenced
					// below without a null check.
					User user = EntityManager.GetEntity<User>();
                    Int16 lang = (Int16)CultureKind.en_US;
                    string cultureName = CultureInfo.CurrentUICulture.Name.Replace("-", "_");
                    if (Enum.IsDefined(typeof(CultureKind), cultureName))
                    {
                        lang = (Int16)(CultureKind)Enum.Parse(typeof(CultureKind), cultureName);
                    }
                    Status = StringResources.Loading;

                    Sites = MobileApiContext.GetAllSitesAsync(lang).Result;

                    FullName = string.Format(StringResources.WP_Hi_UserName, user.FullName);

                    Site site = null;
                    bool isExecutiveAdmin = user.IsExecutiveAdmin;

                    // There are three cases. A non-admin with a default site Id above 0 gets the
                    // site welcome, the roles message and the SME list. An executive admin with
                    // such a site gets the admin message and no role message. Anyone else, for
                    // example a user with a default site Id of 0, gets the no-matching-sites and
                    // contact-admin messages.
                    if(user.DefaultSite != null && user.DefaultSite?.Id > 0 && !isExecutiveAdmin)
                    {
                        // LastOrDefault returns null when the site is missing from the fetched
                        // list, and the user's own default site then gives the name.
                        site = Sites.LastOrDefault(x => x.Id == user.DefaultSite.Id);

                        WelcomeMessage = string.Format(StringResources.WP_Welcome_Message, (site ?? user.DefaultSite).Name);
                        RolesMessage = string.Format(StringResources.WP_Roles_Message);                        
                        SMEUserList = MobileApiContext.GetCurrentUserDefaultSiteSMEsAsync().Result;
                        DisplayRoleMsg = true;
                    }
                    else if (user.DefaultSite != null && user.DefaultSite?.Id > 0 && isExecutiveAdmin)
                    {
                        // LastOrDefault picks the last site with that Id if the list holds
                        // duplicates.
                        site = Sites.LastOrDefault(x => x.Id == user.DefaultSite.Id);

                        WelcomeMessage = string.Format(StringResources.WP_Executive_Admin_Role, (site ?? user.DefaultSite).Name);
                        // RolesMessage and SMEUserList are not set in this branch, so values from
                        // an earlier load remain.
                        DisplayRoleMsg = false;
                    }
                    else
                    {
                        WelcomeMessage = string.Format(StringResources.WP_No_Matching_Sites_Message);
                        RolesMessage = string.Format(StringResources.WP_Contact_System_Admin);
                        DisplayRoleMsg = true;
                    }

                    // True only when an SME list is present and non-empty. The admin and no-site
                    // branches leave SMEUserList as it was, and that value decides this flag.
                    DisplaySME = SMEUserList != null && SMEUserList.Count != 0;
                }));
			}
		}

        public string FullName
		{
            get => _fullName;
            set => SetPropertyChanged(ref _fullName, value);
		}

		public string WelcomeMessage
		{
            get => _welcomeMessage;
            set => SetPropertyChanged(ref _welcomeMessage, value);
		}

		public string RolesMessage
		{
            get => _rolesMessage;
            set => SetPropertyChanged(ref _rolesMessage, value);
		}

        public List<User> SMEUserList
        {
            get => _sme_users_list;
            set => SetPropertyChanged(ref _sme_users_list, value);
        }

        public bool DisplaySME
        {
            get => _display_sme;
            set => SetPropertyChanged(ref _display_sme, value);
        }

        public bool DisplayRoleMsg
        {
            get => _display_role_msg;
            set => SetPropertyChanged(ref _display_role_msg, value);
        }

        public List<Site> Sites
		{
            get => _sites;
            set => SetPropertyChanged(ref _sites, value);
		}
	}
}
