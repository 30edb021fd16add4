/*
 * Tests ConfigHelp reading the start menu settings for type 1 and for an unknown type. They check
 * that every shown entry has text and a tooltip in the ResMgr singleton. They also check that
 * List.Sort orders PrePopulateAppListItem objects by Weight.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.WPF.StartMenu;
using Xunit;

namespace SyriVik.Tests
{
    public class StartMenuConfigTests
    {
        [Fact]
        public void GetSettingsItems_ReadsTheShippedMenuWithPositionsAsIndexes()
        {
            settingsItems[] items;
            Assert.True(new ConfigHelp().getSettingsItems(1, out items));

            // Each item's index equals its position in the array, from 0 to length minus 1.
            Assert.Equal(Enumerable.Range(0, items.Length), items.Select(i => i.index));
            Assert.Equal(new[] { "username", "separator" }, items.Take(2).Select(i => i.name));
            // Nonzero useApiIndex values run 1 through 7 in order. Entries with 0, such as
            // ControlPanel, carry an open verb and a file in paras instead.
            Assert.Equal(Enumerable.Range(1, 7), items.Where(i => i.useApiIndex > 0).Select(i => i.useApiIndex));
            settingsItems shell = items.Single(i => i.name == "ControlPanel");
            Assert.Equal(0, shell.useApiIndex);
            Assert.Equal("open", shell.paras.ope);
            Assert.Equal("control.exe", shell.paras.file);
            // Every menu entry that shows a resource string has its text and tooltip.
            foreach (settingsItems item in items.Where(i => i.name != "username" && i.name != "separator"))
            {
                Assert.NotNull(ResMgr.GetInstance().GetString(item.name));
                Assert.NotNull(ResMgr.GetInstance().GetString(item.name + "_Tips"));
            }
        }

        [Fact]
        public void GetSettingsItems_UnknownTypeGivesNoItems()
        {
            settingsItems[] items;
            // Type 2 yields false and sets the out array to null.
            Assert.False(new ConfigHelp().getSettingsItems(2, out items));
            Assert.Null(items);
        }

        [Fact]
        public void PrePopulateAppListItem_SortsByWeight()
        {
            List<PrePopulateAppListItem> list = new[] { 3, 1, 2 }
                .Select(w => new PrePopulateAppListItem() { Name = "app" + w, Weight = w }).ToList();

            // The default comparison orders items by Weight, so inputs 3, 1, 2 come out as app1,
            // app2, app3.
            list.Sort();

            Assert.Equal(new[] { "app1", "app2", "app3" }, list.Select(i => i.Name));
        }
    }
}
