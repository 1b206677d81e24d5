/*
 * Starts the CurrentActivity plugin when the process starts, so Authenticator can reach the
 * foreground activity for login.
 */
using Android.App;
using Android.Runtime;
using System;
using Plugin.CurrentActivity;

namespace Evnenor.Ehsip.Droid
{
	[Application(Debuggable = false)]
	public class MainApplication : Application
	{
		public MainApplication(IntPtr handle, JniHandleOwnership transer): base (handle, transer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			CrossCurrentActivity.Current.Init(this);
		}
	}
}
