using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Allania.BodyCam.Sync.ViewModels;

namespace AllaniaBodyCamSync.Tests
{
    /// <summary>
    /// A camera row without the WPF types of DeviceFileViewModel, which Mono cannot load; it
    /// records each transit status it is given.
    /// </summary>
    internal class TestDevice : IDeviceFileViewModel
    {
        private double _transitStatus;

        public List<double> TransitStatuses { get; } = new List<double>();
        public string DeviceAssignee { get; set; }
        public string DeviceUserId { get; set; }
        public Guid DeviceUserUuId { get; set; }
        public string DeviceDrive { get; set; }
        public string DeviceId { get; set; }
        public string DeviceIdOriginal { get; set; }
        public int DeviceHashId { get; set; }
        public string DeviceStatus { get; set; }
        public bool DeviceActiveStatus { get; set; }
        public int DeviceUid { get; set; }
        public double DeviceFilesTransitStatus { get { return _transitStatus; } set { _transitStatus = value; TransitStatuses.Add(value); } }
        public Guid DeviceIdUuid { get; set; }
        public IDeviceFileStatsModel DeviceFileStatisticsModel { get; set; } = new DeviceFileStatsModel();
        public string ForegroundColor { get; set; }
        public int DuplicateFileErrorCount { get; set; }
        public int UnknownErrorCount { get; set; }
        public bool ShowToolTip { get; set; }
        public string BadgeId { get; set; }
        public string FirmwareDeviceId { get; set; }
        public double DeviceTotalTransitProgression { get; set; }
        public double DeviceTotalProgression { get; set; }
        public string MountedBeforeApplication { get; set; }
    }

    internal static class Settings
    {
        /// <summary>
        /// Sets an appSettings value for the rest of the run. Mono's RefreshSection rereads
        /// nothing, so the value is set in the configuration that Mono has loaded.
        /// </summary>
        internal static void Set(string key, string value)
        {
            ConfigurationManager.AppSettings.Get(key);
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var loaded = (Configuration)system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            loaded.AppSettings.Settings.Remove(key);
            loaded.AppSettings.Settings.Add(key, value);
        }
    }
}
