using System;
using FenneDor;

namespace FenneDor.Models
{
    public class AboutInfo
    {
        public static string Version => AppSettings.VersionString;

        public static string LearnMoreFile => "app_info.html";

        public static string CopyRightFile => "copyright_info.html";

        public static string LicensesFile => "license_info.html";

        public static string DeveloperCreditsFile => LicensesFile;

        public static string UserLicenseFile => "user_license_info.html";

        public static string HowToUseFile => "how_to_use.html";

        public static string LearnMore { get; set; }
        public static string HowToUse { get; set; }
        public static string CopyRight { get; set; }
        public static string Licenses { get; set; }
        public static string DeveloperCredits { get; set; }
        public static string UserLicense { get; set; }
    }

    public class AboutListItem_UI
    {
        private bool _hasDetailedContents = true;

        public string Title { get; set; }
        public string Value { get; set; }

        public bool HasDetailedContents
        {
            get { return _hasDetailedContents; }
            set { _hasDetailedContents = value; }
        }

        public bool HasValueInLined
        {
            get { return !_hasDetailedContents; }
        }
    }
}
