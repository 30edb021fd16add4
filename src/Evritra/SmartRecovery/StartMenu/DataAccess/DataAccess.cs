/*
 * Supplies the start menu's data: the menu folder tree from the menu configuration reader, a
 * filtered list of sorted entries, and a folder button that gets the entries it is missing.
 * GetFolderButton first calls GetSortedArray, which drops "ManageRepair" in zero-attach mode. It
 * then removes every name the button already holds and adds one new item for each remaining
 * recognised name. Each new item gets localized text, an icon and a command built from
 * RuntimeSetting. Names outside the five handled cases add nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.SmartRecovery.StartMenu.DataAccess.Properties;
using System.IO;
using System.Resources;
using Evritra.SmartRecovery.StartMenu.DataAccess.Readers;
using Evritra.SmartRecovery.StartMenu.DataAccess.Settings;

namespace Evritra.SmartRecovery.StartMenu.DataAccess
{
    public class DataAccess : IDataAccess
    {
        /// <summary>
        /// Delegates straight to ReaderMenuConfig.XmlMenuConfigReader and returns its result
        /// unchanged.
        /// </summary>
        public Entity.Folder GetMenuItem()
        {
            return ReaderMenuConfig.XmlMenuConfigReader();
        }

        /// <summary>
        /// Keeps the input order and copies every entry except one named exactly "ManageRepair"
        /// (case-sensitive), which is dropped only while RuntimeSetting.isZeroAttachMode is true;
        /// for example [ManageRepair, Recover] in zero-attach mode gives [Recover]. A null array
        /// throws in the foreach.
        /// </summary>
        public Entity.SortedArray[] GetSortedArray(Entity.SortedArray[] arraySortedItem)
        {
                List<Entity.SortedArray> mList = new List<Entity.SortedArray>();
                foreach (Entity.SortedArray item in arraySortedItem)
                {
                    if (item.Name == "ManageRepair")
                    {
                        // Outside zero-attach mode the repair entry is kept like any other.
                        if (RuntimeSetting.isZeroAttachMode == false)
                        {
                            mList.Add(item);
                        }
                            
                    }
                    else
                    {
                        mList.Add(item);
                    }
                }

                return mList.ToArray();
           
        }

        public Entity.FolderButton GetFolderButton(Entity.FolderButton folderButton,Entity.SortedArray[] sortedArray)
        {
                // Works on a new list, so the removals below leave the caller's array untouched.
                List<Entity.SortedArray> mSortedItem = new List<Entity.SortedArray>(GetSortedArray(sortedArray));
                // Iterates the unfiltered array, so an entry already dropped by GetSortedArray may
                // be removed again; List.Remove then returns false and changes nothing.
                foreach (Entity.SortedArray item in sortedArray)
                {
                    foreach (Entity.FolderButtonItem fbi in folderButton.Items)
                    {
                        // Names are compared exactly and case-sensitively; break stops after the
                        // first button with that name, since one removal per entry is enough.
                        if (item.Name == fbi.Name)
                        {
                            mSortedItem.Remove(item);
                            break;
                        }
                    }
                }

                // Each case takes Name from a fixed index of the unfiltered sortedArray rather
                // than from item. The array must hold at least four entries when "Technicianmode"
                // is reached, and five when "Setting" is, or the index throws
                // IndexOutOfRangeException.
                foreach (Entity.SortedArray item in mSortedItem)
                {
                    // An entry whose name matches none of these cases is skipped without adding a
                    // button.
                    switch (item.Name)
                    {
                        // Runs the tray executable under installPath as a silent command, flagged
                        // with IsSilence.
                        case "ManageRepair":
                            folderButton.AddButton(
                                    new Entity.FolderButtonItem()
                                    {
                                        DisplayName = RuntimeSetting.GetLocalizationDescriptionByKey("STARTMENU_RESTORENAME"),
                                        Icon = Resources.sel_32x32_tools_ui_restore,
                                        SilenceCommand = new Entity.Command() 
                                                                        { 
                                                                            FileName = Path.Combine(RuntimeSetting.installPath, @"EControTray\Ecrt.exe") 
                                                                        },
                                        Name =sortedArray[0].Name,
                                        IsSilence = true
                                    }
                                );
                            break;
                        // Sets a SilenceCommand but not IsSilence, so that flag keeps whatever
                        // default FolderButtonItem gives it.
                        case "Recover":
                                folderButton.AddButton(
                                    new Entity.FolderButtonItem()
                                    {
                                        DisplayName = RuntimeSetting.GetLocalizationDescriptionByKey("STARTMENU_TITLE_RESTORE"),
                                        Icon = Resources.sel_32x32_ui_restore,
                                        SilenceCommand = new Entity.Command()
                                        {
                                            FileName = RuntimeSetting.primaryRescuePath
                                        },
                                        Name = sortedArray[1].Name
                                    });
                            break;
                        // Starts the primary rescue program with the "restore" argument through
                        // CommandOriginal; Path.Combine with one argument returns installPath
                        // unchanged.
                        case "Backup":
                                folderButton.AddButton(
                                    new Entity.FolderButtonItem()
                                    {
                                        DisplayName = RuntimeSetting.GetLocalizationDescriptionByKey("STARTMENU_TITLE_CREATEREADYCD"),
                                        Icon = Resources.sel_32x32_ui_createreadycd,
                                        CommandOriginal = new Entity.Command()
                                        {
                                            FileName = RuntimeSetting.primaryRescuePath,
                                            Parameter = @"restore",
                                            WorkingDirectory = Path.Combine(RuntimeSetting.installPath)
                                        },
                                        Name = sortedArray[2].Name
                                    }
                                );
                            break;
                            // Same program and working directory as Backup, with "-technicianMode"
                            // added to the arguments.
                            case "Technicianmode":
                                folderButton.AddButton(
                                    new Entity.FolderButtonItem()
                                    {
                                        DisplayName = RuntimeSetting.GetLocalizationDescriptionByKey("STARTMENU_TITLE_TECHNICANMODE"),
                                        Icon = Resources.sel_32x32_tools_technicianmode,
                                        CommandOriginal = new Entity.Command()
                                        {
                                            FileName = RuntimeSetting.primaryRescuePath,
                                            Parameter = "restore -technicianMode",
                                            WorkingDirectory = Path.Combine(RuntimeSetting.installPath)
                                        },
                                        Name = sortedArray[3].Name
                                    }
                                );
                            break;
                        // Runs the enroll program with "start" as a silent command.
                        case "Setting":
                            folderButton.AddButton(
                                    new Entity.FolderButtonItem()
                                    {
                                        DisplayName = RuntimeSetting.GetLocalizationDescriptionByKey("STARTMENU_SETTINGSNAME"),
                                        Icon = Resources.sel_32x32_settings_setting,
                                        SilenceCommand = new Entity.Command()
                                        {
                                            FileName =RuntimeSetting.enrollPath,
                                            Parameter = "start",
                                        },
                                        Name = sortedArray[4].Name,
                                        IsSilence = true
                                    }
                                );
                            break;
                    }
                }

                // Returns the same instance it was given, now holding the added buttons.
                return folderButton;
           
        }
    }
}
