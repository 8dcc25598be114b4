/*
 * Puts the settings window behind an admin password. The OK button and the Enter key both run one
 * check that compares the typed password with the AdminPassword app setting. An empty entry or a
 * wrong entry shows a warning and keeps this window open; a match closes this window and opens the
 * settings window modally.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Allania.BodyCam.Sync.Control;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows;
using System.Windows.Input;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for Password.xaml
    /// </summary>
    public partial class Password : ModernWindow
    {
        public Password()
        {
            InitializeComponent();
            btnOk.Click += (s, ex) => this.btnOK_Clicked(s, ex);
            adminPassword.Focus();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            object button = base.Template.FindName("ContentFrame", this);
        }

        private void btnOK_Clicked(object s, RoutedEventArgs ex)
        {
            pwdValidate();
        }
        /// <summary>
        /// Name : validating password
        /// </summary>
        private void pwdValidate()
        {
            NameValueCollection appSettings = ConfigurationManager.AppSettings;
            // Empty input is tested first so it gets its own prompt instead of the
            // incorrect-password message.
            if (adminPassword.Password == "")
            {
                new MessageDialog("Please enter password.", "", MessageImageUri.Warning, this);
            }
            else
            {
                // If the AdminPassword key is absent, the indexer yields null, which no non-empty
                // input equals, so every attempt fails.
                if (adminPassword.Password != appSettings["AdminPassword"])
                {
                    new MessageDialog("Incorrect password.Please try again.", "", MessageImageUri.Warning, this);
                }
                else
                {
                    
                    this.Close();
                    SettingsWindowView settings = new SettingsWindowView();
                    // ShowDialog blocks here until the settings window closes, so the click or key
                    // handler that called this returns only after that.
                    settings.ShowDialog();

                }
            }
        }

        /// <summary>
        /// Name : password key up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void adminPassword_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                pwdValidate();
            }
        }
    }
}
