using FenneDor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenneDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutDetailPage : ContentPage
    {
        public AboutDetailPage(AboutListItem_UI item)
        {
            InitializeComponent();
            Title = item.Title;
            DetailWebView.Source = new HtmlWebViewSource { Html = item.Value };
        }
    }
}
