/*
 * Declares a page class that adds no members of its own and takes all behaviour from
 * BaseContentPage closed over MenuViewModel.
 */
using Evnenor.MobileCore;
using Evnenor.Ehsip.ViewModels;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Microsoft.AppCenter;
using Xamarin.Essentials;
using Plugin.Media;
using SkiaSharp.Extended.Svg;
using Microsoft.WindowsAzure.MobileServices;
using Plugin.Permissions.Abstractions;
using System.Net.Http;

namespace Evnenor.Ehsip
{
    public class MenuPageBase : BaseContentPage<MenuViewModel>
    {        
        /// <summary>
        /// The empty body means construction only runs the base class's parameterless constructor.
        /// </summary>
        public MenuPageBase()
        {                    
        }
    }
}
