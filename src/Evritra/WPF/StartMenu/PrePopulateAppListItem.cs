using System;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// One default favourite of PrepopulateApp.xml. Items sort by Weight, lowest first.
    /// </summary>
    public class PrePopulateAppListItem : IComparable<PrePopulateAppListItem>
    {
        public string Name { get; set; }

        public string ShortcutPath { get; set; }

        public string TargetPath { get; set; }

        public int Weight { get; set; }

        public int CompareTo(PrePopulateAppListItem other)
        {
            return Weight.CompareTo(other.Weight);
        }
    }
}
