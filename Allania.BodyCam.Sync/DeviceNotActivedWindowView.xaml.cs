/*
 * Shows a device-not-activated window. Its label displays the alert text the caller passes to the
 * constructor, and its exit button closes the window.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for DeviceNotActivedWindowView.xaml
    /// </summary>
    public partial class DeviceNotActivedWindowView : ModernWindow
    {
        public DeviceNotActivedWindowView(String alert)
        {
            InitializeComponent();
            // The label is filled only after InitializeComponent has created it.
            _lblDevRegAlert.Content = alert;
            _btnExit.Click += new System.Windows.RoutedEventHandler((s, ex) =>
            {
                this.Close();
            });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            base.Template.FindName("ContentFrame", this);
        }
    }
}
