/*
 * Shows an about screen as a list: the constructor fills an observable collection of titled
 * entries from AboutInfo, adds one more on iOS, and binds it to MyListView. Tapping a row clears
 * the selection, then shows that entry's value in an alert or pushes a detail page for it.
 */
using FenneDor.Models;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenneDor
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
        ObservableCollection<AboutListItem_UI> _items;
        public ObservableCollection<AboutListItem_UI> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public AboutPage ()
		{
            _items = new ObservableCollection<AboutListItem_UI>
            {
                new AboutListItem_UI { Title = "Version", Value = AboutInfo.Version, HasDetailedContents = false },
                new AboutListItem_UI { Title = "How to Use" , Value = AboutInfo.HowToUse},
                new AboutListItem_UI { Title = "Learn More", Value = AboutInfo.LearnMore},
                new AboutListItem_UI { Title = "Copyright" , Value = AboutInfo.CopyRight},
                new AboutListItem_UI { Title = "Licenses and Credits" , Value = AboutInfo.Licenses},                
            };

            InitializeComponent();

            // Appended after the five shared entries, so on iOS it appears last in the list.
            if(Device.RuntimePlatform == Device.iOS)
            {
                _items.Add(new AboutListItem_UI { Title = "Apple Standard EULA", Value = AboutInfo.UserLicense });
            }

            MyListView.ItemTapped += Handle_ItemTapped;
            MyListView.ItemsSource = Items;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            AboutListItem_UI item = e.Item as AboutListItem_UI;

            ((ListView)sender).SelectedItem = null; //de-select the row

            // Entries flagged as inline show their value in a simple alert; all others open their
            // own detail page.
            if(item.HasValueInLined)
            {
                await DisplayAlert(item.Title, item.Value, "OK");
            }
            else
            {
                // The push is discarded rather than awaited, so the handler returns without
                // waiting for navigation to finish.
                _ = Navigation.PushAsync(new AboutDetailPage(item));
            }
        }
    }
}
