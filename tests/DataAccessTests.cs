/*
 * Tests for DataAccess, which reads its file paths from the static RuntimeSetting fields. The
 * constructor sets those fields before each test and Dispose clears them afterwards. The
 * zero-attach flag is also static, so Dispose resets it. Each test starts from GetMenuItem and
 * passes its Folder's SortedArray and FolderButton to GetSortedArray or GetFolderButton. The tests
 * then check which of the five items come through and how their commands are built.
 */
using System;
using System.Linq;
using Evritra.SmartRecovery.StartMenu.DataAccess;
using Evritra.SmartRecovery.StartMenu.DataAccess.Entity;
using Evritra.SmartRecovery.StartMenu.DataAccess.Settings;
using Xunit;

namespace SyriVik.Tests
{
    public class DataAccessTests : IDisposable
    {
        private readonly IDataAccess mDataAccess = new DataAccess();

        public DataAccessTests()
        {
            // Every path shares the C:\App root, so later asserts can check file names by prefix
            // or by exact match.
            RuntimeSetting.installPath = @"C:\App";
            RuntimeSetting.primaryRescuePath = @"C:\App\Rescue.exe";
            RuntimeSetting.enrollPath = @"C:\App\Enroll.exe";
        }

        public void Dispose()
        {
            // The chained assignment nulls all three paths. Resetting isZeroAttachMode keeps a
            // test that sets it to true from removing ManageRepair from the next test's expected
            // five items.
            RuntimeSetting.installPath = RuntimeSetting.primaryRescuePath = RuntimeSetting.enrollPath = null;
            RuntimeSetting.isZeroAttachMode = false;
        }

        /// <summary>
        /// The expected item order. ManageRepair comes first, so Skip(1) gives the list that
        /// zero-attach mode should produce.
        /// </summary>
        private static readonly string[] sNames = { "ManageRepair", "Recover", "Backup", "Technicianmode", "Setting" };

        private static string[] Names(SortedArray[] items)
        {
            return items.Select(i => i.Name).ToArray();
        }

        [Fact]
        public void GetMenuItem_ReadsTheShippedConfigInOrder()
        {
            Folder folder = mDataAccess.GetMenuItem();

            Assert.Equal(sNames, Names(folder.SortedArray));
            Assert.Empty(folder.FolderButton.Items);
        }

        [Fact]
        public void GetSortedArray_DropsManageRepairOnlyInZeroAttachMode()
        {
            SortedArray[] items = mDataAccess.GetMenuItem().SortedArray;

            Assert.Equal(sNames, Names(mDataAccess.GetSortedArray(items)));

            RuntimeSetting.isZeroAttachMode = true;
            // The same items array is filtered again, so only the flag differs between the two
            // calls.
            Assert.Equal(sNames.Skip(1), Names(mDataAccess.GetSortedArray(items)));
        }

        [Fact]
        public void GetFolderButton_BuildsTheFiveButtonsOnce()
        {
            Folder folder = mDataAccess.GetMenuItem();

            FolderButton result = mDataAccess.GetFolderButton(folder.FolderButton, folder.SortedArray);

            // Assert.Same shows that GetFolderButton fills the FolderButton it is given and
            // returns that same object.
            Assert.Same(folder.FolderButton, result);
            Assert.Equal(sNames, result.Items.Select(b => b.Name));
            Assert.Equal(new[] { "Manage Repair", "Recover", "Backup", "Technician Mode", "Settings" }, result.Items.Select(b => b.DisplayName));
            Assert.Equal(new[] { true, false, false, false, true }, result.Items.Select(b => b.IsSilence));
            Assert.All(result.Items, b => Assert.Equal(32, b.Icon.Width));

            FolderButtonItem repair = result.Items[0];
            // The repair command's path is built under the install path, so it starts with C:\App
            // and ends with EControTray\Ecrt.exe.
            Assert.EndsWith(@"EControTray\Ecrt.exe", repair.SilenceCommand.FileName);
            Assert.StartsWith(@"C:\App", repair.SilenceCommand.FileName);
            Assert.Equal(@"C:\App\Rescue.exe", result.Items[1].SilenceCommand.FileName);
            Assert.Equal("restore", result.Items[2].CommandOriginal.Parameter);
            Assert.Equal("restore -technicianMode", result.Items[3].CommandOriginal.Parameter);
            Assert.Equal(@"C:\App", result.Items[3].CommandOriginal.WorkingDirectory);
            Assert.Equal(@"C:\App\Enroll.exe", result.Items[4].SilenceCommand.FileName);
            Assert.Equal("start", result.Items[4].SilenceCommand.Parameter);

            // A second call on the same Folder must not append duplicates, so the count has to
            // stay at 5.
            mDataAccess.GetFolderButton(folder.FolderButton, folder.SortedArray);
            Assert.Equal(5, folder.FolderButton.Items.Count);
        }

        [Fact]
        public void GetFolderButton_InZeroAttachModeHasNoManageRepair()
        {
            RuntimeSetting.isZeroAttachMode = true;
            Folder folder = mDataAccess.GetMenuItem();

            FolderButton result = mDataAccess.GetFolderButton(folder.FolderButton, folder.SortedArray);

            Assert.Equal(sNames.Skip(1), result.Items.Select(b => b.Name));
        }
    }
}
