/*
 * Keeps a most-recent-first list of file paths in settings values RecentFile1, RecentFile2 and so
 * on under the RecentFiles sub key, and mirrors it as items under a menu item. Add and remove load
 * the stored list, rebuild it in memory, pad it with empty strings to NumRecentFiles and save it,
 * and every save rebuilds the menu. Clicking an item raises OpenRecentFile with the full path kept
 * in the item's Tag. The menu item must be set through a constructor before any method that
 * touches the menu is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace SYTAREX.Services
{
	public class sytarexRecentFileList
	{
        #region Constants
        private const string KEY_VALUE = "RecentFile";
        private const string SUB_KEY = "RecentFiles";
        #endregion

        #region Members
        /// <summary>
        /// Largest number of entries loaded, kept and written; the two-argument constructor sets it
        /// without building the menu.
        /// </summary>
        public int NumRecentFiles = 5;

        private ToolStripMenuItem mobjRecentFilesMenuItem;
        #endregion

        #region Events
        public event OpenRecentFileHandler OpenRecentFile;
        #endregion

        #region Constructors
        public sytarexRecentFileList()
        {
        }

        public sytarexRecentFileList(ToolStripMenuItem RecentFilesMenuItem, int NumRecentFiles)
        {
            mobjRecentFilesMenuItem = RecentFilesMenuItem;
            this.NumRecentFiles = NumRecentFiles;
        }

        /// <summary>
        /// Subscribes the optional handler and builds the menu at once from stored settings, using
        /// the default of five entries.
        /// </summary>
        public sytarexRecentFileList(ToolStripMenuItem RecentFilesMenuItem, OpenRecentFileHandler OpenRecentFile = null)
        {
            mobjRecentFilesMenuItem = RecentFilesMenuItem;
            if (OpenRecentFile != null)
                this.OpenRecentFile += OpenRecentFile;
            InitRecentFilesMenu();
        }
        #endregion

        #region Private Methods
        [DllImport("shell32.dll", EntryPoint = "SHAddToRecentDocs")]
        public static extern void SHAddToRecentDocs(uint uFlags,
                                            [MarshalAs(UnmanagedType.LPWStr)] String pv);

        private enum ShellAddRecentDocs
        {
            SHARD_PIDL = 0x00000001,
            SHARD_PATHA = 0x00000002,
            SHARD_PATHW = 0x00000003
        }
        #endregion

        #region Public Methods
        public void InitRecentFilesMenu()
        {
            mobjRecentFilesMenuItem.DropDownItems.Clear(); // Reset the Menu

            foreach (string recentFile in LoadRecentFileList())
            {
                string name = sytarexFileSpec.ExtractName(recentFile);
                ToolStripMenuItem item = new ToolStripMenuItem(name, null, new EventHandler(RecentFilesMenuItem_Click));
                item.Tag = recentFile;
                item.ToolTipText = recentFile;
                mobjRecentFilesMenuItem.DropDownItems.Add(item);
            }
            // The parent menu is disabled when no entries were loaded, so an empty submenu never
            // opens.
            mobjRecentFilesMenuItem.Enabled = mobjRecentFilesMenuItem.DropDownItems.Count > 0;
        }

        /// <summary>
        /// Places FileName first, then earlier entries not already present (case-insensitive), up
        /// to NumRecentFiles. For example, with a limit of 3 and stored a, b, c, adding d gives d,
        /// a, b and adding b gives b, a, c.
        /// </summary>
        public void AddRecentFile(string FileName)
        {
            List<string> recentFiles = LoadRecentFileList();
            List<string> newFileList = new List<string>();
            newFileList.Add(FileName);
            foreach (string fullFileName in recentFiles)
            {
                if (newFileList.Count >= NumRecentFiles)
                    break;
                if (!StringInList(newFileList, fullFileName))
                    newFileList.Add(fullFileName);
            }
            // Empty strings overwrite leftover stored slots, so a later load stops at the first
            // blank.
            while (newFileList.Count < NumRecentFiles)
                newFileList.Add("");
            SaveRecentFileList(newFileList);
        }

        /// <summary>
        /// Hands the path to the Windows shell recent-documents list as a wide string; any
        /// exception from the call is swallowed.
        /// </summary>
        private void AddFileToRecentFilesList(string fileName)
        {
            try
            {
                SHAddToRecentDocs((uint)ShellAddRecentDocs.SHARD_PATHW, fileName);
            }
            catch
            {
            }
        }

        public void RemoveRecentFile(string FileName)
        {
            List<string> recentFiles = LoadRecentFileList();
            List<string> newFileList = new List<string>();
            int count = 0;
            foreach (string fullFileName in recentFiles)
            {
                if (count++ > NumRecentFiles)
                    break;
                // Every case-insensitive match is dropped and later entries move up one slot.
                if (string.Compare(fullFileName, FileName, StringComparison.OrdinalIgnoreCase) != 0)
                    newFileList.Add(fullFileName);
            }
            while (newFileList.Count < NumRecentFiles)
                newFileList.Add("");
            SaveRecentFileList(newFileList);
        }
        #endregion

        #region Reg Interface
        private List<string> LoadRecentFileList()
        {
            List<string> recentFileList = new List<string>();
            string recentFile;
            int count = 1;
            // Reads values RecentFile1, RecentFile2 and so on, stopping at the first empty one or
            // after NumRecentFiles entries.
            do
            {
                recentFile = sytarexRegistry.LoadSetting(KEY_VALUE + count, "", SUB_KEY);
                if (recentFile.Length > 0)
                {
                    recentFileList.Add(recentFile);
                    count++;
                    if (count > NumRecentFiles)
                        break;
                }
            }
            while (recentFile.Length > 0);
            return recentFileList;
        }

        private void SaveRecentFileList(List<string> RecentFileList)
        {
            int count = 1;
            foreach (string fileName in RecentFileList)
            {
                // Writes slot by slot from 1; slots beyond the list's length are left untouched.
                sytarexRegistry.SaveSetting(KEY_VALUE + count, fileName, SUB_KEY);
                count++;
            }
            InitRecentFilesMenu();
        }
        #endregion

        #region Event Handlers
        private void RecentFilesMenuItem_Click(Object sender, System.EventArgs e)
        {	// Click handler for the Recent Files menue item.
            // Tag holds the full path set in InitRecentFilesMenu, while the item text shows only
            // the name, without folder or extension.
            if (OpenRecentFile != null)
                OpenRecentFile(((ToolStripMenuItem)sender).Tag.ToString());
        }
        #endregion

        private bool StringInList(List<string> theList, string theString)
        {
            foreach (string listString in theList)
            {
                if (string.Compare(theString, listString, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }
	}
}
