using System;
using App.Events;
using Common.Support.Formats;
using Licensing.Crypto;

namespace App.Licensing
{
    /// <summary>
    /// Keeps the trial count and the registration key in the settings, and checks keys against
    /// this machine's identifier.
    /// </summary>
    internal static class TrialManager
    {
        private const int TrialCountKey = 100;
        private const int LicenseKeyKey = 101;
        private const int TrialStarts = 30;

        private static DictionaryNode _settings;

        /// <summary>
        /// Returns the starts left in the trial and takes this one off the count kept in the
        /// settings; zero means the trial has ended.
        /// </summary>
        public static int GetRemainingCount(DictionaryNode settings)
        {
            _settings = settings;
            int remaining = settings.ContainsKey(TrialCountKey) ? NodeConverter.GetInt(settings[TrialCountKey]) : TrialStarts;
            settings[TrialCountKey] = NodeConverter.ToNode(Math.Max(remaining - 1, 0));
            return Math.Max(remaining, 0);
        }

        /// <summary>Whether the settings hold a key that is valid for this machine.</summary>
        public static bool IsRegistered(DictionaryNode settings)
        {
            return settings.ContainsKey(LicenseKeyKey) && LicenseChecker.IsValid(NodeConverter.ToString(settings[LicenseKeyKey]), DeviceId, ProductInfo.Name);
        }

        /// <summary>An identifier of this machine, from its name and its user.</summary>
        public static string DeviceId
        {
            get
            {
                byte[] hash = KeyDeriver.ComputeFoldedHash(Environment.MachineName + Environment.UserName);
                return BitConverter.ToString(hash, 0, 5).Replace("-", string.Empty);
            }
        }

        /// <summary>Checks a key for this machine; a valid key is kept in the settings.</summary>
        public static bool IsKeyValid(string key)
        {
            if (!LicenseChecker.IsValid(key, DeviceId, ProductInfo.Name))
            {
                return false;
            }
            if (_settings != null)
            {
                _settings[LicenseKeyKey] = NodeConverter.ToNode(key);
            }
            return true;
        }
    }
}
