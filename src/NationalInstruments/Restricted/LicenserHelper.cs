/*
 * Static helpers that locate installed assembly files through registry entries under
 * HKEY_LOCAL_MACHINE and that encrypt and decrypt license strings. GetPathFromRegistry first
 * builds a path from the current version's install directory, then falls back to each subkey of
 * the licenses key, returning the first candidate file that exists. Encryption uses
 * CryptoFactory.Default with Base64 text. ASCII text goes through Encrypt and DecryptBase64, and
 * UTF-16 text through the RegLicense pair. GetHighestLicenseVersionString scans the folder named
 * by the license manager key for the largest version token in matching file names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using NationalInstruments.Internal;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LicenserHelper
    {
        private const string LicenseManagerKey = "SOFTWARE\\National Instruments\\License Manager";
        private const string MeasurementStudioKey = "Software\\National Instruments\\Measurement Studio";
        private const string CurrentVersionValue = "__MStudioCurrentVersion";
        private const string InstallDirValue = "InstallDir";
        private const string LicensesKey = "Software\\National Instruments\\Measurement Studio\\VS2008\\DotNET\\Licenses";

        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private LicenserHelper()
        {
        }

        /// <summary>
        /// Null and empty input come back unchanged, so callers can still test for null; e.g.
        /// "C:\X" becomes "C:\X\".
        /// </summary>
        private static string EnsureTrailingBackslash(string path)
        {
            if (path == null || path.Length == 0)
                return path;
            if (path[path.Length - 1] == '\\')
                return path;

            return path + '\\';
        }

        private static string GetInstallPathFromRegistry(string fileName)
        {
            string path = null;
            using (RegistryKey studioKey = Registry.LocalMachine.OpenSubKey(MeasurementStudioKey))
            {
                if (studioKey == null)
                    return null;

                // A missing or non-string version value gives a null path, because "as string"
                // turns other value types into null.
                string version = studioKey.GetValue(CurrentVersionValue) as string;
                if (version != null)
                {
                    using (RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(MeasurementStudioKey + "\\" + version))
                    {
                        if (versionKey != null)
                        {
                            path = EnsureTrailingBackslash(versionKey.GetValue(InstallDirValue) as string);
                            if (path != null)
                                path = string.Format(CultureInfo.InvariantCulture, "{0}DotNET\\Assemblies\\{1}", path, fileName);
                        }
                    }
                }
            }
            return path;
        }

        internal static string GetPathFromRegistry(string fileName)
        {
            string path = GetInstallPathFromRegistry(fileName);
            if (path != null && File.Exists(path))
                return path;

            // Reset so a first-stage path that was built but does not exist is never returned.
            path = null;
            foreach (RegistryPathEntry entry in GetLicenseRegistryEntries())
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(entry.RegistryPath))
                {
                    if (key == null)
                        continue;

                    path = EnsureTrailingBackslash(key.GetValue(entry.KeyName) as string);
                    if (path != null)
                    {
                        // The path is the directory from the entry's KeyName value, then its
                        // AppendFilePath, each ending in a backslash, then fileName; subkeys are
                        // tried in enumeration order.
                        path = EnsureTrailingBackslash(string.Format(CultureInfo.InvariantCulture, "{0}{1}", path, entry.AppendFilePath));
                        path = string.Format(CultureInfo.InvariantCulture, "{0}{1}", path, fileName);
                        if (File.Exists(path))
                            return path;

                        // Cleared so a failed candidate from the last entry is not returned.
                        path = null;
                    }
                }
            }
            return path;
        }

        private static RegistryPathEntry[] GetLicenseRegistryEntries()
        {
            List<RegistryPathEntry> entries = new List<RegistryPathEntry>();
            using (RegistryKey licensesKey = Registry.LocalMachine.OpenSubKey(LicensesKey))
            {
                if (licensesKey != null)
                {
                    foreach (string subKeyName in licensesKey.GetSubKeyNames())
                        entries.Add(new RegistryPathEntry(LicensesKey + "\\" + subKeyName));
                }
            }
            return entries.ToArray();
        }

        internal static bool FileExists(string fileName)
        {
            return GetPathFromRegistry(fileName) != null;
        }

        /// <summary>
        /// Decrypts with the default algorithm first; if the text contains any character
        /// ContainsNonPrintable rejects, it decrypts again with the fallback algorithm and returns
        /// that result unchecked. Exceptions from Base64 decoding or decryption are not caught
        /// here.
        /// </summary>
        public static string DecryptBase64(string cypherText)
        {
            string plainText = Decrypt(cypherText, CryptoFactory.Default);
            if (ContainsNonPrintable(plainText))
                plainText = Decrypt(cypherText, CryptoFactory.Fallback);

            return plainText;
        }

        private static string Decrypt(string cypherText, SymmetricAlgorithm algorithm)
        {
            byte[] cypherBytes = Convert.FromBase64String(cypherText);
            string plainText;
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(cypherBytes, 0, cypherBytes.Length);
                    plainText = Encoding.ASCII.GetString(output.ToArray()).TrimEnd('\0');
                }
            }
            return plainText;
        }

        internal static string DecryptRegLicense(string cypherText)
        {
            // Unlike DecryptBase64 there is no fallback algorithm, and the bytes are read as
            // UTF-16; bad Base64 or a cryptographic failure returns "" instead of throwing.
            SymmetricAlgorithm algorithm = CryptoFactory.Default;
            string plainText = "";
            try
            {
                byte[] cypherBytes = Convert.FromBase64String(cypherText);
                using (MemoryStream output = new MemoryStream())
                {
                    using (CryptoStream crypto = new CryptoStream(output, algorithm.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(cypherBytes, 0, cypherBytes.Length);
                        plainText = Encoding.Unicode.GetString(output.ToArray()).TrimEnd('\0');
                    }
                }
            }
            catch (CryptographicException)
            {
            }
            catch (FormatException)
            {
            }
            return plainText;
        }

        public static string Encrypt(string plainText)
        {
            SymmetricAlgorithm algorithm = CryptoFactory.Default;
            byte[] plainBytes = Encoding.ASCII.GetBytes(plainText);
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(plainBytes, 0, plainBytes.Length);
                    // FlushFinalBlock writes the padded last block into output before it is read;
                    // without it the Base64 would lack the final block.
                    crypto.FlushFinalBlock();
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        internal static string EncryptRegLicense(string plainText)
        {
            SymmetricAlgorithm algorithm = CryptoFactory.Default;
            // UTF-16 here matches DecryptRegLicense, so output from Encrypt and from
            // EncryptRegLicense cannot be read by each other's decrypt method.
            byte[] plainBytes = Encoding.Unicode.GetBytes(plainText);
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(plainBytes, 0, plainBytes.Length);
                    crypto.FlushFinalBlock();
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        private static bool ContainsNonPrintable(string text)
        {
            foreach (char c in text)
            {
                // Any character below 23 or above '~' (126) counts as non-printable; e.g. 'A' (65)
                // passes, while a tab (9) or 'é' (233) fails.
                if (c < 23 || c > '~')
                    return true;
            }
            return false;
        }

        internal static string GetHighestLicenseVersionString()
        {
            string highest = string.Empty;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicenseManagerKey))
            {
                // The Licenses value names the folder that is searched for files matching the
                // pattern below.
                string licensesPath = key.GetValue("Licenses") as string;
                DirectoryInfo directory = new DirectoryInfo(licensesPath);
                foreach (FileInfo file in directory.GetFiles("MStudio_*.lc"))
                {
                    // The name without extension is split on underscores, and the fourth piece is
                    // taken as the version; e.g. "A_B_C_15" gives "15", and a name with fewer than
                    // four pieces makes parts[3] throw.
                    string[] parts = Path.GetFileNameWithoutExtension(file.FullName).Split('_');
                    // The comparison is ordinal and ignores case, not numeric, so "9" ranks above
                    // "10".
                    if (string.Compare(highest, parts[3], StringComparison.OrdinalIgnoreCase) < 0)
                        highest = parts[3];
                }
            }
            return highest;
        }
    }
}
