/*
 * Android sign-in for the shared App.MobileClient, registered as the Xamarin.Forms dependency for
 * IAuthenticator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models.Common;
using Microsoft.WindowsAzure.MobileServices;
using Android.Webkit;
using Plugin.CurrentActivity;
[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.Authenticator))]

namespace Evnenor.Ehsip.Droid
{
	public class Authenticator : IAuthenticator
	{
		public async Task<MobileServiceUser> Authenticate()
		{
			MobileServiceUser user = null;
			// Any exception during login is swallowed and null is returned, so callers must treat
			// null as not signed in.
			try
			{
				user = await App.MobileClient.LoginAsync(CrossCurrentActivity.Current.Activity, "saml", new Dictionary<string, string>());
			}
			catch (Exception)
			{
			}
			return user;
		}

		public void ClearCookies()
		{
            // Lollipop (API 21) added the callback-taking RemoveAllCookies; older releases only
            // have the synchronous RemoveAllCookie.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                CookieManager.Instance.RemoveAllCookies(null);
            }
            else
            {
                CookieManager.Instance.RemoveAllCookie();
            }
        }
    }
}
