/*
 * Describes a connected device through settable properties: identifiers in several forms, owner,
 * drive, status flags, progress figures, error counters and display hints. FileSystemEngine uses
 * DeviceUserId, BadgeId and DeviceId as folder names and takes the file name from
 * DeviceFileStatisticsModel, so these values must be valid path segments.
 */
using System;

namespace Allania.BodyCam.Sync.ViewModels
{
    public interface IDeviceFileViewModel
    {
        //Properties
        string DeviceAssignee { get; set; }
        string DeviceUserId { get; set; }
        Guid DeviceUserUuId { get; set; }
        string DeviceDrive { get; set; }
        string DeviceId { get; set; }
        string DeviceIdOriginal { get; set; }
        Int32 DeviceHashId { get; set; }
        string DeviceStatus { get; set; }
        bool DeviceActiveStatus { get; set; }
        int DeviceUid { get; set; }
        double DeviceFilesTransitStatus { get; set; }
        Guid DeviceIdUuid { get; set; }
        IDeviceFileStatsModel DeviceFileStatisticsModel { get; set; }
        string ForegroundColor { get; set; }
        int DuplicateFileErrorCount { get; set; }
        int UnknownErrorCount { get; set; }
        bool ShowToolTip { get; set; }
        string BadgeId { get; set; }
        string FirmwareDeviceId { get; set; }
        double DeviceTotalTransitProgression { get; set; }
        double DeviceTotalProgression { get; set; }
        string MountedBeforeApplication { get; set; }
    }
}
