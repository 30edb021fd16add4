/*
 * Builds a Folder from MenuConfig.xml. Each Item element under the root becomes one SortedArray
 * entry in document order, holding its Name attribute, and FolderButton starts empty so buttons
 * can be added later.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evritra.SmartRecovery.StartMenu.DataAccess.Entity;

namespace Evritra.SmartRecovery.StartMenu.DataAccess.Readers
{
    public static class ReaderMenuConfig
    {
        public const string MenuConfigFileName = "MenuConfig.xml";

        /// <summary>
        /// Reads MenuConfig.xml from beside this assembly into a Folder with no buttons yet.
        /// </summary>
        public static Folder XmlMenuConfigReader()
        {
            // The file is found from the assembly's location on disk, not from the current working
            // directory.
            string path = Path.Combine(Path.GetDirectoryName(typeof(ReaderMenuConfig).Assembly.Location), MenuConfigFileName);
            // An Item without a Name attribute gives a null Name; a missing or malformed file
            // throws to the caller.
            return new Folder()
            {
                SortedArray = XDocument.Load(path).Root.Elements("Item")
                                .Select(item => new SortedArray() { Name = (string)item.Attribute("Name") })
                                .ToArray(),
                FolderButton = new FolderButton()
            };
        }
    }
}
