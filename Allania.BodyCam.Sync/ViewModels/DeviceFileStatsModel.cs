using System.Collections.Generic;
using System.IO;
using Allania.BodyCam.Sync.Engines.MetaData;

namespace Allania.BodyCam.Sync.ViewModels
{
    public class DeviceFileStatsModel : IDeviceFileStatsModel
    {
        public Dictionary<string, byte[]> DeviceFileToCheckSums { get; set; }
        public string[] DeviceFiles { get; set; }
        public string[] DeviceGPSFiles { get; set; }
        public FileInfo DeviceFile { get; set; }
        public FileInfo DeviceAudioFileTranscoded { get; set; }
        public FileInfo DeviceAVIFileTranscoded { get; set; }
        public DirectoryInfo DeviceFilesDirectory { get; set; }
        public DirectoryInfo DeviceGPSFilesDirectory { get; set; }
        public DirectoryInfo DeviceAudioTranscodedDirectory { get; set; }
        public DirectoryInfo DeviceAVITranscodedDirectory { get; set; }
        public int DeviceTotalFiles { get; set; }
        public double DeviceTotalFileSize { get; set; }
        public double DeviceTotalTransferFileSize { get; set; }
        public string GPSRawData { get; set; }
        public string[] DeviceMetaDataFiles { get; set; }
        public MetaDataInfo[] MetaData { get; set; }
        public string LocalStorage { get; set; }
    }
}
