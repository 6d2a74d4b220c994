namespace FenneDor
{
    public class AppSettings
    {
        static string _versionString;
        public static string VersionString { get => _versionString; set => _versionString = value; }

        static string s_assetPath;
        public static string AssetPath { get => s_assetPath; set => s_assetPath = value; }
    }
}
