/*
 * Collects Android screen metrics along with device, OS and app version strings once, when the
 * object is constructed, and exposes them through read-only properties. The constructor runs Init,
 * which is the only place the fields are assigned. Later changes such as screen rotation are
 * therefore never reflected.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;

namespace Evnenor.MobileCore.Droid
{
    /// <summary>
    /// Android implementation of IDeviceDetail.
    /// </summary>
    public class DeviceDetail : IDeviceDetail
    {
        private int _screenWidth;
        private int _screenHeight;
        private double _density;

        private string _manufacturer;
        private string _operatingSystem;
        private string _firmwareVersion;
        private string _hardwareVersion;
        private string _appVersion;

        public DeviceDetail()
        {
            Init();
        }

        private void Init()
        {
            DisplayMetrics metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            Context context = Android.App.Application.Context;
            _density = metrics.Density;
            // Converts pixels to density-independent units and truncates toward zero, e.g. 1080 px
            // at density 2.625 gives 411.43, stored as 411.
            _screenWidth = (int)(metrics.WidthPixels / _density);
            _screenHeight = (int)(metrics.HeightPixels / _density);

            // Manufacturer and model are joined with a '|' separator, so callers must split on it
            // to recover either part.
            _manufacturer = string.Format("{0}|{1}", Build.Manufacturer, Build.Model);
            _hardwareVersion = Build.Hardware;
            _firmwareVersion = Build.VERSION.Release;
            // Comes from Xamarin.Forms Device rather than Android Build, so this holds the
            // platform name, not a version.
            _operatingSystem = Device.RuntimePlatform;
            // Flags 0 request no extra package data; VersionName is the version string of this
            // app's own package.
            _appVersion = context.PackageManager.GetPackageInfo(context.PackageName, (PackageInfoFlags)0).VersionName;
        }
        public double Density
        {
            get { return _density; }
        }

        public int ScreenWidth
        {
            get { return _screenWidth; }
        }

        public int ScreenHeight
        {
            get { return _screenHeight; }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
        }

        public string OperatingSystem
        {
            get { return _operatingSystem; }
        }

        public string HardwareVersion
        {
            get { return _hardwareVersion; }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        public string AppVersion
        {
            get { return _appVersion; }
        }
    }
}
