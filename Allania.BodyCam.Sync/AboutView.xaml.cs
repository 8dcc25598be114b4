/*
 * Shows an About window. Its close button closes the window, and its version label shows the
 * executing assembly's version, prefixed with "VERSION : " and formatted as
 * major.minor.build.revision.
 */
using System.Reflection;
using System.Windows;
using FirstFloor.ModernUI.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class About : ModernWindow
    {
        public About()
        {
            InitializeComponent();
            // The close handler is attached in code right after InitializeComponent, because the
            // button only exists once the XAML has been loaded.
            _btnClose.Click += new System.Windows.RoutedEventHandler((s, ex) =>
            {
                this.Close();
            });

            //Get Version
            _lblVersion.Content = "VERSION : " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            base.Template.FindName("ContentFrame", this);
        }

        private void _btnClose_Clicked(object s, RoutedEventArgs ex)
        {
            this.Close();
        }
    }
}
