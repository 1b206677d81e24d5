/*
 * Reads screen size, device, OS and app version details once, in the constructor, and serves them
 * unchanged through read-only properties to shared code via the Xamarin.Forms IDeviceDetail
 * dependency. Nothing is refreshed later, so a rotation or other change after construction is not
 * reflected.
 */
using System;
using Evnenor.MobileCore;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.DeviceDetail))]

namespace Evnenor.Ehsip.Droid
{
	public class DeviceDetail : IDeviceDetail
	{

		int _screenWidth;
		int _screenHeight;
		double _density;
		string _manufacturer = null;
		string _operatingSystem = null;
		string _firmwareVersion = null;
		string _hardwareVersion = null;
		string _appVersion = null;

		public DeviceDetail()
		{
			Init();
		}

		void Init()
		{
			DisplayMetrics displayMetrics = Resources.System.DisplayMetrics;

			Context context = Android.App.Application.Context;

			_density = displayMetrics.Density;
			// Width and height are stored in density-independent units: pixels divided by density,
			// then truncated. For example, 1080 px at density 2.625 gives 411.43, stored as 411.
			_screenWidth = (int)(displayMetrics.WidthPixels / (float)_density);
			_screenHeight = (int)(displayMetrics.HeightPixels / (float)_density);
			// Manufacturer and model are joined with a pipe, giving text such as "Maker|Model".
			_manufacturer = string.Format("{0}|{1}", Android.OS.Build.Manufacturer, Android.OS.Build.Model);
			_hardwareVersion = Android.OS.Build.Hardware;
			_firmwareVersion = Android.OS.Build.VERSION.Release;
			// This holds the Xamarin.Forms platform name; the Android release number goes into
			// _firmwareVersion instead.
			_operatingSystem = Device.RuntimePlatform;
			// The version name comes from this app's own package info, read with no extra flags.
			_appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
		}

		public double Density
		{
			get
			{
				return _density;
			}
		}

		public int ScreenWidth
		{
			get
			{
				return _screenWidth;
			}
		}

		public int ScreenHeight
		{
			get
			{
				return _screenHeight;
			}
		}

		public string Manufacturer
		{
			get
			{
				return _manufacturer;
			}
		}

		public string OperatingSystem
		{
			get
			{
				return _operatingSystem;
			}
		}

		public string HardwareVersion
		{
			get
			{
				return _hardwareVersion;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return _firmwareVersion;
			}
		}

		public string AppVersion
		{
			get
			{
				return _appVersion;
			}
		}
	}
}
