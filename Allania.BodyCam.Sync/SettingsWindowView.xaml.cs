/*
 * Lets the user pick a storage drive, write it to the application's config file, and clear log
 * files. The constructor fills the drive list and preselects the saved StorageDrive value. Saving
 * writes the combo text back through AddUpdateAppSettings and reports the result in a message
 * dialog. Clearing logs empties the shared log folder except for the event log file.
 */
using FirstFloor.ModernUI.Windows.Controls;
using DALROTO.Middleware.GlobalConfigurationManager;
using Allania.BodyCam.Sync.Control;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Allania.BodyCam.Sync
{
    public partial class SettingsWindowView : ModernWindow
    {
        Brush defaultBackground;
        private IConfigurationManager configurationManager = new DALROTO.Middleware.GlobalConfigurationManager.Configuration.ConfigurationManager();

        public SettingsWindowView()
        {

            NameValueCollection appSetting = ConfigurationManager.AppSettings;
            InitializeComponent();
            // Keeps the save button's background brush as it was right after InitializeComponent
            // applied the XAML.
            defaultBackground = _btnSave.Background;
            _btnSave.Click += (s, ex) => this._btnSave_Click(s, ex);
            var allDrives = DriveInfo.GetDrives();
            cboDrive.Items.Clear();

            // A blank first entry lets the user choose no drive; saving then stores an empty
            // StorageDrive value.
            cboDrive.Items.Add("");
            foreach (DriveInfo drive in allDrives)
            {
                // Drives whose root name begins with A or B, such as "A:\", are left out of the
                // list.
                if(!drive.Name.StartsWith("A") && !drive.Name.StartsWith("B"))
                    cboDrive.Items.Add(drive.Name);
            }
            // Setting Text shows the drive saved in StorageDrive, such as "D:\", against the
            // listed items.
            cboDrive.Text = appSetting["StorageDrive"];
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            base.Template.FindName("ContentFrame", this);
        }
        /// <summary>
        /// Event : clear all the text log files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnClearLogFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Logs");
                // GetFiles lists only the folder's top level, so subfolders and their files are
                // kept; every other file except "Event Logs.txt" is deleted.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    if (fileInfo.Name != "Event Logs.txt")
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }
                new MessageDialog("All log files cleared!", "", MessageImageUri.Success, this);
            }
            catch(Exception ex)
            {
                // A failure part way through leaves already deleted files gone; the dialog shows
                // the exception message, which includes the case of a missing Logs folder.
                new MessageDialog(ex.Message, "", MessageImageUri.Warning, this);
            }
            
        }

        /// <summary>
        /// Name : save button client events of settings view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> settingModel = new Dictionary<string, string>
              {
                {"StorageDrive",  cboDrive.Text }
              };

            if (AddUpdateAppSettings(settingModel))
            {
                new MessageDialog("Setting saved successful!", "", MessageImageUri.Success, this);
            }
            else
            {
                new MessageDialog("Unable to save settings! Please try again later", "", MessageImageUri.Warning, this);
            }
        }
        
        private void _btnTestConnection_Click(object sender, RoutedEventArgs e)
        {

        }

        private void _btnSaveFile_Click(object sender, RoutedEventArgs e)
        {

        }

        private void _btnSaveFileBuffer_Click(object sender, RoutedEventArgs e)
        {

        }

        private void _btnTestConnectionFile_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Name : method for saving to settings
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        static bool AddUpdateAppSettings(Dictionary<string, string> entries)
        {
            try
            {

                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = config.AppSettings.Settings;
                // Each entry is added when its key is absent and overwritten otherwise, with the
                // value trimmed, so " D:\ " is stored as "D:\".
                foreach (var key in entries.Keys.ToArray())
                {
                    if (settings[key] == null)
                        settings.Add(key, entries[key].Trim());
                    else
                        settings[key].Value = entries[key].Trim();
                }
                // Modified mode writes back only changed settings; RefreshSection then makes later
                // ConfigurationManager.AppSettings reads, such as the next opening of this window,
                // see the new value instead of the cached one.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
                return true;
            }
            catch (ConfigurationErrorsException)
            {
                Trace.WriteLine("Error Saving Settings");
                return false;
            }
        }

        private void clearControl()
        {
        }
    }
}
