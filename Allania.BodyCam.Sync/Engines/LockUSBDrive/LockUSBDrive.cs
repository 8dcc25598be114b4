/*
 * Switches USB mass storage between writable and read-only by writing machine-wide registry
 * values, then makes an attached device pick up the change by running the devcon.exe tool from the
 * application's base directory. Most public methods first set the USBSTOR service start type and
 * the StorageDevicePolicies WriteProtect value, pause, and then run devcon commands such as
 * disable, rescan, enable or restart against a hardware ID pattern built by HwidPattern. Steps are
 * paced only by fixed Thread.Sleep pauses, because the devcon processes are started without
 * waiting for them to exit. Errors are written both to the log4net log and to HideVolumeEngine's
 * "logs" output, and no public method passes them on to its caller.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using Allania.BodyCam.Sync.Engines.HideVolume;
using Allania.BodyCam.Sync.Engines.Log4Net;

namespace Allania.BodyCam.Sync.Engines.LockUSBDrive
{
    /// <summary>
    /// Has no fields and every member is static, so the registry and the system's device set are
    /// the only state that calls share.
    /// </summary>
    public class LockUSBDrive
    {

        /// <summary>
        /// A DisableRegistryTools value of 0 under the current user's System policies key lets
        /// Registry Editor run, and REG_DisableRegedit writes 1, which blocks it.
        /// </summary>
        static void REG_EnableRegedit()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System", true);
            key.SetValue("DisableRegistryTools", 0x0, RegistryValueKind.DWord);
            key.Close();
        }
        static void REG_DisableRegedit()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System", true);
            key.SetValue("DisableRegistryTools", 0x1, RegistryValueKind.DWord);
            key.Close();
        }

        /// <summary>
        /// Builds a quoted devcon wildcard. For example, Hid VID_1234&amp;PID_5678 gives
        /// "*USB\VID_1234&amp;PID_5678*", and a null or empty Hid gives "*USB\*". Quotes inside Hid
        /// are stripped so the pattern stays one quoted argument.
        /// </summary>
        static string HwidPattern(string Hid)
        {
            return "\"*USB\\" + (Hid ?? string.Empty).Replace("\"", string.Empty) + "*\"";
        }

        /// <summary>
        /// Disable Storage Devices
        /// </summary>
        static void USB_disableAllStorageDevices()
        {
            // A Start value of 4 marks the USB storage driver service as disabled, so newly
            // attached mass-storage devices get no driver. If the key is missing, nothing is
            // written.
            RegistryKey USBSTOR_Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\UsbStor", true);
            if (USBSTOR_Key != null)
            {
                USBSTOR_Key.SetValue("Start", 0x4, RegistryValueKind.DWord);
            }
            USBSTOR_Key?.Close();
        }
        /// <summary>
        /// Enable Storage Devices
        /// </summary>
        static void USB_enableAllStorageDevices()
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Enable All Storage Devices success.");
                // Start 3 is demand start, so the USB storage driver loads when a device arrives.
                // Every public method except ScanUnlockDevice calls this method first, so a device
                // is never left without a driver by an earlier disable.
                RegistryKey USBSTOR_Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\UsbStor", true);
                if (USBSTOR_Key != null)
                {
                    USBSTOR_Key.SetValue("Start", 0x3, RegistryValueKind.DWord);
                }
               USBSTOR_Key?.Close();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Enable Storage Device Write Protect
        /// </summary>
        static void USB_enableWriteProtect()
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Enable Device Write Protect success.");
                // Writing under HKEY_LOCAL_MACHINE needs administrative rights. Without them,
                // opening or creating the key throws, and the exception reaches the catch below.
                RegistryKey StorageDevicePolicies_Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies", true);
                if (StorageDevicePolicies_Key == null)
                {
                    // When StorageDevicePolicies is missing, it is created with read-write subtree
                    // permission, closed, and reopened writable before WriteProtect is set.
                    Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies", RegistryKeyPermissionCheck.ReadWriteSubTree).Close();
                    StorageDevicePolicies_Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies", true);
                    // WriteProtect 1 makes Windows mount removable storage read-only. The lock
                    // methods follow this call by cycling the device through devcon.
                    StorageDevicePolicies_Key.SetValue("WriteProtect", 0x1, RegistryValueKind.DWord);
                }
                else
                {
                    if (StorageDevicePolicies_Key.GetValue("WriteProtect") != (object)0x1)
                        StorageDevicePolicies_Key.SetValue("WriteProtect", 0x1, RegistryValueKind.DWord);
                }
                StorageDevicePolicies_Key.Close();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
                // Passed on, so a lock does not cycle the device when write protection failed.
                throw;
            }
        }
        /// <summary>
        /// Disable Storage Device Write Protect
        /// </summary>
        static void USB_disableWriteProtect()
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Disable Device Write Protect success.");
                // When the key does not exist, nothing is written, because an absent policy
                // already leaves storage writable.
                RegistryKey StorageDevicePolicies_Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies", true);
                if (StorageDevicePolicies_Key != null)
                {
                    StorageDevicePolicies_Key.SetValue("WriteProtect", 0x0, RegistryValueKind.DWord);
                }
                StorageDevicePolicies_Key?.Close();
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only sets the registry state for a lock and runs no devcon command. A write-protect
        /// failure rethrown by USB_enableWriteProtect is caught and logged a second time here.
        /// </summary>
        public static void RescanDevice()
        {
            try
            {
                USB_enableAllStorageDevices();

                USB_enableWriteProtect();
              
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

        public static void FullLockUSBDevice(string Hid)
        {
            try
            {
                USB_enableAllStorageDevices();

                USB_enableWriteProtect();

                // This one-second pause separates the registry writes from the first devcon run.
                System.Threading.Thread.Sleep(1000);
                // One ProcessStartInfo serves all four devcon runs. Only Arguments changes between
                // them; the repeated UseShellExecute and CreateNoWindow assignments keep devcon
                // running hidden and directly.
                var devcon = new ProcessStartInfo();
                devcon.FileName = AppDomain.CurrentDomain.BaseDirectory + "devcon.exe";

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Disable Usb Hid " + Hid);
                // Disabling, rescanning, enabling and rescanning again detaches the matching
                // device and brings it back, so it mounts again under the WriteProtect value just
                // written.
                devcon.Arguments = @"disable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                // Process.Start returns once devcon is launched and the handle is disposed at
                // once, so the two-second sleep is the only gap before the rescan.
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(2000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Rescan");
                devcon.Arguments = @"rescan";
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Enable Usb Hid " + Hid);
                devcon.Arguments = @"enable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(2000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Rescan");
                devcon.Arguments = @"rescan";
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }
        static void RestartExplorer()
        {
            // Taskkill with /F /IM forcibly ends every explorer.exe process. WaitForExit holds the
            // relaunch from the fixed Windows path until taskkill has finished.
            var ps = new ProcessStartInfo("taskkill", "/F /IM explorer.exe");
            var p1 = new Process { StartInfo = ps };
            p1.Start();
            p1.WaitForExit();
            Process.Start(@"C:\Windows\explorer.exe");
        }

        /// <summary>
        /// Locks with a single devcon restart of the matching devices instead of the four-step
        /// disable and enable cycle. This adds up to two seconds of fixed pauses plus devcon's own
        /// run time.
        /// </summary>
        public static void LockUSBDevice(string Hid)
        {
            try
            {
                USB_enableAllStorageDevices();

                USB_enableWriteProtect();

                System.Threading.Thread.Sleep(1000);

                var devcon = new ProcessStartInfo();
                devcon.FileName = AppDomain.CurrentDomain.BaseDirectory + "devcon.exe";
                // A restart stops and starts the matching devices in place, which also makes them
                // mount again under the new WriteProtect value.
                devcon.Arguments = @"restart hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Uses the same registry steps and the same disable, rescan, enable, rescan order and
        /// timing as FullLockUSBDevice.
        /// </summary>
        public static void ScanLockedDevice(string Hid)
        {
            try
            {
                USB_enableAllStorageDevices();

                USB_enableWriteProtect();

                System.Threading.Thread.Sleep(1000);

                var devcon = new ProcessStartInfo();
                devcon.FileName = AppDomain.CurrentDomain.BaseDirectory + "devcon.exe";

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Disable Usb Hid " + Hid);
                devcon.Arguments = @"disable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(2000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Rescan");
                devcon.Arguments = @"rescan";
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Enable Usb Hid " + Hid);
                devcon.Arguments = @"enable " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(2000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Rescan");
                devcon.Arguments = @"rescan";
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns write protection off and re-enables the storage driver but runs no devcon command,
        /// so a device already mounted read-only stays read-only until it is reconnected or cycled.
        /// </summary>
        public static void FullUnlockUSBDevice(string Hid)
        {
            try
            {
                USB_enableAllStorageDevices();
                USB_disableWriteProtect();

                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// After write protection is cleared, devcon only enables the matching devices. It does not
        /// disable them first, so a device that was never disabled is left as it is.
        /// </summary>
        public static void UnlockUSBDevice(string Hid)
        {
            try
            {
                USB_enableAllStorageDevices();
                USB_disableWriteProtect();

                System.Threading.Thread.Sleep(1000);

                var devcon = new ProcessStartInfo();
                devcon.FileName = AppDomain.CurrentDomain.BaseDirectory + "devcon.exe";
                devcon.Arguments = @"enable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Has no try block of its own, because both callees catch and log their own exceptions.
        /// The two-second pause returns only after the registry changes have had time to apply.
        /// </summary>
        public static void DisableWriteProtect()
        {
            USB_enableAllStorageDevices();
            USB_disableWriteProtect();
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Touches no registry value, so the device comes back under whatever Start and
        /// WriteProtect values are already set. It disables and enables the matching devices with a
        /// one-second gap and runs no rescan.
        /// </summary>
        public static void ScanUnlockDevice(string Hid)
        {
            try
            {
                var devcon = new ProcessStartInfo();
                devcon.FileName = AppDomain.CurrentDomain.BaseDirectory + "devcon.exe";

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Disable Usb Hid " + Hid);
                devcon.Arguments = @"disable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                // Only one second separates the disable from the enable here, against two seconds
                // in the lock sequences. The final two-second sleep keeps the call from returning
                // before devcon has likely finished.
                System.Threading.Thread.Sleep(1000);

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Enable USB hid" + Hid);
                devcon.Arguments = @"enable hwids " + HwidPattern(Hid);
                devcon.UseShellExecute = false;
                devcon.CreateNoWindow = true;
                Process.Start(devcon).Dispose();
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
            }
        }

    }
}
