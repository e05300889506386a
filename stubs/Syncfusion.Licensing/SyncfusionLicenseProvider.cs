// Stand-in for the Syncfusion.Licensing library, which no package registry serves here: only the members this app calls.
// There is no licence to check against, so no key is ever accepted.

namespace Syncfusion.Licensing
{
    public enum Platform
    {
        Xamarin
    }

    public static class SyncfusionLicenseProvider
    {
        private static string registeredKey;

        /// <summary>Keeps the key for later validation.</summary>
        public static void RegisterLicense(string key)
        {
            registeredKey = key;
        }

        /// <summary>Always refuses: returns false with a message saying why.</summary>
        public static bool ValidateLicense(Platform platform, out string message)
        {
            message = string.IsNullOrEmpty(registeredKey)
                ? "No Syncfusion licence key has been registered for " + platform + "; the licence is not valid."
                : "The registered Syncfusion licence key is not valid for " + platform + ".";
            return false;
        }
    }
}
