/*
 * Backs a settings panel with a database connection page and a miscellaneous page, switched by the
 * selection in a list. The constructor loads the BufferSize and UnAssignment app settings into the
 * miscellaneous controls and wires the button handlers. Those handlers save the encoded connection
 * text through the shared configuration manager, write the two app settings back to the
 * executable's config file, or delete files in the common application data log folder. The save
 * and clear handlers log their outcome and show it in a modal message dialog rather than letting
 * exceptions reach the UI.
 */
namespace Allania.BodyCam.Sync
{
    using global::Allania.BodyCam.Sync.Engines.Log4Net;
    using global::Allania.BodyCam.Sync.Control;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using DALROTO.Middleware.GlobalConfigurationManager;
    using System;
    using System.IO;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Interaction logic for UcSetting.xaml
    /// </summary>
    public partial class UcSetting : UserControl
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
             typeof(App));
        /// <summary>
        /// Holds the test button's background as it was right after InitializeComponent.
        /// </summary>
        private Brush defaultBackground;
        /// <summary>
        /// One instance is used by the save handler both to validate and to persist the connection
        /// text.
        /// </summary>
        private IConfigurationManager configurationManager = new DALROTO.Middleware.GlobalConfigurationManager.Configuration.ConfigurationManager();
        public UcSetting()
        {
            // AppSettings returns the config as loaded at startup or at the last RefreshSection
            // call, so these values match what AddUpdateAppSettings last wrote.
            var settings = System.Configuration.ConfigurationManager.AppSettings;
            InitializeComponent();
            defaultBackground = _btnTestConnection.Background;
            // The handler is subscribed before SelectedIndex is set to 0, so that first selection
            // fires it and one page is shown when the control opens.
            this.ListSettings.SelectionChanged +=
            (s, ex) => ListSettingsSelectionChangedEventHandler(s, ex);
            this.ListSettings.SelectedIndex = 0;

            _btnTestConnection.Click += (s, ex) => _btnTestConnection_Click(s, ex);
            _btnSave.Click += (s, ex) => _btnSave_Click(s, ex);
            _btnClearLogFile.Click += (s, ex) => _btnClearLogFile_Click(s, ex);
            _btnSaveFileBuffer.Click += (s, ex) => _btnSaveFileBuffer_Click(s, ex);

            // The indexer returns null for a missing key.
            cboFileBufferSize.Text = settings["BufferSize"];
            // Only the exact string "0" unchecks the box; a missing key, "1" or any other value
            // checks it.
            if (settings["UnAssignment"] == "0")
            {
                this.chkAUC.IsChecked = false;
            }
            else
            {
                this.chkAUC.IsChecked = true;
            }
        }

        /// <summary>
        /// Clear Log Files
        /// </summary>
        /// <param name="sender"> Clear Log File Button </param>
        /// <param name="e"> Event Args </param>
        private void _btnClearLogFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The leading backslash lets this be appended directly to the common application
                // data folder path.
                string Path = @"\Allania\Allania Device File Export Tool\Logs";
                // Creating the folder when it is absent means GetFiles below returns no files
                // instead of throwing, so the success message still appears.
                if (!(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path)))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path);
                }
                DirectoryInfo dInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path);

                // Only files directly in the folder are removed; subfolders and their contents are
                // left.
                foreach (FileInfo file in dInfo.GetFiles())
                {
                    // The comparison is case-sensitive, so only a file named exactly Event
                    // Logs.txt is kept.
                    if (file.Name != "Event Logs.txt")
                    {
                        file.Delete();
                    }
                }

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "All log files cleared!");
                new MessageDialog("All log files cleared!", "", MessageImageUri.Success, Window.GetWindow(this));

            }
            catch (Exception exception)
            {
                // A file that cannot be deleted, for example one still open, stops the loop here;
                // files already deleted stay deleted.
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error " + " ClearLogFile " + exception.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + exception.StackTrace);
                new MessageDialog(exception.Message, "", MessageImageUri.Error, Window.GetWindow(this));
            }
        }

        /// <summary>
        /// Save Button
        /// </summary>
        /// <param name="sender"> Sender </param>
        /// <param name="e"> Event Args </param>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Resets the test result box and its colour first, so stale output does not sit beside
            // the new save result.
            this.clearControl();
            // Only an exactly empty string is rejected here; whitespace-only text goes on to the
            // validity check.
            if (textBox_EncodeString.Text == "")
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "EncodeString is null");
                new MessageDialog("Please enter connection string!", "", MessageImageUri.Warning, Window.GetWindow(this));
                return;
            }

            try
            {
                // Saves only when the configuration manager accepts the text; rejected text gives
                // a warning and nothing is written.
                if (configurationManager.IsValidConfigurationString(
                            textBox_EncodeString.Text))
                {
                    configurationManager.SaveConfiguration(textBox_EncodeString.Text);
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Connection settings updated!");
                    new MessageDialog("Connection settings updated!", "", MessageImageUri.Success, Window.GetWindow(this));
                }
                else
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Invalid format!");
                    new MessageDialog("Invalid format!", "", MessageImageUri.Warning, Window.GetWindow(this));
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error " + " Save Connection setting " + ex.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + ex.StackTrace);
                // Any exception from validation or saving is shown as a privilege message, while
                // the real message and stack trace go to the log.
                new MessageDialog("You not have priviledge to save configuration!", "", MessageImageUri.Error, Window.GetWindow(this));
            }
        }

        /// <summary>
        /// Test Button
        /// </summary>
        /// <param name="sender"> Sender </param>
        /// <param name="e"> Event Args </param>
        private void _btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Save File Buffer
        /// </summary>
        private void _btnSaveFileBuffer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked is not false, so it is stored as "1", which the constructor
                // also reads back as checked.
                Dictionary<string, string> appSettings = new Dictionary<string, string>()
                        {
                            {"BufferSize", cboFileBufferSize.Text},
                            {"UnAssignment", (chkAUC.IsChecked == false ? "0" : "1")}
                        };
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "BufferSize & UnAssignment: " + cboFileBufferSize.Text + " & " + chkAUC.IsChecked);

                // False only when the config write raised ConfigurationErrorsException; other
                // exceptions reach the catch below, which logs without showing a dialog.
                if (AddUpdateAppSettings(appSettings))
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Settings updated successfully!");
                    new MessageDialog("Settings updated successfully!", "", MessageImageUri.Success, Window.GetWindow(this));
                }
                else
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Unable to save settings");
                    new MessageDialog("Unable to save settings", "", MessageImageUri.Warning, Window.GetWindow(this));
                }
            }
            catch (Exception exception)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error " + " SaveFileBuffer " + exception.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Save AppSettings
        /// </summary>
        private bool AddUpdateAppSettings(Dictionary<string, string> entries)
        {
            try
            {
                // ConfigurationUserLevel.None opens the executable's own config file, not a
                // per-user one.
                var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                // Each key is added if absent or overwritten if present, with its value trimmed; a
                // buffer text of " 64 " is stored as "64".
                foreach (var entry in entries.ToArray())
                {
                    if (settings[entry.Key] == null)
                    {
                        settings.Add(entry.Key, entry.Value.Trim());
                    }
                    else
                    {
                        settings[entry.Key].Value = entry.Value.Trim();
                    }
                }
                // Modified mode writes only the properties that changed.
                configFile.Save(ConfigurationSaveMode.Modified);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Save Config Successfully");
                // Without this refresh, later reads of ConfigurationManager.AppSettings in this
                // process would still return the values cached before the save.
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Refreshed config AppSettings");
                return true;
            }
            catch (ConfigurationErrorsException exception)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error Saving Settings " + exception.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + exception.StackTrace);
                System.Diagnostics.Trace.WriteLine("Error Saving Settings");
                return false;
            }
        }

        private void clearControl()
        {
            // Dispatcher.Invoke runs the reset on the UI thread; from a click handler it is
            // already on that thread and runs at once.
            this.Dispatcher.Invoke(() =>
            {
                textBox_TestConnection.Text = "";
                var converter = new System.Windows.Media.BrushConverter();
                // BrushConverter parses the hex colour string into a brush, giving the dark grey
                // used as the reset background.
                textBox_TestConnection.Background = (Brush)converter.ConvertFrom("#333333");
            });
        }

        /// <summary>
        /// ListSettingsSelectionChangedEventHandler
        /// </summary>
        /// <param name="sender"> Sender </param>
        /// <param name="e"> SelectionChanged </param>
        private void ListSettingsSelectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The list items must be ListViewItem elements; a null selection or another item
                // type throws here, the catch below takes it, and both pages keep their current
                // visibility.
                var panel = (sender as ListBox).SelectedItem as ListViewItem;
                switch (panel.Name.ToString())
                {
                    case "MenuDbConnection":
                        // Hidden, unlike Collapsed, still reserves layout space, so each case also
                        // moves the shown page into grid row 2, the slot both pages share.
                        PnDbConnection.Visibility = System.Windows.Visibility.Visible;
                        PnMiscellaneous.Visibility = System.Windows.Visibility.Hidden;
                        Grid.SetRow(PnDbConnection, 2);
                        break;

                    case "MenuMiscellaneous":
                        PnDbConnection.Visibility = System.Windows.Visibility.Hidden;
                        PnMiscellaneous.Visibility = System.Windows.Visibility.Visible;
                        Grid.SetRow(PnMiscellaneous, 2);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
