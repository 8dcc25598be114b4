/*
 * Declares the contract for driving body cameras over ADB through SharpAdbClient. It covers
 * service control, device commands, settings exchanged as Commander20Information, and file
 * listing. Connection changes are raised through DeviceDetectionHandle, which passes a device
 * string together with its AdbDeviceState.
 */
using System;
using System.Collections.Generic;
using SharpAdbClient;

namespace Adb.Commander20.Sdk
{
    /// <summary>
    /// Seven states valued 0 to 6 in declared order, with Unknown last.
    /// </summary>
    public enum AdbDeviceState
    {
        Recovery,
        BootLoader,
        Offline,
        Online,
        Download,
        Device,
        Unknown
    }

    public delegate void DeviceDetectionHandle(string device, AdbDeviceState deviceState);

    public interface IAdbSdkWrapper
    {
        bool Login();

        event DeviceDetectionHandle DeviceConnected;
        event DeviceDetectionHandle DeviceDisconnected;

        bool InitDevice(string deviceSerialNumber);

        bool InitDeviceWithOutMounted(string deviceSerialNumber);

        void RestartAdbService();
        void StopAdbService();

        bool MountDevice();
        bool FormatDevice();
        bool FactoryReset();

        void GetDevice();

        /// <summary>
        /// Returns SharpAdbClient DeviceData records rather than the plain strings the detection
        /// events carry.
        /// </summary>
        IEnumerable<DeviceData> GetDevices();

        void UpdateCellularData(string deviceSerialNumber, bool status);

        void UpdateMobileDataRoaming(string deviceSerialNumber, bool status);

        Commander20Information GetDeviceInformation(string deviceSerialNumber);

        bool SetAllDeviceInformation(Commander20Information cmd20Information);

        bool SetDeviceInformation(Commander20Information cmd20Information);

        bool SetBadgeInformation(Commander20Information cmd20Information);

        bool SetResolutionInformation(Commander20Information cmd20Information);

        bool SetIrLEDInformation(Commander20Information cmd20Information);

        bool SetGPSInformation(Commander20Information cmd20Information);

        bool SetWIFIInformation(Commander20Information cmd20Information);

        bool SetFlightModeInformation(Commander20Information cmd20Information);

        bool SetWaterMarkInformation(Commander20Information cmd20Information);

        bool SyncDeviceLocaleTime(string deviceSerialNumber);

        bool SyncDeviceLocaleTimeWithAdb();

        List<Tuple<string, string>> GetFiles(string deviceId);

        bool RemoveDevice(string serialId);

        void DisConnectMtpDevice();
    }
}
