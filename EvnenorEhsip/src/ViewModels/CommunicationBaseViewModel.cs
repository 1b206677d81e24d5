/*
 * Base for communication and complaint screens. It holds the Communication and its lookup lists,
 * checks required fields and the title, and runs the draft save flow that calls the subclass's
 * SaveCommunication. Results go back to the caller through a showMessage callback that takes a
 * title, a message and a button text. The Sites, Departments, Types, Severity and Categories
 * getters insert a placeholder with Id 0 on read, which ValidateRequiredFields treats as no site
 * chosen.
 */
using Evnenor.Ehsip.Models;
using System;
using Evnenor.MobileCore;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evnenor.Ehsip.ViewModels
{
    public abstract class CommunicationBaseViewModel : BaseViewModel
    {
        private Communication _communication;

        private List<Site> _sites;

        private List<Department> _departments;

        private List<CommunicationType> _types;

        private List<SelectableEntity<CommunicationConcern>> _concerns;

        private List<CommunicationSubtype> _subtypes;

        private List<CommunicationSeverity> _severity;

        private List<CommunicationCategory> _categories;

        private List<User> _owner;

        private List<SelectableEntity<EhsStandardGroup>> _ehsStandardGroup;

        /// <summary>
        /// SaveCommunicationDraft reads Communication.PrefixId after this call to decide between
        /// the success and failure messages.
        /// </summary>
        public abstract System.Threading.Tasks.Task SaveCommunication(bool initialSubmit);

        public enum CommunicationValidationError
        {
            Site,
            Title,
            DepartmentOther
        }

        #region Helper methods


        /// <summary>
        /// Returns an empty array when Communication is null. Site fails when it is null or its Id
        /// is 0 or less, so the Id 0 placeholder counts as unchosen. Title fails when it is empty
        /// or whitespace. DepartmentOther fails only when the department has IsOther set and no
        /// text is given.
        /// </summary>
        public CommunicationValidationError[] ValidateRequiredFields()
        {
            var errors = new List<CommunicationValidationError>();

            if (Communication is object)
            {
                if ((Communication.Site is null) || Communication.Site?.Id <= 0) errors.Add(CommunicationValidationError.Site);
                if (string.IsNullOrWhiteSpace(Communication.Title)) errors.Add(CommunicationValidationError.Title);

                // if department is Other then check if DepartmentOther is with value
                if ((Communication.Department?.IsOther ?? false) && string.IsNullOrWhiteSpace(Communication.DepartmentOther)) errors.Add(CommunicationValidationError.DepartmentOther);
                
            }
                return errors.ToArray();
        }

        /// <summary>
        /// The output order is fixed as Site, Title, Department whatever the input order, and a
        /// repeated error yields only one label.
        /// </summary>
        public string[] HumanizeValidationErrors(CommunicationValidationError[] errors)
        {
            var messages = new List<string>();

            if (errors.Contains(CommunicationValidationError.Site)) messages.Add(StringResources.CC_Site);
            if (errors.Contains(CommunicationValidationError.Title)) messages.Add(StringResources.Title);
            if (errors.Contains(CommunicationValidationError.DepartmentOther)) messages.Add(StringResources.CC_Department);

            return messages.ToArray();
        }

        /// <summary>
        /// The class [^ -~] matches any character outside printable ASCII (space through tilde),
        /// e.g. "Café" matches on "é", and a tab or newline also matches. A null title returns
        /// false; empty titles are left to ValidateRequiredFields.
        /// </summary>
        public bool HasInvalidEnglishTitle()
        {
            var str = Communication.Title;
            if (str == null)
                return false;

            return Regex.Match(str, @"[^ -~]").Success;
        }

        /// <summary>
        /// The checks run in order and only the first failure is shown: required fields, then a
        /// CommunicationDateTime later than now, then a non-ASCII title. SaveCommunication(false)
        /// is called only when all of them pass.
        /// </summary>
        public async System.Threading.Tasks.Task SaveCommunicationDraft(Action<string,string,string> showMessage)
        {
            var errors = ValidateRequiredFields();

            if (errors.Count() == 0)
            {
                if (Communication.CommunicationDateTime > DateTime.Now)
                {
                    showMessage(StringResources.Communication_Complaint, StringResources.Validation_Communication_DateTime_Future, StringResources.IR_OK);
                }
                else if (HasInvalidEnglishTitle())
                {
                    showMessage(StringResources.Communication_Complaint, string.Format(StringResources.Validation_English, StringResources.Title), StringResources.IR_OK);
                }
                else
                {
                    await SaveCommunication(false);

                    // A null PrefixId after saving is treated as a failed save.
                    if (Communication.PrefixId != null)
                    {
                        showMessage(StringResources.Save_Communication_Complaint, string.Format(StringResources.Saved_Successfully_Message, Communication.PrefixId), StringResources.OK);

                        // After a successful save, Type Id 5 or IsMediaAttentionRequired adds a
                        // reminder naming the site's divisional leads and regional managers, each
                        // list joined with ", ".
                        if (Communication.Type?.Id == 5 ||
                            Communication.IsMediaAttentionRequired)
                        {
                            var divisionalLeads = await Communication.Site.GetDivisionalLeadsAsync();
                            var regionalManagers = await Communication.Site.GetRegionalManagersAsync();

                            var divisionalLeadsName = string.Join(", ", divisionalLeads.Select(x => x.FullName));
                            var regionalManagersName = string.Join(", ", regionalManagers.Select(x => x.FullName));

                            showMessage(StringResources.Communication_Complaint, string.Format(StringResources.CC_Contact_Reminder, divisionalLeadsName, regionalManagersName, Communication.Site.Name), StringResources.OK);
                        }
                    }
                    else
                    {
                        showMessage(StringResources.Communication_Complaint, StringResources.Please_Contact_Administrator, StringResources.OK);
                    }
                }
            }
            else
            {
                string[] texts = HumanizeValidationErrors(errors);
                // E.g. Site and Title errors put their two labels, joined with ", ", inside the
                // Validation_Required text.
                showMessage(StringResources.Communication_Complaint, string.Format(StringResources.Validation_Required, string.Join(", ", texts)), StringResources.OK);
            }
        }

        /// <summary>
        /// Inserts a placeholder at index id only when no item has that Id, so repeated reads add
        /// nothing. id must not exceed the list's Count, or Insert throws.
        /// </summary>
        public void CreateDefault<T>(List<T> items, string defaultText, int id = 0)
                where T : NamedEntity, new()
        {
            if (items != null && items.FirstOrDefault(x => x.Id == id) == null)
            {
                items.Insert(id, new T
                {
                    Id = id,
                    Name = defaultText
                });
            }
        }

        #endregion

        #region Properties

        public Communication Communication
        {
            get { return _communication; }
            set { SetPropertyChanged(ref _communication, value); }
        }

        public List<Site> Sites
        {
            get
            {
                CreateDefault(_sites, StringResources.Picker_Which_Site);
                return _sites;
            }
            set { SetPropertyChanged(ref _sites, value); }
        }

        public List<Department> Departments
        {
            get
            {
                CreateDefault(_departments, StringResources.Picker_Which_Department);
                return _departments;
            }
            set { SetPropertyChanged(ref _departments, value); }
        }

        public List<CommunicationType> Types
        {
            get
            {
                CreateDefault(_types, StringResources.Picker_Which_Communication_Type);
                return _types;
            }
            set { SetPropertyChanged(ref _types, value); }
        }

        /// <summary>
        /// Concerns, Subtypes, Owner and EhsStandardGroup return their lists unchanged, with no
        /// placeholder.
        /// </summary>
        public List<SelectableEntity<CommunicationConcern>> Concerns
        {
            get { return _concerns; }
            set { SetPropertyChanged(ref _concerns, value); }
        }

        public List<CommunicationSubtype> Subtypes
        {
            get { return _subtypes; }
            set { SetPropertyChanged(ref _subtypes, value); }
        }

        public List<CommunicationSeverity> Severity
        {
            get
            {
                CreateDefault(_severity, StringResources.Picker_How_Communication_Severity);
                return _severity;
            }
            set { SetPropertyChanged(ref _severity, value); }
        }

        public List<CommunicationCategory> Categories
        {
            get
            {
                CreateDefault(_categories, StringResources.Picker_Which_Communication_Category);
                return _categories;
            }
            set { SetPropertyChanged(ref _categories, value); }
        }

        public List<User> Owner
        {
            get { return this._owner; }
            set { SetPropertyChanged(ref this._owner, value); }
        }

        public List<SelectableEntity<EhsStandardGroup>> EhsStandardGroup
        {
            get
            {
                return _ehsStandardGroup;
            }
            set
            {
                SetPropertyChanged(ref _ehsStandardGroup, value);
            }
        }
        #endregion


    }
}
