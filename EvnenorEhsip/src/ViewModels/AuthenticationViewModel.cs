/*
 * Signs the user in through App.Authenticator and keeps the result in local storage via
 * EntityManager. GetUserData then marks the first launch and refreshes the current user's identity
 * from the API into CurrentUser and storage.
 */
using Evnenor.MobileCore;
using Evnenor.Ehsip.Storage;
using System;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Microsoft.WindowsAzure.MobileServices;

namespace Evnenor.Ehsip.ViewModels
{
    public class AuthenticationViewModel : PushBaseViewModel
    {
        #region Private Fields

        private User _currentUser;

        private bool _showWelcome;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Unlike GetUserData, this is not wrapped in RunSafe, so an exception from the
        /// authenticator reaches the caller. On success, both the stored MobileServiceUser and User
        /// are cleared before the new user is saved. On failure, only the stored MobileServiceUser
        /// is cleared and the method returns false.
        /// </summary>
        public async Task<bool> Authenticate()
        {
            using (new ModelBusy(this))
            {
                Status = StringResources.Authenticating;

                // This will return a mobile service user if the authentication is successful
                // should be null otherwise
                var authUser = await App.Authenticator.Authenticate();

                if (authUser != null)
                {
                    await EntityManager.ClearEntity<MobileServiceUser>();
                    await EntityManager.ClearEntity<User>();
                    await EntityManager.SaveEntity(authUser);
                }
                else
                {
                    await EntityManager.ClearEntity<MobileServiceUser>();
                }

                return authUser != null;
            }
        }
        public async Task GetUserData()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    // A missing VerifyNewUser record marks the first run. The record is saved and
                    // ShowWelcome is set, so later calls leave ShowWelcome unchanged.
                    var settings = EntityManager.GetEntity<VerifyNewUser>();
                    if (settings == null)
                    {
                        EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();
                        ShowWelcome = true;
                    }

                    // Retrieve current user's identity properties
                    CurrentUser = MobileApiContext.GetCurrentUserIdentityAsync().Result;

                    // Save re-retrieved user to database
                    EntityManager.SaveEntity(CurrentUser).Wait();
                }));
            }
        }

        #endregion Public Methods

        #region Properties

        public User CurrentUser
        {
            get { return _currentUser; }
            set { SetPropertyChanged(ref _currentUser, value); }
        }        

        public bool ShowWelcome
        {
            get { return this._showWelcome; }
            set { SetPropertyChanged(ref this._showWelcome, value); }
        }

        #endregion Properties
    }
}
