using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using EvritraLogLibrary;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// Built-in actions of the settings menu; the values are Constant's PWM_* messages.
    /// </summary>
    public enum UserApiIndex
    {
        USER_API_LockComputer = Constant.PWM_LOCK_COMPUTER,
        USER_API_OpenUserFolder = Constant.PWM_OPEN_USER_FOLDER,
        USER_API_OpenUserDocument = Constant.PWM_OPEN_USER_DOC,
        USER_API_OpenUserPicture = Constant.PWM_OPEN_USER_PIC,
        USER_API_OpenUserMusic = Constant.PWM_OPEN_USER_MUSIC,
        USER_API_SwitchUser = Constant.PWM_SWITCH_USER,
        USER_API_ShowDeskTop = Constant.PWM_SHOW_DESKTOP
    }

    /// <summary>
    /// The arguments of ShellExecute for an item that runs no built-in action.
    /// </summary>
    public struct shellExecuteParas
    {
        public string ope;
        public string file;
        public string paras;
        public string dirPara;
        public int showMode;
    }

    public struct settingsItems
    {
        public string name;
        public int index;
        public int useApiIndex;
        public shellExecuteParas paras;
    }

    /// <summary>
    /// Reads the settings menus from config.xml beside the executable:
    /// /Configure/Settings[@type]/Item with name, and either useApiIndex or ope, file, paras, dirPara and showMode.
    /// </summary>
    public class ConfigHelp
    {
        public const string ConfigFileName = "config.xml";

        /// <summary>
        /// Gives the items of the menu of this type, each with its array position as index. A
        /// missing menu, file or a file that cannot be read gives null and false.
        /// </summary>
        public bool getSettingsItems(int type, out settingsItems[] items)
        {
            items = null;
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);
            try
            {
                XElement menu = XDocument.Load(file).Root.Elements("Settings")
                                    .FirstOrDefault(s => (int?)s.Attribute("type") == type);
                if (menu == null)
                {
                    LogUtils.WriteErrorInfo("getSettingsItems no settings of type[{0}] in [{1}]", type, file);
                    return false;
                }
                items = menu.Elements("Item").Select((item, i) => new settingsItems()
                {
                    name = (string)item.Attribute("name") ?? string.Empty,
                    index = i,
                    useApiIndex = (int?)item.Attribute("useApiIndex") ?? 0,
                    paras = new shellExecuteParas()
                    {
                        ope = (string)item.Attribute("ope"),
                        file = (string)item.Attribute("file"),
                        paras = (string)item.Attribute("paras"),
                        dirPara = (string)item.Attribute("dirPara"),
                        showMode = (int?)item.Attribute("showMode") ?? 1
                    }
                }).ToArray();
                return true;
            }
            catch (Exception e)
            {
                LogUtils.WriteErrorInfo("getSettingsItems failed. file[{0}], ErrMsg[{1}]", file, e.Message);
                return false;
            }
        }
    }
}
