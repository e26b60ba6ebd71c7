/*
 * Forwards every call to sytarexRegistry with the fixed subkey "Settings", so application settings
 * live under HKEY_CURRENT_USER\Software\<ProductName>\Settings.
 */
namespace SYTAREX.Services
{
    public class sytarexRegistryAppSetting
    {
        public void Save(
            string Name,
            string Value)
        {
            sytarexRegistry.SaveSetting(
                Name,
                Value,
                "Settings");
        }

        public string Load(
            string Name)
        {
            // A missing setting reads as an empty string.
            return Load(
                Name,
                "");
        }

        public string Load(
            string Name,
            string DefaultValue)
        {
            return sytarexRegistry.LoadSetting(
                Name,
                DefaultValue,
                "Settings");
        }

        public bool SettingExists(
            string Name)
        {
            // True for a stored value of any registry type, not only strings.
            return sytarexRegistry.SettingExists(
                Name,
                "Settings");
        }

        public void
            SaveBool(
            string Name,
            bool Value)
        {
            sytarexRegistry.SaveSettingBool(
                Name,
                Value,
                "Settings");
        }

        public bool
            LoadBool(
            string Name)
        {
            // A missing or empty value reads as false; only a stored "1" reads as true.
            return sytarexRegistry.LoadSettingBool(
                Name,
                false,
                "Settings");
        }

        public bool
            LoadBool(
            string Name,
            bool Default)
        {
            return sytarexRegistry.LoadSettingBool(
                Name,
                Default,
                "Settings");
        }
    }
}
