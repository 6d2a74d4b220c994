/*
 * Holds process-wide static strings (version, asset path and two Base64 values) that any code can
 * read or set; none has a default, so each stays null until assigned.
 */
namespace FenneDor
{
    public class AppSettings
    {
        static string _versionString;
        public static string VersionString { get => _versionString; set => _versionString = value; }

        static string s_assetPath;
        public static string AssetPath { get => s_assetPath; set => s_assetPath = value; }

        static string s_base64Modulus;
        public static string Base64Modulus { get => s_base64Modulus; set => s_base64Modulus = value; }

        static string s_base64D;
        public static string Base64D { get => s_base64D; set => s_base64D = value; }
    }
}
