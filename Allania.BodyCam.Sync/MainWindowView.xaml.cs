/*
 * Watches for body cameras from three sources (the VisionManager, the Halo SDK and the Falcon
 * SDK), mounts each one once local storage is configured, and lists each mounted drive's export on
 * screen. A one-second DispatcherTimer drives the main loop on the UI thread: checkExistDevice
 * drops entries whose volume path has gone, getVolumeInfo hands driveListInfos and
 * deviceBadgeListInfos to HideVolumeEngine on a pool thread, and detectDevice turns each drive
 * whose Status is "" into a view model, exports its files through StorageEngine, and deletes the
 * camera's copies when every file is found locally. DeviceFiles (the list view's source),
 * DevicesActive and DevicesInactive are shared by these steps and by the dismount handler, and a
 * drive present in either device list is not processed again. Device event handlers that arrive
 * off the UI thread re-post themselves through the Dispatcher before they touch this state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using Allania.DeviceKit;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using Allania.BodyCam.Sync.ViewModels;
using Allania.BodyCam.Sync.Extensions.Storage;
using Allania.BodyCam.Sync.Control;
using Allania.BodyCam.Sync.Models;
using Allania.BodyCam.Sync.Engines.HideVolume;
using System.Windows.Input;

using DALROTO.Middleware.GlobalConfigurationManager;
using DALROTO.Middleware.GlobalConfigurationManager.Configuration;
using DALROTO.Middleware.GlobalConfigurationManager.Configuration.Property;

using Allania.BodyCam.Sync.Engines.Log4Net;
using Halo;
using Sdk.Core.DevicesDetection;
using Falcon;
using System.Threading.Tasks;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView: ModernWindow
    {
        /// <summary>
        /// Source of the inserted, removed, mounted and dismounted events; its Devices array picks
        /// the camera when an insert event's sender is not a VisionDevice.
        /// </summary>
        private VisionManager _deviceManager;
        /// <summary>
        /// Camera chosen by the last insert event; the mount methods read it later on a pool
        /// thread, so its value when they run is the one they use.
        /// </summary>
        private VisionDevice _device;
        private IHaloSdk _haloSdk;
        /// <summary>
        /// checkExistDevice does its work only while this is false; it starts false.
        /// </summary>
        private bool autoRestartDevice = false;
        private IFalconSdk _falconSdk;
        /// <summary>
        /// Bound as the list view's ItemsSource; detectDevice adds at most one row per DeviceId,
        /// and rows are removed by drive when a volume is dismounted or no longer exists.
        /// </summary>
        public ObservableImmutableList<IDeviceFileViewModel> DeviceFiles { get; set; }
        /// <summary>
        /// Volumes found by HideVolumeEngine; Status "" marks a drive not yet handled and "P" one
        /// that detectDevice has taken, and GUID is tested as a path after '?' becomes '.'.
        /// </summary>
        public ObservableImmutableList<VolumeInfo> driveListInfos { get; set; }
        /// <summary>
        /// Device id and badge id pairs gathered at mount time, passed to HideVolumeEngine and to
        /// DeviceDriveViewModel when view models are built.
        /// </summary>
        public ObservableImmutableList<DeviceBadgeInfo> deviceBadgeListInfos { get; set; }
        /// <summary>
        /// Devices whose export continuation has run; together with DevicesActive it stops
        /// detectDevice from exporting the same drive twice.
        /// </summary>
        public List<IDeviceFileViewModel> DevicesInactive { get; set; }
        /// <summary>
        /// Devices whose export is in progress; an entry is removed by drive once its status icon
        /// is set.
        /// </summary>
        public List<IDeviceFileViewModel> DevicesActive { get; set; }

        private DALROTO.Middleware.GlobalConfigurationManager.IConfigurationManager configurationManager = new DALROTO.Middleware.GlobalConfigurationManager.Configuration.ConfigurationManager();
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so timer_Tick may touch the window's
        /// controls directly.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Checked by HandlePasswordKeyDown for IsEnabled and given focus when Return is pressed.
        /// </summary>
        private Button BtnOKPass = new Button();

        /// <summary>
        /// The lists must exist before the timer starts, because each tick reads them; the device
        /// events are wired before ScanDevices so devices found by that first scan reach the
        /// handlers.
        /// </summary>
        public MainWindowView()
        {
            InitializeComponent();


            try
            {
                // Both date patterns become month/day/year with a 24-hour time, so the "d" and "D"
                // formats on this thread print the time as well; only the UI thread's culture is
                // changed, pool threads keep theirs.
                System.Globalization.CultureInfo customCulture = new System.Globalization.CultureInfo("en-US", true);

                customCulture.DateTimeFormat.ShortDatePattern = "MM/dd/yyyy HH:mm:ss";
                customCulture.DateTimeFormat.LongDatePattern = "MM/dd/yyyy HH:mm:ss";
                System.Threading.Thread.CurrentThread.CurrentCulture = customCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = customCulture;

                // The animated placeholder stays up until detectDevice lists a device, and
                // checkExistDevice restores it when DeviceFiles empties.
                PanelAnimatedDevice.Visibility = Visibility.Visible;
                PanelListViewDevFiles.Visibility = Visibility.Hidden;


                _deviceManager = new VisionManager();
                // Each lambda forwards to a handler that re-posts itself to the UI thread when the
                // event arrives on another thread.
                _deviceManager.DeviceInserted += (s, ex) => DeviceInsertedEventHandler(s, ex);
                _deviceManager.DeviceRemoved += (s, ex) => DeviceRemovedEventHandler(s, ex);
                _deviceManager.DeviceMounted += (s, ex) => DeviceMountedEventHandler(s, ex);
                _deviceManager.DeviceDismounted += (s, ex) => DeviceDismountedEventHandler(s, ex);
                // An initial scan, so cameras already attached when the window opens raise the
                // same events as later ones.
                _deviceManager.ScanDevices();
                _falconSdk = new FalconSdk();

                _haloSdk = new HaloSdk();
                // Halo cameras are handled only through these callbacks; OnDeviceDetected
                // connects, logs in and mounts, the other two only log.
                _haloSdk.OnDeviceDetected += OnDeviceDetected;
                _haloSdk.OnDeviceRemoved += OnDeviceRemoved;
                _haloSdk.OnDeviceMounted += OnDeviceMounted;


                DeviceFiles = new ObservableImmutableList<IDeviceFileViewModel>();
                driveListInfos = new ObservableImmutableList<VolumeInfo>();
                deviceBadgeListInfos = new ObservableImmutableList<DeviceBadgeInfo>();
                DevicesInactive = new List<IDeviceFileViewModel>();
                DevicesActive = new List<IDeviceFileViewModel>();
                // Binding the same instance means later Add and RemoveAll calls on DeviceFiles
                // change the list view without resetting ItemsSource.
                _listViewDevFiles.ItemsSource = DeviceFiles;

                // One tick per second; each tick prunes, refreshes and processes drives in that
                // order.
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            catch (AggregateException e)
            {
                // Only AggregateException is caught, and each inner message is traced; any other
                // exception leaves the constructor.
                foreach (var ex in e.InnerExceptions)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Routes the frame's NavigateLink command to OnNavigateLinkExecuted, so menu links named
        /// "About" and "Setting" open dialogs instead of navigating.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName gives null when the template has no part named ContentFrame, and then no
            // binding is added.
            var frame = Template.FindName("ContentFrame", this) as ModernFrame;

            if (frame != null)
            {
                // add link navigation handling
                frame.CommandBindings.Add(new CommandBinding(FirstFloor.ModernUI.Windows.Navigation.LinkCommands.NavigateLink, OnNavigateLinkExecuted));
            }
        }

        /// <summary>
        /// Compares the link parameter's text; "About" opens the about dialog, "Setting" the
        /// settings window, and any other value does nothing.
        /// </summary>
        private void OnNavigateLinkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter.ToString() == "About")
            {
                AboutDialog();
                return;
            }
            if (e.Parameter.ToString() == "Setting")
            {
                SettingDialog();
                return;
            }
        }

        /// <summary>
        /// Splits the link parameter into a uri, a source and a fragment, and navigates through
        /// LinkNavigator only when parsing succeeds and a navigator is set.
        /// </summary>
        private void OnNavigateLink(object sender, ExecutedRoutedEventArgs e)
        {
            Uri uri;
            string source, fragment;
            if (LinkNavigator != null && FirstFloor.ModernUI.Windows.Navigation.NavigationHelper.TryParseUriWithParameters(e.Parameter, out uri, out source, out fragment))
            {
                LinkNavigator.Navigate(uri, e.Source as System.Windows.FrameworkElement, source);
            }
        }

        /// <summary>
        /// Modal about box owned by this window, so it stays above it and blocks it until closed.
        /// </summary>
        private void AboutDialog()
        {
            var dialog = new ModernDialog
            {
                Title = "",
                Content = new UcAbout(),
                Owner = this
            };
            // Replacing Buttons leaves the OK button as the dialog's only button.
            dialog.Buttons = new Button[]
            {
                dialog.OkButton
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// On Return, focus moves to BtnOKPass when it is enabled; otherwise the key is marked
        /// handled so nothing else acts on it. Other keys pass through untouched, and any exception
        /// is logged and rethrown.
        /// </summary>
        void HandlePasswordKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    if (BtnOKPass.IsEnabled == true)
                    {
                        BtnOKPass.Focus();
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }

                }
            }
            catch (Exception ex1)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error HandlePasswordKeyDown: " + ex1.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + ex1.StackTrace);
                throw;
            }
        }
        /// <summary>
        /// ShowDialog blocks until the settings window closes.
        /// </summary>
        private void SettingDialog()
        {
            SettingsWindowView settingsView = new SettingsWindowView();
            settingsView.ShowDialog();
        }

        /// <summary>
        /// Returns true only when the text equals the AdminPassword app setting. An empty entry
        /// gets its own prompt, a mismatch an error message, and any exception gives false; with no
        /// AdminPassword key the setting reads null, so every non-empty entry is refused.
        /// </summary>
        private bool pwdValidate(string password)
        {
            try
            {

                var appsettings = System.Configuration.ConfigurationManager.AppSettings;

                if (password == "")
                {


                    new MessageDialog("Please enter password.", "", MessageImageUri.Error, this);
                    return false;
                }


                if (password != appsettings["AdminPassword"])
                {


                    new MessageDialog("Incorrect password! Please try again.", "", MessageImageUri.Error, this);
                    return false;
                }


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Halo mount notices are only logged and echoed to the console.
        /// </summary>
        private void OnDeviceMounted(Sdk.Core.DevicesDetection.DeviceDetectedInformation detectedInformation)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Halo cam {detectedInformation} mounted success.");
            Console.WriteLine($"Mounted {detectedInformation}");
        }

        private void OnDeviceRemoved(Sdk.Core.DevicesDetection.DeviceDetectedInformation detectedInformation)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Halo cam {detectedInformation} removed success.");
            Console.WriteLine($"Removed {detectedInformation}");
        }

        /// <summary>
        /// The connect, login and mount steps run inside Dispatcher.Invoke, so the SDK's callback
        /// thread waits until they finish on the UI thread. Each step gates the next: a failed
        /// connect, login or storage check stops the chain with only the log lines written, and an
        /// exception thrown inside Invoke comes back here to the catch.
        /// </summary>
        private void OnDeviceDetected(DeviceDetectedInformation detectedInformation)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Halo cam {detectedInformation} detected success.");
            Console.WriteLine($"Connected {detectedInformation}");
            Console.WriteLine("Connected " + detectedInformation.SerialNumber);
            try
            {
                Dispatcher.Invoke(() =>
                {

                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Prepare ConnectToFirstAvailableDevice");
                    if (_haloSdk.ConnectToFirstAvailableDevice())
                    {

                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"pass ConnectToFirstAvailableDevice");

                        string userAdmin = "<device-admin-id>";

                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"prepare LoginToDevice");
                        if (_haloSdk.LoginToDevice(userAdmin))
                        {

                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"pass LoginToDevice");

                            if (VerifyLocalStorage())
                            {
                                var haloDeviceInformation = _haloSdk.GetDeviceInformation();
                                // The badge pair is added before Mount is called; its
                                // MountedBeforeApplication of "0" is the value detectDevice tests
                                // before it shows its id and badge warnings.
                                deviceBadgeListInfos.Add(new DeviceBadgeInfo()
                                {
                                    DeviceId = haloDeviceInformation.DeviceId,
                                    BadgeId = haloDeviceInformation.UserId,
                                    MountedBeforeApplication = "0"
                                });

                                _haloSdk.Mount();
                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Halo cam mounted success.");
                            }
                        }

                    }


                });

            }
            catch (Exception x)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Halo cam  " + x.Message + x.StackTrace);
                Trace.WriteLine(x.Message);
            }
        }

        /// <summary>
        /// Logs, then re-posts itself to the UI thread when called off it; on the UI thread it does
        /// nothing more, and mounted drives are picked up by the timer's steps.
        /// </summary>
        private async void DeviceMountedEventHandler(object sender, DeviceMountedEventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device mounted.");
            if (this.Dispatcher.CheckAccess() == false)
            {
                await this.Dispatcher.BeginInvoke((() => DeviceMountedEventHandler(sender, e)));
            }
        }

        private void DeviceDismountedEventHandler(object sender, DeviceMountedEventArgs e)
        {
            // An off-thread call re-posts itself to the UI thread and returns, so the lists are
            // only changed there.
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((() => DeviceDismountedEventHandler(sender, e)));
                return;
            }

            try
            {

                // Entries for the dismounted drive are removed from all three lists, so no stale
                // row stays on screen and the same drive is processed again if it returns.
                if (DeviceFiles.Any(d => d.DeviceDrive.Equals(e.Drive)))
                {
                    DeviceFiles.RemoveAll(d => d.DeviceDrive.Equals(e.Drive));


                }
                    DevicesInactive.RemoveAll(d => d.DeviceDrive.Equals(e.Drive));
                    DevicesActive.RemoveAll(d => d.DeviceDrive.Equals(e.Drive));


            }
            catch (ArgumentNullException x)
            {

                // Only ArgumentNullException is caught here; any other exception leaves the
                // handler.
                Trace.WriteLine(x.Message);
            }
        }

        /// <summary>
        /// Logs and re-posts itself to the UI thread; beyond the log nothing changes here, and the
        /// lists are cleaned by the dismount handler and by checkExistDevice.
        /// </summary>
        private async void DeviceRemovedEventHandler(object sender, EventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ThirdEye/Vision device removed.");
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((() => DeviceRemovedEventHandler(sender, e)));
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called off it and awaits that call; on the UI
        /// thread it does nothing.
        /// </summary>
        private async void DeviceRemovedEventHandlerAsync(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                await this.Dispatcher.BeginInvoke((() => DeviceRemovedEventHandlerAsync(sender, e)));
            }
        }

        /// <summary>
        /// Logs, moves to the UI thread if needed, then hands over to
        /// ExecuteDeviceInsertedTaskHandler, which picks the camera and starts its mount.
        /// </summary>
        private void DeviceInsertedEventHandler(object sender, EventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "ThirdEye/Vision device inserted.");
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((() => DeviceInsertedEventHandler(sender, e)));
                return;
            }

            ExecuteDeviceInsertedTaskHandler(sender, e);
        }

        private void ExecuteDeviceInsertedTaskHandler(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke((() => ExecuteDeviceInsertedTaskHandler(sender, e)));
                return;
            }

            // The inserted camera is the event's sender; without one, _device is replaced only
            // when exactly one device is listed.
            if (sender is VisionDevice insertedDevice)
            {
                _device = insertedDevice;
            }
            else if (_deviceManager.Devices.Length == 1)
            {
                _device = _deviceManager.Devices[0];
            }

            // Vision cameras mount through their own Mount call, others through the Falcon SDK;
            // both run on pool threads so the UI thread is not held while mounting. When neither
            // branch above set _device, the camera from an earlier insert is the one used here.
            if (_device != null && _device.IsVisionDevice)
            {
                Task.Run(() => ExecuteDeviceMountVision());
            }
            else if (_device != null && _device.IsVisionDevice == false)
            {
                Task.Run(() => ExecuteDeviceMountFenix());
            }
            else
            {
                // Reached only when _device is null, since a non-null device takes one of the
                // branches above.
                DetachDevice();
            }
        }

        /// <summary>
        /// Runs on a pool thread. VerifyLocalStorage shows its dialog through the application
        /// dispatcher, so calling it from here works; the badge pair is recorded, then the camera
        /// is mounted.
        /// </summary>
        private void ExecuteDeviceMountVision()
        {
            try
            {
                if (VerifyLocalStorage())
                {

                    deviceBadgeListInfos.Add(new DeviceBadgeInfo()
                    {
                        DeviceId = _device.SerialId,
                        BadgeId = _device.PoliceId,
                        MountedBeforeApplication = "0"
                    });
                    // Parallel.Invoke with a single action runs it and wraps a thrown exception in
                    // an AggregateException, which is what the catch below traces.
                    Parallel.Invoke(() =>
                    {
                        _device.Mount();
                    });


                }
            }
            catch (AggregateException ae1)
            {
                foreach (var ex in ae1.InnerExceptions)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. CheckDeviceState is tested first and the &amp;&amp; stops there,
        /// so the storage warning is shown only for a camera that reports ready. The badge pair
        /// gets no MountedBeforeApplication value, unlike the Vision and Halo paths.
        /// </summary>
        private void ExecuteDeviceMountFenix()
        {
            try
            {
                Parallel.Invoke(() =>
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"CheckDeviceState Fenix");
                    if (_falconSdk.CheckDeviceState() && VerifyLocalStorage())
                    {
                        var fenixcam = _falconSdk.GetDeviceInformation();
                        deviceBadgeListInfos.Add(new DeviceBadgeInfo()
                        {
                            DeviceId = fenixcam.DeviceId,
                            BadgeId = fenixcam.PoliceId
                        });

                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Mount Fenix");
                        _falconSdk.Mount();
                    }
                });


            }
            catch (Exception x)
            {
                // Any exception, including the AggregateException from Parallel.Invoke, is logged
                // and not rethrown, so a failed Fenix mount leaves no other trace.
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  ExecuteDeviceMountFenix " + x.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + x.StackTrace);
            }


        }

        /// <summary>
        /// Same dispatch as DeviceInsertedEventHandler, but awaits the re-posted call and then the
        /// awaiting mount path.
        /// </summary>
        private async void DeviceInsertedEventHandlerAsync(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                await this.Dispatcher.BeginInvoke((() => DeviceInsertedEventHandlerAsync(sender, e)));
                return;
            }

            ExecuteDeviceInsertedTaskHandlerAsync(sender, e);
        }

        /// <summary>
        /// Picks the camera as ExecuteDeviceInsertedTaskHandler does, but mounts any non-null
        /// device through its own Mount call without a storage check, awaiting the pool-thread work
        /// so the UI thread stays free.
        /// </summary>
        private async void ExecuteDeviceInsertedTaskHandlerAsync(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                await this.Dispatcher.BeginInvoke((() => ExecuteDeviceInsertedTaskHandlerAsync(sender, e)));
                return;
            }

            if (sender is VisionDevice insertedDevice)
            {
                _device = insertedDevice;
            }
            else if (_deviceManager.Devices.Length == 1)
            {
                _device = _deviceManager.Devices[0];
            }

            if (_device != null)
            {
                await Task.Run(() => ExecuteDeviceMountAsync());
            }
            else
            {
                DetachDevice();
            }
        }

        /// <summary>
        /// Reads _device when the pool thread runs, so an insert handled in between changes which
        /// camera is mounted.
        /// </summary>
        private void ExecuteDeviceMountAsync()
        {
            _device.Mount();
        }

        /// <summary>
        /// Clears the chosen camera; ExecuteDeviceInsertedTaskHandler reaches this only when no
        /// device was found.
        /// </summary>
        private void DetachDevice()
        {
            _device = null;
        }

        /// <summary>
        /// Already on the UI thread, so each Dispatcher.Invoke runs its action at once and in
        /// order: prune missing volumes, start the volume refresh, then process new drives. The
        /// refresh runs on a pool thread without being awaited, so detectDevice may act on the list
        /// from before it, and new volumes appear on a later tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                checkExistDevice();
            });

            this.Dispatcher.Invoke(() =>
            {
                getVolumeInfo();
            });

            this.Dispatcher.Invoke(() =>
            {
                detectDevice();
            });
        }


        /// <summary>
        /// Rescans, then adds a badge pair for each device whose SerialId has none yet, so repeated
        /// scans add no duplicates; nothing is added when storage is not configured.
        /// </summary>
        private async void scandevice()
        {
            _deviceManager.ScanDevices();
            if (VerifyLocalStorage())
            {
                foreach (var device in _deviceManager.Devices)
                {
                    // check if settings for device exist
                    var deviceBadgeAvailable = deviceBadgeListInfos.Where(d => d.DeviceId == device.SerialId).FirstOrDefault();

                    if (deviceBadgeAvailable == null)
                    {
                        deviceBadgeListInfos.Add(new DeviceBadgeInfo()
                        {
                            DeviceId = device.SerialId,
                            BadgeId = device.PoliceId
                        });
                    }


                }
            }


        }

        /// <summary>
        /// Has no await, so it finishes within the tick. For each drive whose path no longer
        /// exists, the drive and every row on that drive are removed from all lists, and its Status
        /// is reset.
        /// </summary>
        private async void checkExistDevice()
        {
            if (autoRestartDevice == false)
            {
                foreach (var drive in driveListInfos)
                {
                    // Every '?' in GUID becomes '.' before the existence test, so \\?\X\ is tested
                    // as \\.\X\.
                    if (!Directory.Exists(drive.GUID.Replace("?", ".")))
                    {
                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device GUID " + drive.GUID + " was unlisted.");
                        driveListInfos.RemoveAll(d => d.GUID.Equals(drive.GUID));
                        DeviceFiles.RemoveAll(d => d.DeviceDrive.Equals(drive.GUID));
                        DevicesInactive.RemoveAll(d => d.DeviceDrive.Equals(drive.GUID));
                        DevicesActive.RemoveAll(d => d.DeviceDrive.Equals(drive.GUID));
                        //reset status to "" to show this device if drive connent again
                        drive.Status = "";
                    }
                }

                // With no rows left, the animated placeholder replaces the empty list.
                if (DeviceFiles.Count == 0)
                {
                    PanelAnimatedDevice.Visibility = Visibility.Visible;
                    PanelListViewDevFiles.Visibility = Visibility.Hidden;
                }
            }

        }

        /// <summary>
        /// The refresh runs on a pool thread and is not awaited; an exception in it is not observed
        /// here.
        /// </summary>
        private async void getVolumeInfo()
        {
            Task.Run(() => HideVolumeEngine.getVolumeInfo(driveListInfos, deviceBadgeListInfos));
        }

        /// <summary>
        /// Detect all device by drive name and device Id
        /// </summary>
        private async void detectDevice()
        {

            try
            {
                // Only drives with Status "" are handled. Status becomes "P" before the first
                // await, so a later tick, which may start while this call is still awaiting an
                // export, skips this drive.
                foreach (var drive in driveListInfos)
                {
                    if (drive.Status == "")
                    {
                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device Count " + driveListInfos.Count);
                        // The count covers every listed drive, handled or not. With 13 listed,
                        // each unhandled drive shows the limit warning once and is marked "P" so
                        // it is not retried on later ticks.
                        if (driveListInfos.Count > 12)
                        {

                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                new MessageDialog("Application has exceeded the maximum limit of connected devices! " +
                        "This application can only support up to 12 device connections.", "", MessageImageUri.Warning, Application.Current.MainWindow);
                            }));
                            drive.Status = "P";
                            continue;

                        }

                        // Brings the window forward for each new drive before its export starts.
                        ShowMainWindowView();

                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Start extraction device id " + drive.DriveLabel);
                        drive.Status = "P";
                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Verify device id " + drive.DriveLabel);
                        // Builds view models for every listed drive; only those whose
                        // DeviceIdOriginal equals this drive's label are processed, and ToArray
                        // fixes that set before the loop.
                        var devices = DeviceDriveViewModel.GetDeviceFileViewModels(driveListInfos, deviceBadgeListInfos);
                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Verify device id " + drive.DriveLabel + " success.");
                        foreach (var device in devices.Where(d => d.DeviceIdOriginal == drive.DriveLabel).ToArray())
                        {

                            // A drive already exporting or already finished is skipped until
                            // checkExistDevice or a dismount removes it from those lists.
                            if (DevicesActive.Any(d => d.DeviceDrive.Equals(device.DeviceDrive)) == false
                                && DevicesInactive.Any(d => d.DeviceDrive.Equals(device.DeviceDrive)) == false)
                            {
                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Very device id " + device.DeviceIdOriginal + " is exist.");
                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, device.FirmwareDeviceId + "/" + device.BadgeId + "/" + device.DeviceId);
                                // A firmware id that differs from DeviceId, or an empty BadgeId,
                                // gets a warning only when MountedBeforeApplication is "0". In
                                // both cases the device is neither listed nor exported, and since
                                // its drive stays "P" it is not retried until checkExistDevice
                                // resets it after the volume goes.
                                if (device.FirmwareDeviceId != device.DeviceId &&
                                    device.MountedBeforeApplication == "0")
                                {
                                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                                    {
                                        new MessageDialog("Cannot find storage of device [" + device.DeviceId + "]! Please check if the storage volume name of camera is correct", "", MessageImageUri.Warning, Application.Current.MainWindow);
                                    }));
                                }

                                else if (device.BadgeId == "" &&
                                    device.MountedBeforeApplication == "0")
                                {
                                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                                    {
                                        new MessageDialog("Cannot identify device user! Please check if the Badge ID or Police ID is set in camera settings", "", MessageImageUri.Warning, Application.Current.MainWindow);
                                    }));
                                }
                                else
                                {
                                    // A new DeviceId gets a fresh row with the upload icon and
                                    // zeroed counters; when a row with that id exists, this device
                                    // is still exported but is not added to the list.
                                    if (DeviceFiles.Any(d => d.DeviceId.Equals(device.DeviceId)) == false)
                                    {

                                        device.DeviceStatus = @"Icons\upload-32x32.ico";
                                        device.ForegroundColor = "#FF75B0E0";
                                        device.DuplicateFileErrorCount = 0;
                                        device.UnknownErrorCount = 0;
                                        device.ShowToolTip = false;
                                        device.DeviceTotalTransitProgression = 0;
                                        device.DeviceTotalProgression = 0;
                                        DeviceFiles.Add(device);



                                    }
                                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Show device id " + device.DeviceIdOriginal + " on screen.");
                                    // Marks the drive as exporting before the export starts, so
                                    // the check above skips it on later ticks.
                                    DevicesActive.Add(device);
                                    try
                                    {
                                        PanelAnimatedDevice.Visibility = Visibility.Hidden;
                                        PanelListViewDevFiles.Visibility = Visibility.Visible;

                                        // The export runs on a pool thread; the task's Result is
                                        // the device model that the continuation checks and
                                        // deletes from.
                                        var task = Task.Run(() => StorageEngine.WriteDeviceFilesAsync(device));

                                        // Task.Run unwraps the continuation task, so this await
                                        // lasts until the export and all follow-up deletion are
                                        // done, and the status code below then resumes on the UI
                                        // thread.
                                        await Task.Run(() => task.ContinueWith(t =>
                                        {
                                            // When StorageEngine reports a disconnect, the device
                                            // is not marked inactive and nothing is verified or
                                            // deleted. If the export failed, t.Result throws, the
                                            // await rethrows into the catch below, and the device
                                            // stays in DevicesActive.
                                            if (StorageEngine.disconnected == false)
                                            {

                                                var deviceDeactivate = t.Result;

                                                // The continuation runs on a pool thread; the list
                                                // is changed on the UI thread, as the timer does.
                                                Dispatcher.Invoke(() =>
                                                {
                                                    if (!DevicesInactive.Any(d => d.DeviceId.Equals(deviceDeactivate.DeviceId)))
                                                    {
                                                        DevicesInactive.Add(deviceDeactivate);
                                                    }
                                                });
                                                // Each exported file is looked up by name in
                                                // LocalStorage, and each one missing adds one to
                                                // UnknownErrorCount; with 3 files and 1 missing the
                                                // count is 1 and the camera keeps all its files.
                                                foreach (string filename in deviceDeactivate.DeviceFileStatisticsModel.DeviceFiles)
                                                {
                                                    var filenametoextract = new FileInfo(filename);
                                                    if (!System.IO.File.Exists(deviceDeactivate.DeviceFileStatisticsModel.LocalStorage + @"\" + filenametoextract.Name))
                                                    {
                                                        deviceDeactivate.UnknownErrorCount += 1;
                                                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "File " + filename + " does not exist");
                                                    }



                                                }

                                                // Deletion from the camera happens only when every
                                                // file was found locally. The first letter of
                                                // DeviceId chooses the layout: "F" clears DCIM and
                                                // GPS_LOG, "C" clears pic and record, and any other
                                                // id clears the directories named in the file
                                                // statistics.
                                                if (deviceDeactivate.UnknownErrorCount == 0)
                                                {


                                                    if (deviceDeactivate.DeviceId.StartsWith("F"))
                                                    {
                                                        try
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Delete files on Fenix camera");
                                                            var dirInfo = new DirectoryInfo(deviceDeactivate.DeviceDrive.Replace("?", "."));

                                                            // The search starts at the drive's root and covers
                                                            // every depth, so any folder named DCIM or GPS_LOG
                                                            // on the volume is matched.
                                                            var dirDCIM = dirInfo.Root.GetDirectories("*.*", SearchOption.AllDirectories)
                                                                .Where(dir => dir.Name == "DCIM" || dir.Name == "GPS_LOG");


                                                            if (dirDCIM != null)
                                                            {
                                                                foreach (var dir in dirDCIM)
                                                                {
                                                                    // Each direct subfolder of DCIM is emptied at every
                                                                    // depth and then removed, while files directly
                                                                    // inside DCIM stay. Delete without recursion throws
                                                                    // when a subfolder still holds folders; the catch
                                                                    // then logs it and the remaining deletion stops.
                                                                    if (dir.Name == "DCIM")
                                                                    {
                                                                        foreach (var subdir in dir.GetDirectories())
                                                                        {
                                                                            foreach (var file in subdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                            {
                                                                                file.Delete();
                                                                            }
                                                                            subdir.Delete();
                                                                        }
                                                                    }
                                                                    else if (dir.Name == "GPS_LOG")
                                                                    {
                                                                        // Every file under GPS_LOG is deleted at any depth,
                                                                        // but its folders are kept.
                                                                        foreach (var file in dir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                        {
                                                                            file.Delete();
                                                                        }
                                                                    }

                                                                }
                                                            }
                                                        }
                                                        catch (Exception x)
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  Delete files on  camera " + x.Message);
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + x.StackTrace);
                                                        }

                                                    }
                                                    else if (deviceDeactivate.DeviceId.StartsWith("C"))
                                                    {
                                                        try
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Delete files on Capture camera");
                                                            var dirInfo = new DirectoryInfo(deviceDeactivate.DeviceDrive.Replace("?", "."));

                                                            var dirMediaType = dirInfo.Root.GetDirectories("*.*", SearchOption.AllDirectories)
                                                                .Where(dir => dir.Name == "pic" || dir.Name == "record");


                                                            if (dirMediaType != null)
                                                            {
                                                                foreach (var mediasubdir in dirMediaType)
                                                                {
                                                                    // Under record, each time folder is emptied and
                                                                    // removed, then each date folder's remaining files
                                                                    // and the date folder itself, and finally any files
                                                                    // left at any depth under record.
                                                                    if (mediasubdir.Name == "record")
                                                                    {
                                                                        foreach (var datesubdir in mediasubdir.GetDirectories())
                                                                        {
                                                                            foreach (var timesubdir in datesubdir.GetDirectories())
                                                                            {
                                                                                foreach (var file in timesubdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                                {
                                                                                    file.Delete();
                                                                                }
                                                                                timesubdir.Delete();
                                                                            }
                                                                            foreach (var file in datesubdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                            {
                                                                                file.Delete();
                                                                            }
                                                                            datesubdir.Delete();
                                                                        }
                                                                        foreach (var file in mediasubdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                        {
                                                                            file.Delete();
                                                                        }

                                                                    }
                                                                    else if (mediasubdir.Name == "pic")
                                                                    {
                                                                        // Under pic, each date folder is emptied and
                                                                        // removed, then any files left under pic are
                                                                        // deleted.
                                                                        foreach (var datesubdir in mediasubdir.GetDirectories())
                                                                        {
                                                                            foreach (var file in datesubdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                            {
                                                                                file.Delete();
                                                                            }
                                                                            datesubdir.Delete();
                                                                        }
                                                                        foreach (var file in mediasubdir.GetFiles("*.*", SearchOption.AllDirectories))
                                                                        {
                                                                            file.Delete();
                                                                        }
                                                                    }

                                                                }
                                                            }
                                                        }
                                                        catch (Exception x)
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  Delete files on  camera " + x.Message);
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + x.StackTrace);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Delete files on  camera");
                                                            // The deletion is waited for, so its status is known
                                                            // below and a failure reaches the catch.
                                                            var task1 = Task.Run(() => Array.ForEach(
                                                                                    Directory.GetFiles(
                                                                                        deviceDeactivate.DeviceFileStatisticsModel.DeviceFilesDirectory.FullName),
                                                                                    File.Delete));
                                                            // Wait rethrows a failure of GetFiles or Delete as
                                                            // an AggregateException, which the catch below logs.
                                                            // Only top-level files of the directory are deleted;
                                                            // subfolders and their files stay.
                                                            task1.Wait();

                                                            if (task1.Status == TaskStatus.RanToCompletion)
                                                            {


                                                                // task.Result is the same exported model as
                                                                // deviceDeactivate, so the log names the device just
                                                                // cleared.
                                                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device:  completed." + task.Result.DeviceId);
                                                                Trace.WriteLine(string.Format("Device: {0} completed.", task.Result.DeviceId));
                                                            }
                                                            else
                                                            {
                                                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device:  not completed" + task.Result.DeviceId);
                                                                Trace.WriteLine(string.Format("Device: {0} not completed.", task.Result.DeviceId));
                                                            }
                                                            // GPS files are deleted only when the export
                                                            // produced GPS raw data, and in the same way as the
                                                            // files above.
                                                            if (deviceDeactivate.DeviceFileStatisticsModel.GPSRawData != null)
                                                            {

                                                                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Delete  gps files on  camera");
                                                                var task2 = Task.Run(() => Array.ForEach(
                                                                                       Directory.GetFiles(
                                                                                           deviceDeactivate.DeviceFileStatisticsModel.DeviceGPSFilesDirectory.FullName),
                                                                                       File.Delete));
                                                                task2.Wait();

                                                                if (task2.Status == TaskStatus.RanToCompletion)
                                                                {


                                                                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device:  completed." + task.Result.DeviceId);
                                                                    Trace.WriteLine(string.Format("Device: {0} completed.", task.Result.DeviceId));
                                                                }
                                                                else
                                                                {
                                                                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Device:  not completed" + task.Result.DeviceId);
                                                                    Trace.WriteLine(string.Format("Device: {0} not completed.", task.Result.DeviceId));
                                                                }
                                                            }
                                                        }
                                                        catch (Exception x)
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  Delete files on  camera " + x.Message);
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + x.StackTrace);
                                                        }
                                                    }


                                                    // The path is joined without a separator, so
                                                    // DeviceDrive must end in one; "\\.\X\" becomes
                                                    // "\\.\X\METADATAINFO\METADATA.TXT". A failure is
                                                    // logged as a warning and also written through
                                                    // HideVolumeEngine.WriteLogs.
                                                    if (deviceDeactivate.DeviceFileStatisticsModel.MetaData != null)
                                                    {
                                                        try
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"Delete meta-data file");

                                                            File.Delete(deviceDeactivate.DeviceDrive.Replace("?", ".") + "METADATAINFO\\METADATA.TXT");
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, $"complete delete meta-data file");
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, $"{ex.Message}{ex.StackTrace}{ex.InnerException}{ex.Source}");
                                                            HideVolumeEngine.WriteLogs("logs", ex.Message + ex.StackTrace);
                                                        }
                                                    }



                                                }


                                            }

                                        }));
                                        // Back on the UI thread after the await. A transit status
                                        // of 100 is what ListViewItem_DoubleClick requires before
                                        // it opens the device's log.
                                        device.DeviceFilesTransitStatus = 100;
                                        // Unknown errors take precedence over duplicates: with
                                        // UnknownErrorCount 0 and DuplicateFileErrorCount 2 the
                                        // row shows the warning icon, with UnknownErrorCount 1 it
                                        // shows the error icon whatever the duplicate count.
                                        if (device.DuplicateFileErrorCount == 0 && device.UnknownErrorCount == 0)
                                        {

                                            device.DeviceStatus = @"Icons\success-32x32.ico";
                                            device.ForegroundColor = "#339933";
                                            device.ShowToolTip = false;
                                        }
                                        else
                                        {

                                            if (device.UnknownErrorCount != 0)
                                            {
                                                device.DeviceStatus = @"Icons\error-32x32.ico";
                                                device.ForegroundColor = "#ff0000";
                                                device.ShowToolTip = true;
                                            }
                                            else if (device.DuplicateFileErrorCount != 0)
                                            {
                                                device.DeviceStatus = @"Icons\warning-32x32.ico";
                                                device.ForegroundColor = "#ff6600";
                                                device.ShowToolTip = true;
                                            }
                                        }

                                        // The device leaves DevicesActive but stays in
                                        // DevicesInactive, so its drive is still skipped until the
                                        // volume disappears or is dismounted.
                                        DevicesActive.RemoveAll(d => d.DeviceDrive.Equals(device.DeviceDrive));
                                    }
                                    catch (Exception x)
                                    {
                                        // Failures in one device's export or follow-up are logged
                                        // here, so the other devices on the same drive are still
                                        // processed.
                                        Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, $"{x.Message}{x.StackTrace}{x.InnerException}{x.Source}");
                                    }

                                }


                            }
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                // Catches failures outside a device's export, such as building the view models,
                // and logs them as warnings; the drives not yet reached wait for the next tick.
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, $"{ex.Message}{ex.StackTrace}{ex.InnerException}{ex.Source}");
            }

        }

        /// <summary>
        /// Returns false only when the StorageDrive setting is the empty string; a missing key
        /// reads null and passes. The dialog goes through the application dispatcher and Invoke
        /// waits for it, so this can be called from the pool-thread mount paths.
        /// </summary>
        private bool VerifyLocalStorage()
        {
            if (System.Configuration.ConfigurationManager.AppSettings["StorageDrive"] == "")
            {


                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        new MessageDialog("Cannot find storage location! Please select a storage drive in application settings", "", MessageImageUri.Warning, this);
                    }));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invoke at Background priority from the UI thread waits until higher-priority queued
        /// work, such as input and rendering, has run, then runs the empty delegate.
        /// </summary>
        private void doEvents()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Counts only the files directly in the device files directory, not those in subfolders.
        /// </summary>
        private int GetFileCount(IDeviceFileViewModel device)
        {
            var dirInfo = new DirectoryInfo(device.DeviceFileStatisticsModel.DeviceFilesDirectory.FullName);
            return dirInfo.GetFiles().Count();
        }

        /// <summary>
        /// The awaited method has no await of its own and ShowDialog blocks, so the dialog is shown
        /// and closed before this returns.
        /// </summary>
        private async void DisplayDeviceNotActived(IDeviceFileViewModel device)
        {
            await DisplayDeviceNotActivedAsync(device);
        }

        /// <summary>
        /// Modal dialog owned by this window with only an OK button, naming the camera by DeviceId.
        /// </summary>
        private async Task DisplayDeviceNotActivedAsync(IDeviceFileViewModel device)
        {
            var dialog = new ModernDialog
            {
                Title = "",
                Content = new UcDeviceNotActivedWindowView("Camera ID: " + device.DeviceId + "  is 'INACTIVE'!"),
                MinHeight = 0,
                Owner = this,
            };
            dialog.Buttons = new Button[]
            {
                dialog.OkButton
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Same pattern as DisplayDeviceNotActived, for a camera that is not registered.
        /// </summary>
        private async void DisplayDeviceNotRegistered(IDeviceFileViewModel device)
        {
            await DisplayDeviceNotRegisteredAsync(device);
        }

        private async Task DisplayDeviceNotRegisteredAsync(IDeviceFileViewModel device)
        {
            var dialog = new ModernDialog
            {
                Title = "",
                Content = new UcDeviceNotRegisteredWindowView("Camera ID: " + device.DeviceId + " Not Registered"),
                MinHeight = 0,
                Owner = this,
            };
            dialog.Buttons = new Button[]
            {
                dialog.OkButton
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Same pattern, for a camera with no user assigned; it reuses the not-registered view with
        /// a different message.
        /// </summary>
        private async void DisplayDeviceUserNotRegistered(IDeviceFileViewModel device)
        {
            await DisplayDeviceUserNotRegisteredAsync(device);
        }

        private async Task DisplayDeviceUserNotRegisteredAsync(IDeviceFileViewModel device)
        {
            var dialog = new ModernDialog
            {
                Title = "",
                Content = new UcDeviceNotRegisteredWindowView("Camera ID: " + device.DeviceId + " not assigned to a user!"),
                MinHeight = 0,
                Owner = this,
            };
            dialog.Buttons = new Button[]
            {
                dialog.OkButton
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// A minimized window is restored first. Setting Topmost and then clearing it brings the
        /// window to the front without keeping it above other windows, whether it is already
        /// visible or just being shown.
        /// </summary>
        private void ShowMainWindowView()
        {
            if (this.IsVisible)
            {
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Topmost = true;
                this.Activate();
                this.Topmost = false;
            }
            else
            {
                this.Topmost = true;
                this.Show();
                this.Topmost = false;

            }
        }

        /// <summary>
        /// Logs and shuts the application down; Cancel is never set, so closing this window ends
        /// the application.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "============= Closed Application =============");

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Posts ExitFrame at Background priority and then pushes a nested frame; the frame
        /// processes every queued operation of higher priority, and ExitFrame then ends it, so
        /// control returns here.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame nestedFrame = new DispatcherFrame();

            Dispatcher.CurrentDispatcher.BeginInvoke
            (
              DispatcherPriority.Background,
              new DispatcherOperationCallback(ExitFrame),
              nestedFrame
            );

            Dispatcher.PushFrame(nestedFrame);
        }

        // Required to exit the nested frame
        public static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }





        /// <summary>
        /// Reads every public property of the object by reflection and discards the values; a
        /// getter that throws makes the exception leave here, and an indexed property throws
        /// because no index is passed. Otherwise the result is true.
        /// </summary>
        public bool ValidateData(object data)
        {
            var dataProperties = new List<PropertyInfo>(
                                     data.GetType().GetProperties());

            // enumerate the properties
            foreach (var dataProperty in dataProperties)
            {
                // get this property's value, sending null for the indexer
                dataProperty.GetValue(data, null);
            }
            return true;
        }

        /// <summary>
        /// Opens the selected device's log in Notepad only when the device had duplicate or unknown
        /// errors and its transfer reached 100. The selection is then cleared, so a later
        /// double-click on the same row selects it again.
        /// </summary>
        private void ListViewItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    var deviceSelected = _listViewDevFiles.SelectedItem as IDeviceFileViewModel;

                    if (deviceSelected != null)
                    {
                        if (deviceSelected.DuplicateFileErrorCount != 0 || deviceSelected.UnknownErrorCount != 0)

                        {
                            if (deviceSelected.DeviceFilesTransitStatus == 100)
                            {
                                using Process p = new Process();

                                ProcessStartInfo startInfo = new ProcessStartInfo();
                                startInfo.FileName = @"C:\Windows\notepad.exe";
                                // The path points at <DeviceId>.log in the application's Logs
                                // folder under CommonApplicationData, wrapped in quotes because
                                // folder names contain spaces.
                                startInfo.Arguments = "\"" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Allania\Allania Device File Export Tool\Logs\" + deviceSelected.DeviceId + ".log" + "\"";
                                startInfo.UseShellExecute = false;
                                startInfo.CreateNoWindow = true;
                                startInfo.RedirectStandardOutput = true;
                                p.StartInfo = startInfo;
                                // The using disposes only this Process object when the block ends;
                                // Notepad keeps running.
                                p.Start();
                            }
                        }
                        _listViewDevFiles.UnselectAll();
                    }
                });

            }
            catch (Exception ex1)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error Check Status Upload " + ex1.Message);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "STACKTRACE : " + ex1.StackTrace);
            }
        }
    }
}
