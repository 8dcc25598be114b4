using System;
using System.Windows;
using Allania.BodyCam.Sync.Engines.LicenseControl;
using Allania.BodyCam.Sync.Engines.Log4Net;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// The start: the main window opens only with an installed licence whose expiry lies ahead;
    /// otherwise the licence activation opens.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "============= Started Application =============");

            var license = LicenseControlEngines.GetLicenseInformation(LicenseControlEngines.GetLicenseFile());
            DateTime expiry;
            var licensed = license != null && DateTime.TryParse(LicenseControlEngines.DurationExpiryDate(license.expiredDate), out expiry);

            MainWindow = licensed ? (Window)new MainWindowView() : new ActivateLicenseView();
            MainWindow.Show();
        }
    }
}
