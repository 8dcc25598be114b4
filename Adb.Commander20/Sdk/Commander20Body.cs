/*
 * Plain data holders with settable properties and no behavior. There is a header, a body holding a
 * password, device information that extends that body, and two records that link a device GUID, a
 * friendly name and a mapping id.
 */
namespace Adb.Commander20.Sdk
{
    public class Commander20Header
    {
        public string Version { get; set; }
        public int Id { get; set; }
        public string Device { get; set; }
    }

    public class Commander20Body
    {
        public string Password { get; set; }
    }

    /// <summary>
    /// Password comes from Commander20Body, so an information object can be used wherever a body is
    /// expected.
    /// </summary>
    public class Commander20Information : Commander20Body
    {
        public string serialId { get; set; }
        /// <summary>
        /// Nullable, so a missing status stays null instead of defaulting to false.
        /// </summary>
        public bool? status { get; set; }
        public string DeviceId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }

        public string GpsSwitch { get; set; }
        public string IsFlight { get; set; }
        public string SwitchWifi { get; set; }
        public string IsImage { get; set; }
        public string IrLED { get; set; }
        /// <summary>
        /// Nothing here checks that the Current_ strings match any entry in these arrays.
        /// </summary>
        public string[] resolution { get; set; }
        public string[] N_Encode { get; set; }
        public string[] V_Encode { get; set; }
        public string Current_Resolution { get; set; }
        public string Current_NEncode { get; set; }
        public string Current_VEncode { get; set; }

    }

    public class Commander20MTPInformation
    {
        public string GUId { get; set; }
        public string FriendlyName { get; set; }
        public string MappingId { get; set; }
    }

    /// <summary>
    /// Holds the GUID, friendly name and mapping id found on Commander20MTPInformation, plus device
    /// and serial ids.
    /// </summary>
    public class Commander20MappingInfo
    {
        public string DeviceId { get; set; }
        public string DeviceGUID { get; set; }
        public string FriendlyName { get; set; }
        public string SerialId { get; set; }
        public string MappingId { get; set; }
    }

}
