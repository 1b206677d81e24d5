/*
 * Supplies the pages of an introductory tour. LoadTourItems builds a fixed list of three pages
 * from string resources and bundled image files and selects the first page as CurrentItem. Both
 * properties raise change notifications, so the bound view updates when LoadTourItems runs.
 * LoadTourItems must run before Items or CurrentItem is read, or they are null.
 */
using System.Collections.Generic;
using Evnenor.Ehsip.Models;
using Evnenor.MobileCore;
using Xamarin.Forms;

namespace Evnenor.Ehsip.ViewModels
{
    public class TourViewModel : BaseViewModel
    {
        List<Tour> _items;
        Tour _currentItem;

        public TourViewModel()
        {
            
        }

		public void LoadTourItems()
        {
            // ImageSource.FromFile resolves each image by file name, so these names must match
            // image files shipped with the app.
            Items = new List<Tour>
			{
                new Tour
                {
                    Title = StringResources.Tour_Title1,
                    Description = StringResources.Tour_Description1,
                    TitleIcon = ImageSource.FromFile("tour_icon1.png"),
                    BackgroundImage = ImageSource.FromFile("tour_background1.jpg")
                },
                new Tour
                {
                   Title = StringResources.Tour_Title2,
                    Description = StringResources.Tour_Description2,
                    TitleIcon = ImageSource.FromFile("tour_icon2.png"),
                    BackgroundImage = ImageSource.FromFile("tour_background2.jpg")
                },
                new Tour
                {
                   Title = StringResources.Tour_Title3,
                    Description = StringResources.Tour_Description3,
                    TitleIcon = ImageSource.FromFile("tour_icon3.png"),
                    BackgroundImage = ImageSource.FromFile("tour_background1.jpg")
                }
            };

            // Items is set first, so the bound list already holds the page that CurrentItem points
            // to.
            CurrentItem = Items[0];
        }

		public Tour CurrentItem
        {
            get => _currentItem;
            set => SetPropertyChanged(ref _currentItem, value);
        }

        public List<Tour> Items
        {
            get => _items;
            set => SetPropertyChanged(ref _items, value);
        }
    }
}
