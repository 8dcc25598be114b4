using Halo.Command;

namespace Halo.Wrapper
{
    /// <summary>
    /// Encapsulates native Halo SDK interop calls.
    /// </summary>
    internal interface IHaloSdkInteropWrapper
    {
        /// <summary>
        /// Gets the first available device Id.
        /// </summary>
        /// <returns>The first available device Id.</returns>
        int GetFirstAvailableDevice();

        /// <summary>
        /// Connects to the device with the provided id.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>The result of connecting to the device.</returns>
        bool ConnectToDevice(int deviceId);

        /// <summary>
        /// Logs in to the device with the provided id.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="password">The connected device password.</param>
        /// <returns>The result of the device login.</returns>
        bool DeviceLogin(int deviceId, string password);

        /// <summary>
        /// Mounts the device with the provided id.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>The result of device mount.</returns>
        bool Mount(int deviceId);

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired information type.</param>
        /// <returns>The requested device information.</returns>
        string GetDeviceInformation(int deviceId, HaloGetCommand command);

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired information type.</param>
        /// <returns>The requested device information.</returns>
        bool GetDeviceFlagInformation(int deviceId, HaloGetCommand command);

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired information type.</param>
        /// <returns>The requested device information.</returns>
        int GetDeviceIndexInformation(int deviceId, HaloGetCommand command);

        /// <summary>
        /// Sets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired set device information type.</param>
        /// <param name="deviceInformation">The new desired device information.</param>
        /// <returns>The result of the setting device information.</returns>
        bool SetDeviceInformation(int deviceId, HaloSetCommand command, string deviceInformation);

        /// <summary>
        /// Sets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired set device information type.</param>
        /// <param name="deviceInformation">The new desired device information.</param>
        /// <returns>The result of the setting device information.</returns>
        bool SetDeviceInformation(int deviceId, HaloSetCommand command, int[] deviceInformation);

        /// <summary>
        /// Sets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired set device information type.</param>
        /// <param name="flag">The new desired device information as a flag.</param>
        /// <returns>The result of the setting device information.</returns>
        bool SetDeviceInformation(int deviceId, HaloSetCommand command, bool flag);

        /// <summary>
        /// Sets the device information.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="command">The desired set device information type.</param>
        /// <param name="deviceInformation">The new desired device information.</param>
        /// <returns>The result of the setting device information.</returns>
        bool SetDeviceInformation(int deviceId, HaloSetCommand command, int deviceInformation);
    }
}
