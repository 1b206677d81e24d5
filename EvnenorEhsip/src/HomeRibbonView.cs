/*
 * A row of three equal-width coloured tab buttons whose selection is held in SelectedIndex.
 * Tapping a tab sets the index, which dims every other tab to half opacity and then raises
 * SelectedIndexChanged. Setting the index that is already selected does nothing and raises no
 * event.
 */
using System;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// The tabs over the reported incidents: 0 new, 1 overdue, 2 unassigned.
    /// </summary>
    public class HomeRibbonView : ContentView
    {
        readonly Button[] _tabs;
        int _selectedIndex;

        public HomeRibbonView()
        {
            // Each tab's array position must match the index passed to CreateTab, because
            // UpdateTabs highlights tabs by position while the click handler sets the passed
            // index.
            _tabs = new[]
            {
                CreateTab("newTab", StringResources.New, "RibbonGreen", 0),
                CreateTab("overdueTab", StringResources.Overdue, "RibbonRed", 1),
                CreateTab("unassignedTab", StringResources.Unassigned, "RibbonBlue", 2)
            };

            var grid = new Grid { ColumnSpacing = 0, HeightRequest = 40 };
            for (var i = 0; i < _tabs.Length; i++)
                grid.Children.Add(_tabs[i], i, 0);
            Content = grid;
            // The field starts at 0, so the first tab shows as selected without any event being
            // raised.
            UpdateTabs();
        }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // This guard keeps repeated taps on the selected tab from raising the event again.
                if (_selectedIndex == value)
                    return;

                _selectedIndex = value;
                UpdateTabs();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        Button CreateTab(string name, string text, string colorKey, int index)
        {
            var tab = new Button
            {
                StyleId = name,
                Text = text,
                TextColor = Color.White,
                FontSize = FontTools.FontSizeSmall,
                CornerRadius = 0,
                BackgroundColor = (Color)Application.Current.Resources[colorKey]
            };
            tab.Clicked += (s, e) => SelectedIndex = index;
            return tab;
        }

        void UpdateTabs()
        {
            for (var i = 0; i < _tabs.Length; i++)
                _tabs[i].Opacity = i == _selectedIndex ? 1 : 0.5;
        }
    }
}
