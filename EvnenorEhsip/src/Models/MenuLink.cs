using System;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Menu entry. FaColor is recomputed on each read: transparent for child entries and white for
    /// top-level ones.
    /// </summary>
    public class MenuLink
    {
        public string Title { get; set; }
        public string FaIcon { get; set; }
        public Color FaColor => IsChild ? Color.Transparent : Color.White;
        public Type TargetType { get; set; }
        public bool IsChild { get; set; }
        public Action ClickAction { get; set; }
    }
}
