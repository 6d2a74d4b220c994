using FenneDor.Models;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenneDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            AboutInfo.HowToUse = ReadAsset(AboutInfo.HowToUseFile);
            AboutInfo.LearnMore = ReadAsset(AboutInfo.LearnMoreFile);
            AboutInfo.CopyRight = ReadAsset(AboutInfo.CopyRightFile);
            AboutInfo.Licenses = ReadAsset(AboutInfo.LicensesFile);
            AboutInfo.UserLicense = ReadAsset(AboutInfo.UserLicenseFile);
            MainPage = new NavigationPage(new MainPage());
        }

        static string ReadAsset(string fileName)
        {
            return File.ReadAllText(Path.Combine(AppSettings.AssetPath, fileName));
        }
    }
}
