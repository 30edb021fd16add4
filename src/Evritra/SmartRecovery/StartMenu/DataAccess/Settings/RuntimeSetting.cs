using Evritra.SmartRecovery.StartMenu.DataAccess.Properties;

namespace Evritra.SmartRecovery.StartMenu.DataAccess.Settings
{
    /// <summary>
    /// Settings that the library's caller sets before it builds the menu.
    /// </summary>
    public static class RuntimeSetting
    {
        public static string installPath;
        public static string primaryRescuePath;
        public static string enrollPath;
        public static bool isZeroAttachMode;

        public static string GetLocalizationDescriptionByKey(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.Culture);
        }
    }
}
