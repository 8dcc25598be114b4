/*
 * Holds a device's file state as settable properties: arrays of file paths, the file being handled
 * with its transcoded audio and AVI forms, their folders, totals of file count and size, raw GPS
 * text, metadata entries and a local storage path. FileSystemEngine uses DeviceFile's Name when
 * checking or deleting a file.
 */
using System.Collections.Generic;
using System.IO;
using Allania.BodyCam.Sync.Engines.MetaData;

namespace Allania.BodyCam.Sync.ViewModels
{
    public interface IDeviceFileStatsModel
    {
        Dictionary<string, byte[]> DeviceFileToCheckSums { get; set; }
        string[] DeviceFiles { get; set; }
        string[] DeviceGPSFiles { get; set; }
        FileInfo DeviceFile { get; set; }
        FileInfo DeviceAudioFileTranscoded { get; set; }
        FileInfo DeviceAVIFileTranscoded { get; set; }
        DirectoryInfo DeviceFilesDirectory { get; set; }
        DirectoryInfo DeviceGPSFilesDirectory { get; set; }
        DirectoryInfo DeviceAudioTranscodedDirectory { get; set; }
        DirectoryInfo DeviceAVITranscodedDirectory { get; set; }
        int DeviceTotalFiles { get; set; }
        double DeviceTotalFileSize { get; set; }
        double DeviceTotalTransferFileSize { get; set; }
        string GPSRawData { get; set; }
        string[] DeviceMetaDataFiles { get; set; }
        MetaDataInfo[] MetaData { get; set; }
        string LocalStorage { get; set; }
    }
}
