/*
 * Reads and writes per-user application settings as string values under
 * HKEY_CURRENT_USER\Software\<ProductName>. Subkeys keep separate groups, and booleans are stored
 * as "1" or "0". It also reads the Windows registered owner and organization, and registers file
 * extension associations. Read methods fall back to defaults on missing keys or errors, and
 * association writes swallow failures.
 */
#region

using System;
using Microsoft.Win32;
using System.Windows.Forms;
using SYTAREX.Services;

#endregion

namespace SYTAREX.Services
{
    public static class sytarexRegistry
    {
        #region Public members

        /// <summary>
        /// Set once from Application.ProductName when the class is first used; it is a public
        /// field, and every settings path reads its value at call time.
        /// </summary>
        public static string ProductName =
            Application.ProductName;

        #endregion

        #region Private members

        private const string ROOTKEY_SETTINGS = "HKEY_CURRENT_USER\\Software\\";

        #endregion

        #region Public functions and properties

        /// <summary>
        /// Each access returns a new instance; the instances keep no state and only forward to the
        /// static methods here.
        /// </summary>
        public static sytarexRegistryAppSetting AppSetting
        {
            get
            {
                return
                    new sytarexRegistryAppSetting();
            }
        }

        public static sytarexRegistryFormSettings FormSetting
        {
            get
            {
                return
                    new sytarexRegistryFormSettings();
            }
        }

        #endregion Public functions and properties

        #region ApplicationRegitration

        public static string WindowsRegisteredOwner
        {
            get
            {
                // Registry.GetValue returns the "" default when the value is missing, but null
                // when the key itself does not exist.
                return
                    (string)Registry.GetValue(
                        "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion",
                        "RegisteredOwner",
                        "");
            }
        }

        public static
            string WindowsRegisteredOrganization
        {
            get
            {
                return
                    (string)Registry.GetValue(
                        "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion",
                        "RegisteredOrganization",
                        "");
            }
        }

        #endregion ApplicationRegitration

        #region FileAssociation

        /// <summary>
        /// Registers an extension under HKEY_CLASSES_ROOT and also under the current user's
        /// classes, so double-clicking a file runs the application with the file path as its
        /// argument.
        /// </summary>
        public static void CreateAssociation(
            string ApplicationPath,
            string IconPath,
            string ApplicationName,
            string Description,
            string Extension
            )
        {
            if (
                !Extension.StartsWith(
                        "."))
            {
                // Example: "abc" becomes ".abc", the type key becomes "abc_auto_file", and the
                // command is the quoted application path followed by "%1" in quotes.
                Extension =
                    "." +
                    Extension;
            }

            // Removes every dot, so ".tar.gz" gives the type key "targz_auto_file".
            string shortExtension =
                Extension.Replace(
                    ".",
                    "");
            string extensionKey =
                string.Format(
                    "{0}_auto_file",
                    shortExtension);
            string openCommand =
                string.Format(
                    "\"{0}\" \"%1\"",
                    ApplicationPath);

            string
                applicationLabel =
                ApplicationPath;
            if (applicationLabel.Contains(
                    "\\"))
            {
                // Keeps only the file name after the last backslash; this is the entry added to
                // the Open With list.
                applicationLabel =
                    applicationLabel.Substring(
                        applicationLabel.LastIndexOf(
                            "\\") + 1);
            }
            string
                applicationPrompt =
                ApplicationPath;
            if (applicationPrompt.Contains(
                    "."))
            {
                applicationPrompt =
                    applicationPrompt.Substring(
                        0,
                        applicationPrompt.LastIndexOf(
                            ".") - 1);
            }

            // set local machine association
            try
            {
                // Associate extension with our file type
                SetRegistryValue(
                    Registry.ClassesRoot,
                    Extension,
                    null,
                    extensionKey);

                // Set description of our file type
                SetRegistryValue(
                    Registry.ClassesRoot,
                    extensionKey,
                    null,
                    Description);

                // The ",0" suffix selects the first icon resource in IconPath.
                SetRegistryValue(
                    Registry.ClassesRoot,
                    string.Format(
                        "{0}\\DefaultIcon",
                        extensionKey),
                    null,
                    string.Format(
                        "{0},0",
                        IconPath));

                // Hook up the open command of our app to the file extension
                SetRegistryValue(
                    Registry.ClassesRoot,
                    string.Format(
                        "{0}\\shell\\open\\command",
                        extensionKey),
                    null,
                    openCommand);
            }
            catch
            {
            }

            // set user association
            try
            {
                // SetRegistryValue catches its own errors, so a failed machine-wide write does not
                // stop these per-user writes.
                SetRegistryValue(
                    Registry.CurrentUser,
                    string.Format(
                        "Software\\Classes\\{0}",
                        Extension),
                    null,
                    extensionKey);
                // Unlike the machine-wide key, the per-user type key gets an empty description.
                SetRegistryValue(
                    Registry.CurrentUser,
                    string.Format(
                        "Software\\Classes\\{0}",
                        extensionKey),
                    null,
                    "");
                SetRegistryValue(
                    Registry.CurrentUser,
                    string.Format(
                        "Software\\Classes\\{0}\\shell\\open\\command",
                        extensionKey),
                    null,
                    openCommand);
                // Stores the application under entry "a", and MRUList "a" puts that entry first in
                // Explorer's Open With list for the extension.
                SetRegistryValue(
                    Registry.CurrentUser,
                    string.Format(
                        "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\OpenWithList",
                        Extension),
                    "a",
                    applicationLabel);
                SetRegistryValue(
                    Registry.CurrentUser,
                    string.Format(
                        "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\OpenWithList",
                        Extension),
                    "MRUList",
                    "a");
            }
            catch
            {
            }
        }

        /// <summary>
        /// CreateSubKey opens or creates the key for writing; a null Name sets the key's default
        /// value, and any exception is ignored.
        /// </summary>
        private static void SetRegistryValue(
            RegistryKey root,
            string Path,
            string Name,
            string Value)
        {
            try
            {
                RegistryKey key =
                    root.CreateSubKey(
                        Path);
                key.SetValue(
                    Name,
                    Value);
                key.Close();
            }
            catch (Exception)
            {
            }
        }

        #endregion FileAssociation

        #region SaveApplicationSetting

        public static void SaveSetting(
            string Name,
            string Value)
        {
            SaveSetting(
                Name,
                Value,
                "");
        }

        /// <summary>
        /// Opens the settings key read-only and returns null if it does not exist; the returned key
        /// stays open for the caller. SubKey must not be null, and "" means the product root.
        /// </summary>
        public static RegistryKey GetSettingKey(
            string SubKey)
        {
            RegistryKey key =
                Registry.CurrentUser;

            string basekeyname = "Software\\" + ProductName +"\\";

            if (SubKey.Length >
                0)
            {
                basekeyname =
                    basekeyname + SubKey + "\\";
            }

            // Mono's registry takes a trailing backslash as part of the key's name.
            key =
                key.OpenSubKey(
                    basekeyname.TrimEnd('\\')
                    );

            return
                key;
        }

        public static void SaveSetting(
            string Name,
            string Value,
            string SubKey)
        {
            // Registry.SetValue needs the hive name in the path and creates missing keys. Example:
            // SubKey "FormSettings\Main" writes under
            // HKEY_CURRENT_USER\Software\<ProductName>\FormSettings\Main.
            string basekeyname =
                SettingsRootKey;

            if (
                SubKey.Length >
                0
                )
            {
                basekeyname =
                    basekeyname +
                    SubKey +
                    "\\";
            }

            Registry.SetValue(
                basekeyname,
                Name,
                Value);
        }


        #endregion SaveApplicationSetting

        #region SaveApplicationSettingBool

        public static void SaveSettingBool(
            string Name,
            bool Value)
        {
            SaveSettingBool(
                Name,
                Value,
                "");
        }

        public static void
            SaveSettingBool(
            string Name,
            bool
                Value,
            string
                SubKey)
        {
            string boolString;

            // Stored as "1" or "0", the form LoadSettingBool and SafeDataCaster.ToBool read back.
            if (Value == true)
            {
                boolString =
                    "1";
            }
            else
            {
                boolString =
                    "0";
            }

            SaveSetting(
                Name,
                boolString,
                SubKey);
        }

        #endregion SaveApplicationSettingBool

        #region GetApplicationSetting

        public static string
            LoadSetting(
            string Name,
            string
                DefaultValue)
        {
            return LoadSetting(
                Name,
                DefaultValue,
                "");
        }

        public static
            string
            LoadSetting(
            string Name,
            string DefaultValue,
            string
                SubKey)
        {
            string
                basekeyname =
                SettingsRootKey;

            if (
                SubKey.Length >
                0
                )
            {
                basekeyname =
                    basekeyname +
                    SubKey +
                    "\\";
            }

            object
                ValueObject =
                null;

            try
            {
                // GetValue returns DefaultValue when the name is missing and null when the key is
                // missing; errors are swallowed.
                ValueObject =
                    Registry.GetValue(
                        basekeyname,
                        Name,
                        DefaultValue);
            }
            catch
            {
            }

            string
                ValueString =
                "";

            // Non-string values, such as a DWORD written by another tool, also give DefaultValue.
            if (
                ValueObject ==
                null || !(ValueObject is string)
                )
            {
                ValueString =
                    DefaultValue;
            }
            else
            {
                ValueString =
                    ValueObject.ToString();
            }

            return
                ValueString;
        }

        public static
            bool
            SettingExists(
            string Name,
            string
                SubKey)
        {
            string
                basekeyname =
                SettingsRootKey;
            if (
                SubKey.Length >
                0
                )
            {
                basekeyname =
                    basekeyname +
                    SubKey +
                    "\\";
            }

            try
            {
                // Any value type counts as existing; a missing key or name, or a read error, gives
                // false.
                return
                    Registry.GetValue(
                        basekeyname,
                        Name,
                        null) != null;
            }
            catch
            {
            }

            return
                false;
        }

        public static
            bool
            LoadSettingBool(
            string Name,
            bool
                DefaultValue,
            string
                SubKey)
        {
            // Uses "" as the default, so a missing value and a stored empty string both give
            // DefaultValue.
            string
                BoolString =
                LoadSetting(
                    Name,
                    "",
                    SubKey);

            if (BoolString.Length == 0
                )
            {
                return
                    DefaultValue;
            }

            // Only exactly "1" is true; "0", "true" and any other text give false.
            if (BoolString.CompareTo(
                    "1")
                ==
                0)
            {
                return
                    true;
            }

            return
                false;
        }

        #endregion GetApplicationSetting

        #region WindowsRegisteredSettings

        private static string SettingsRootKey
        {
            get
            {
                // Full path including the hive name, ending in a backslash, e.g.
                // "HKEY_CURRENT_USER\Software\Foo\" for product Foo.
                return ROOTKEY_SETTINGS + ProductName +"\\";
            }
        }

        #endregion
    }
}
