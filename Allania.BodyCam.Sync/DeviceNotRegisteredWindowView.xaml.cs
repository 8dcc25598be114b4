/*
 * Shows a device-not-registered window. Its label displays the caller's alert text, and its exit
 * button closes the window.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for DeviceNotRegisteredWindowView.xaml
    /// </summary>
    public partial class DeviceNotRegisteredWindowView : ModernWindow
    {
        public DeviceNotRegisteredWindowView(String alert)
        {
            InitializeComponent();
            // The alert is set after InitializeComponent, because the label control is created
            // there.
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
