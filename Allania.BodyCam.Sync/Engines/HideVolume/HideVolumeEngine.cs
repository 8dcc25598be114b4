/*
 * Manages removable volumes for the sync tool. getVolumeInfo fills the shared static Volumes list
 * from WMI. Prepare*Script methods write diskpart (.txt) or batch (.bat) files into a Scripts
 * folder under the common application data folder, and RunDiskPart or batchExecute runs them. A
 * "list volume" run through RunDiskPart feeds ParseData, which sets VolumeNo on matching Volumes
 * entries so that findVolumeNo can pick a volume by label for the assign and remove scripts. The
 * starvation scripts use subst to fill every free letter D to Z but one, which is kept in
 * FreeDriveLetter, and the unstarvation scripts release those letters again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Allania.BodyCam.Sync.Control;
using Allania.BodyCam.Sync.Models;
using Allania.BodyCam.Sync.Engines.Log4Net;
using System.Configuration;

namespace Allania.BodyCam.Sync.Engines.HideVolume
{
    /// <summary>
    /// All members are static, so Volumes and FreeDriveLetter are shared by every caller in the
    /// process, and calls must run in the order their data depends on.
    /// </summary>
    public class HideVolumeEngine
    {
        /// <summary>
        /// Snapshot of every volume seen by the last getVolumeInfo() call, and the data ParseData,
        /// findVolumeNo and the starvation scripts read. Until that call it is empty, so every
        /// letter from D to Z counts as free.
        /// </summary>
        public static List<VolumeInfo> Volumes = new List<VolumeInfo>();
        /// <summary>
        /// Letter kept unmapped by PrepareStarvationScript. It stays null until that method runs,
        /// so the FreeLetter scripts and PrepareUnStarvationScript must be prepared after it.
        /// </summary>
        public static string FreeDriveLetter = null;
        public HideVolumeEngine()
        {
        }
        /// <summary>
        /// Starts cmd.exe /c on a file in the Scripts folder with no window and returns as soon as
        /// the process starts, without waiting for it to finish. No extension is added, so fileName
        /// must carry its own, such as ".bat". Start failures are written through WriteLogs.
        /// </summary>
        public async static void batchExecute(string fileName)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "C:\\Windows\\System32\\cmd.exe";
                // The whole path is quoted because it contains spaces.
                process.StartInfo.Arguments = "/c \"" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + fileName + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
            }
            catch (Exception ex)
            {
                WriteLogs("Logs", ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Launches sync.exe from the Sync folder under the application base directory with the
        /// letter stripped of its colon, so "E:" is passed as "E". It does not wait, and any
        /// exception is dropped.
        /// </summary>
        public static void RemoveDisk(string deviceLetter)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "\"" + AppDomain.CurrentDomain.BaseDirectory + "Sync\\sync.exe\"";
                process.StartInfo.Arguments = " /accepteula -e " + deviceLetter.Replace(":", "");
                process.StartInfo.UseShellExecute = false;
                process.Start();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Rebuilds Volumes from a WMI query over every Win32_Volume. VolumeNo is left unset here,
        /// so ParseData has to run afterwards before findVolumeNo can return a number.
        /// </summary>
        public static void getVolumeInfo()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select DeviceID,DriveLetter,DriveType,Label from Win32_Volume");

                // The list is replaced before the loop. Any VolumeNo values from an earlier
                // ParseData are lost, and if an exception stops the loop, Volumes holds only the
                // volumes read so far.
                Volumes = new List<VolumeInfo>();
                foreach (ManagementObject mo in searcher.Get())
                {
                    string deviceID = mo["DeviceID"].ToString();
                    // Only the first character is kept, so "E:" is stored as "E". A volume with no
                    // letter gets "", which the starvation scripts never compare against a letter.
                    string deviceLetter = mo["DriveLetter"] != null ? mo["DriveLetter"].ToString().Substring(0, 1) : "";
                    string driveType = mo["DriveType"] != null ? mo["DriveType"].ToString() : "";
                    string label = mo["Label"] != null ? mo["Label"].ToString() : "";
                    Volumes.Add(new VolumeInfo { GUID = deviceID, DriveLetter = deviceLetter, DriveType = driveType, DriveLabel = label });
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes "&lt;name&gt;.txt" holding the single diskpart command "list volume".
        /// FileMode.Create overwrites an older file. Pass the same name to RunDiskPart and hand its
        /// output to ParseData.
        /// </summary>
        public static void PrepareListVolumeScript(string scriptFileName)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".txt", FileMode.Create, FileAccess.ReadWrite))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("list volume");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes a diskpart script that lists volumes, selects the volume with number volumeNo
        /// (usually from findVolumeNo) and removes driveLetter from it. Any earlier file with that
        /// name is overwritten.
        /// </summary>
        public static void PrepareRemoveVolumeScript(string scriptFileName, string volumeNo, string driveLetter)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".txt", FileMode.Create, FileAccess.ReadWrite))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("list volume");
                        stwriter.WriteLine("select volume " + volumeNo);
                        stwriter.WriteLine("remove letter " + driveLetter);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same layout as the remove script, but the last command is "assign letter", so diskpart
        /// gives driveLetter to the selected volume.
        /// </summary>
        public static void PrepareAssignVolumeScript(string scriptFileName,string volumeNo,string driveLetter)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".txt", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("list volume");
                        stwriter.WriteLine("select volume " + volumeNo);
                        stwriter.WriteLine("assign letter " + driveLetter);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes a .bat file that maps every letter from D to Z not held by a volume in Volumes to
        /// the folder C:\_blank, except the first such letter, which is kept in FreeDriveLetter.
        /// Example: if Volumes holds C, D and E, then F becomes FreeDriveLetter and G through Z
        /// each get a subst line. Volumes should be refreshed first, or letters in use may be
        /// treated as free.
        /// </summary>
        public static void PrepareStarvationScript(string scriptFileName)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".bat", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        // The folder is created before any subst line because subst needs its
                        // target folder to exist. Output goes to NUL so the batch run stays quiet.
                        stwriter.WriteLine("@mkdir C:\\_blank >NUL");
                        FreeDriveLetter = null;
                        string[] driveLetterList = { "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
                        for (int j = 0; j < driveLetterList.Length; j++)
                        {
                            string letter = driveLetterList[j];
                            // A letter counts as free only if no Volumes entry has it. The check
                            // uses only the list, not the live system.
                            if (Volumes.Where(x => x.DriveLetter == letter).Count() == 0)
                            {
                                // FreeDriveLetter is reset above, so each run keeps the first
                                // letter that is free now.
                                if (FreeDriveLetter == null)
                                {
                                    FreeDriveLetter = letter;
                                }
                                else
                                {
                                    stwriter.WriteLine("@subst " + letter + ": C:\\_blank >NUL");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes a one-line .bat that maps FreeDriveLetter to C:\_blank as well, which fills the
        /// one letter the starvation script left open. It uses the value from the last
        /// PrepareStarvationScript call.
        /// </summary>
        public static void PrepareStarvationFreeLetterScript(string scriptFileName)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".bat", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("@subst " + FreeDriveLetter + ": C:\\_blank >NUL");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes the undo batch. It removes the subst mapping from each letter that is free in
        /// Volumes and is not FreeDriveLetter, then deletes C:\_blank. The letter set is worked out
        /// again from Volumes rather than stored, so it matches the starvation script only while
        /// Volumes and FreeDriveLetter are unchanged between the two calls.
        /// </summary>
        public static void PrepareUnStarvationScript(string scriptFileName)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".bat", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        string[] driveLetterList = { "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
                        for (int j = 0; j < driveLetterList.Length; j++)
                        {
                            string letter = driveLetterList[j];
                            if (Volumes.Where(x => x.DriveLetter == letter).Count() == 0 && FreeDriveLetter != letter)
                            {
                                stwriter.WriteLine("@subst " + letter + ": /D >NUL");
                            }
                        }
                        // Comes after every "subst /D" line. Without /S, rmdir removes C:\_blank
                        // only if it is empty.
                        stwriter.WriteLine("@rmdir C:\\_blank");
                        stwriter.WriteLine("@exit");

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Writes a one-line .bat that releases the subst mapping on FreeDriveLetter, which undoes
        /// PrepareStarvationFreeLetterScript.
        /// </summary>
        public static void PrepareUnStarvationFreeLetterScript(string scriptFileName)
        {
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts");
                }
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".bat", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("@subst " + FreeDriveLetter + ": /D >NUL");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Empties an existing script file. Unlike the Prepare methods it adds no extension, so the
        /// name must include ".txt" or ".bat". FileMode.Truncate throws when the file is missing,
        /// and that exception is dropped. WriteLine("") leaves one line break in the file.
        /// </summary>
        public static void ClearScript(string scriptFileName)
        {
            try
            {
                using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName, FileMode.Truncate, FileAccess.Write))
                {
                    using (StreamWriter stwriter = new StreamWriter(fs))
                    {
                        stwriter.WriteLine("");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs diskpart on "&lt;name&gt;.txt" with no window and returns everything it printed, or
        /// "" if the process could not be started.
        /// </summary>
        public static string RunDiskPart(string scriptFileName)
        {
            try
            {
                using Process process = new Process();
                process.StartInfo.FileName = "C:\\Windows\\System32\\diskpart.exe";
                // ".txt" is appended here, so the name passed in must match the name given to the
                // Prepare*Script call. diskpart runs under the program's own account, which needs
                // administrator rights.
                process.StartInfo.Arguments = "/s \"" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".txt\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                // With UseShellExecute false this verb is not applied.
                process.StartInfo.Verb = "runas";
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                // ReadToEnd blocks until diskpart closes its output, so the caller gets the
                // complete text only after the script has finished.
                return process.StandardOutput.ReadToEnd();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Same launch as RunDiskPart, but it neither captures output nor waits, so the caller
        /// cannot tell when the script has finished.
        /// </summary>
        public static void RunDiskPartNoOutput(string scriptFileName)
        {
            try
            {
                using Process process = new Process();
                process.StartInfo.FileName = "C:\\Windows\\System32\\diskpart.exe";
                process.StartInfo.Arguments = "/s \"" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\Scripts\\" + scriptFileName + ".txt\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Verb = "runas";
                process.Start();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns the VolumeNo of the first Volumes entry whose label equals driveLabel and whose
        /// DriveType is "2". It returns "" when no entry matches. If an entry matches but ParseData
        /// never set its number, the result is null, not "".
        /// </summary>
        public static string findVolumeNo(string driveLabel)
        {
            try
            {
                var volumeWithDriveLabel = Volumes.Where(x => x.DriveLabel == driveLabel && x.DriveType == "2");

                if (volumeWithDriveLabel.Count() == 0)
                {
                    return "";
                }
                
                return volumeWithDriveLabel.FirstOrDefault().VolumeNo;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Runs mountvol.exe with no arguments and returns its whole output. It has no try block,
        /// so start failures reach the caller.
        /// </summary>
        public static string runMountVolume()
        {
            using Process process = new Process();
            process.StartInfo.FileName = "C:\\Windows\\System32\\mountvol.exe";
            process.StartInfo.Arguments = "";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.Start();
            return process.StandardOutput.ReadToEnd();
        }
        /// <summary>
        /// Fills VolumeNo on Volumes entries from the text printed by the "list volume" script. The
        /// text is split only on "\r\n", so lines ending in a bare "\n" stay joined and are
        /// misread.
        /// </summary>
        public static void ParseData(string rawString)
        {
            try
            {
                string[] tokens = rawString.Split(new[] { "\r\n" }, StringSplitOptions.None);
                int i = 0;
                foreach(var newline in tokens)
                {
                    if (i >= 8 && newline.Length >= 48)
                    {
                        // Diskpart "list volume" output is parsed by fixed character columns after
                        // skipping the first 8 lines of header text. A line shorter than 48
                        // characters holds no volume row and is skipped.
                        var volumeNumber = newline.Substring(9, 2).Trim();
                        var volumeLabel = newline.Substring(19, 13).Trim();
                        // The letter comes from a single column. A row with a blank letter column
                        // can still match through its label.
                        var volumeLetter = newline.Substring(15, 1).Trim();
                        var volumeFilesystem = newline.Substring(39, 9).Trim();
                        // A volume matches on either label or letter, so every matching entry gets
                        // this number. A blank label or letter column matches nothing.
                        foreach(var volume in Volumes.Where(x=>(volumeLabel != "" && x.DriveLabel == volumeLabel) || (volumeLetter != "" && x.DriveLetter == volumeLetter)))
                        {
                            // If several rows match the same entry, the row read last sets its
                            // number.
                            volume.VolumeNo = volumeNumber;                            
                        }                        
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Reads a whole file through a raw CreateFile handle with share mode 0, so no other opener
        /// can share the file while it is read. OPEN_ALWAYS creates a missing file, which then
        /// reads back as "". There is no try block, so if the handle cannot be opened, the
        /// FileStream constructor throws to the caller.
        /// </summary>
        public static string ReadDataFile(string file)
        {
            string data = "";
            var lpSecurityAttributes = new IntPtr();
            using (var handle = new SafeFileHandle(FileInteropFunctions.CreateFile(file, (uint)FileInteropFunctions.FILE_ACCESS.FILE_ALL_ACCESS, 0, lpSecurityAttributes, (uint)FileInteropFunctions.FILE_CREATION.OPEN_ALWAYS, 0, 0), true))
            using (Stream stream = new FileStream(handle, FileAccess.ReadWrite))
            using (TextReader reader = new StreamReader(stream))
            {
                data = reader.ReadToEnd();
            }
            return data;

        }
        /// <summary>
        /// Adds to driveList each labelled volume of DriveType 2 whose DeviceID is not already in
        /// the list. Repeat calls add only new volumes and never remove ones that are gone. Errors
        /// go to both log4net and WriteLogs.
        /// </summary>
        public async static void getVolumeInfo(ObservableImmutableList<VolumeInfo> driveList, ObservableImmutableList<DeviceBadgeInfo> deviceBadgeListInfos)
        {
            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Get mounted volume info.");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select DeviceID,DriveLetter,DriveType,Label from Win32_Volume where DriveType='2'");

                foreach (ManagementObject mo in searcher.Get())
                {
                    // The duplicate check compares DeviceID with the GUID of each entry already in
                    // the list.
                    if (driveList.Where(d => d.GUID.Equals(mo["DeviceID"].ToString())).Count() == 0)
                    {
                        string deviceID = mo["DeviceID"].ToString();
                        string deviceLetter = mo["DriveLetter"] != null ? mo["DriveLetter"].ToString().Substring(0, 1) : "";
                        string driveType = mo["DriveType"] != null ? mo["DriveType"].ToString() : "";
                        string label = mo["Label"] != null ? mo["Label"].ToString() : "";
                        // The WMI query already limits DriveType to 2, so in practice only the
                        // label test filters here. Volumes with no label are skipped.
                        if (label != "" && driveType == "2")
                        {
                            driveList.Add(new VolumeInfo { GUID = deviceID, DriveLetter = deviceLetter, DriveType = driveType, DriveLabel = label, Status = "" });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Warning, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                HideVolumeEngine.WriteLogs("Logs", ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Returns false and shows a warning dialog only when the StorageDrive setting is present
        /// and empty. A missing key gives null, which is not "", so it returns true. Invoke runs
        /// the dialog on the UI thread and waits for that call to finish.
        /// </summary>
        private static bool VerifyLocalStorage()
        {
            if (ConfigurationManager.AppSettings["StorageDrive"] == "")
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    new MessageDialog("Cannot find storage location! Please select a storage drive in application settings", "", MessageImageUri.Warning, Application.Current.MainWindow);
                }));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens fullname with OPEN_EXISTING and share mode 0, and returns a read-only FileStream
        /// that owns the handle, so the caller must dispose it. It returns null when the file is
        /// missing, the handle is invalid or an exception is logged.
        /// </summary>
        public static FileStream ReadMediaFile(string VolumeGUID, string FileName, string fullname)
        {
            try
            {
                var lpSecurityAttributes = new IntPtr();
                SafeFileHandle mSafeFileHandle = new SafeFileHandle(
                    FileInteropFunctions.CreateFile(fullname, (uint)FileInteropFunctions.FILE_ACCESS.FILE_ALL_ACCESS, 0, lpSecurityAttributes,
                    (uint)FileInteropFunctions.FILE_CREATION.OPEN_EXISTING, 0, 0), true);

                if (!mSafeFileHandle.IsInvalid)
                {
                    return new FileStream(mSafeFileHandle, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {
                WriteLogs("Logs", ex.Message + ex.StackTrace);
            }
            return null;
        }
        /// <summary>
        /// Creates or overwrites PathFileName and writes every byte of data. The using block closes
        /// the file even when the write throws, and exceptions reach the caller.
        /// </summary>
        public static void WriteMediaFile(string PathFileName, byte[] data)
        {
            using (FileStream fs = new FileStream(PathFileName, FileMode.Create, FileAccess.Write))
            {
                fs.Flush();
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
        }
        /// <summary>
        /// Writes data through a raw CreateFile handle to the JPG path built from fullname.
        /// Exceptions are not caught, and if CreateFile fails, the FileStream constructor throws.
        /// </summary>
        public static void WriteMediaFile(string VolumeGUID, string FileName, byte[] data, string fullname)
        {
            var lpSecurityAttributes = new IntPtr();
            // The last four characters of fullname are replaced, so "\\X\CLIP0001.MP4" becomes
            // "\\X\CLIP0001.JPG". fullname must be at least 4 characters long. An existing file
            // is overwritten from empty.
            using (SafeFileHandle mSafeFileHandle = new SafeFileHandle(FileInteropFunctions.CreateFile(fullname.Substring(0, fullname.Length-4) + ".JPG", (uint)FileInteropFunctions.FILE_ACCESS.FILE_ALL_ACCESS, 0, lpSecurityAttributes, (uint)FileInteropFunctions.FILE_CREATION.CREATE_ALWAYS, 0, 0), true))
            using (FileStream fs = new FileStream(mSafeFileHandle, FileAccess.ReadWrite))
            {
                fs.Flush();
                fs.Write(data, 0, data.Length);
                return;
            }
        }
        /// <summary>
        /// Appends one line, "MM/dd/yyyy hh:mm:ss tt", a tab and the message, to
        /// ApplicationEvent_MMddyyyy.log in the named folder, using a 12-hour clock with AM/PM. It
        /// creates the folder and file when missing. It returns true after writing and false on any
        /// exception, so callers in catch blocks are not thrown into again.
        /// </summary>
        public static bool WriteLogs(string LogFolderName, string LogMessage)
        {
            try
            {
                string monthdayyear = DateTime.Now.ToString("MMddyyyy");
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\" + LogFolderName))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\" + LogFolderName);
                }
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\" + LogFolderName + @"\ApplicationEvent_" + monthdayyear + ".log"))
                {
                    File.CreateText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\" + LogFolderName + @"\ApplicationEvent_" + monthdayyear + ".log").Close();
                }
                // The date is read again here. AppendText creates the file if it does not exist,
                // so a date change since the File.Exists check still writes to a file.
                using (StreamWriter writer = File.AppendText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Allania\\Allania Device File Export Tool\\" + LogFolderName + @"\ApplicationEvent_" + DateTime.Now.ToString("MMddyyyy") + ".log"))
                {
                    writer.WriteLine(DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") + "\t" + LogMessage);
                    writer.Close();
                    writer.Dispose();
                    return true;
                }
            }
            catch (Exception ex) { return false; }
        }

        /// <summary>
        /// Builds a path from VolumeGUID by turning every "?" into ".". A WMI DeviceID such as
        /// "\\?\Volume{...}\" becomes "\\.\Volume{...}\DCIM\100MEDIA\" plus FileName. VolumeGUID
        /// must end with a backslash, and the result of DeleteFileW is ignored.
        /// </summary>
        public async static void DeleteMediaFile(string VolumeGUID, string FileName)
        {
            string volumePath = VolumeGUID.Replace("?", ".") + "DCIM\\100MEDIA\\" + FileName;
            FileInteropFunctions.DeleteFileW(volumePath);
        }
        /// <summary>
        /// Lets queued dispatcher work run before returning. It must be called on a thread that has
        /// a WPF dispatcher.
        /// </summary>
        public async static void DoEvents()
        {
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
            new System.Windows.Threading.DispatcherOperationCallback(ExitFrame), frame);
            // PushFrame runs a nested message loop. Work queued at higher priority than Background
            // runs first, then ExitFrame stops the frame and PushFrame returns.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Callback for DoEvents. Clearing Continue ends the nested frame, and null is returned
        /// because the delegate type needs a value.
        /// </summary>
        public static object ExitFrame(object f)
        {
            ((System.Windows.Threading.DispatcherFrame)f).Continue = false;

            return null;
        }
        /// <summary>
        /// Allania Sync Eject Drive
        /// </summary>
        /// <param name="driveLetter"></param>
        public static void EjectDrive(string driveLetter)
        {
            // Create File Handle to reference the Drive            
            IntPtr intHandle = FileInteropFunctions.CreateFile(@"\\.\" + driveLetter + ":" // Drive Letter to be Ejected
                                                     , (uint)FileInteropFunctions.DRIVE_ACCESS.GENERIC_READ | (uint)FileInteropFunctions.DRIVE_ACCESS.GENERIC_WRITE, (uint)FileInteropFunctions.FILE_SHARE.FILE_SHARE_READ | (uint)FileInteropFunctions.FILE_SHARE.FILE_SHARE_WRITE
                                                     , System.IntPtr.Zero, (uint)FileInteropFunctions.FILE_CREATION.OPEN_EXISTING, 0, 0);
            // An invalid handle, for example when no drive has that letter or access is refused,
            // ends the method silently.
            if (intHandle.ToInt64() == FileInteropFunctions.INVALID_HANDLE_VALUE)
            {
                return;
            }
            int bytesReturned = 0;
            // No input or output buffers are needed for this control code. The result is not
            // checked, so a failed eject looks the same as a successful one.
            FileInteropFunctions.DeviceIoControl(intHandle, FileInteropFunctions.IOCTL_STORAGE_EJECT_MEDIA
                                       , System.IntPtr.Zero, 0
                                       , System.IntPtr.Zero, 0
                                       , ref bytesReturned, System.IntPtr.Zero);
            // The handle is closed by hand because it is a raw IntPtr and not owned by a
            // SafeFileHandle.
            FileInteropFunctions.CloseHandle(intHandle);
        }

        /// <summary>
        /// Removes the mount point on Z:, the letter testDeleteDriveLetter moves volumes to. The
        /// return value is ignored.
        /// </summary>
        public static void DeleteVolumeLetter()
        {
            FileInteropFunctions.DeleteVolumeMountPoint(@"Z:\");
        }

        /// <summary>
        /// Moves every volume that WMI reports under the given letter to Z:. Backslashes and single
        /// quotes are escaped for the WQL string literal, so "E" gives the test DriveLetter = 'E:',
        /// and null is treated as "". Put needs enough rights, and its exceptions reach the caller.
        /// </summary>
        public static void testDeleteDriveLetter(string driveLetter)
        {
            string safeDriveLetter = (driveLetter ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_Volume WHERE DriveLetter = '" + safeDriveLetter + ":'");
            foreach (ManagementObject manObject in searcher.Get())
            {
                manObject.Get();
                manObject["DriveLetter"] = @"Z:";
                manObject.Put();
            }
        }

        /// <summary>
        /// Writes NoDrives under the current user's Explorer policies key. OpenSubKey does not
        /// create keys, so nothing is written if the key is absent. The number is given as a
        /// decimal string and stored as a DWORD.
        /// </summary>
        public static void HideDriveByRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey
            ("Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", true))
            {
                if (key != null)
                {
                    key.SetValue("NoDrives", "67108856", RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Undoes HideDriveByRegistry by deleting the NoDrives value from the same key.
        /// </summary>
        public static void UnHideDriveByRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey
            ("Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", true))
            {
                // Nothing is done if the key or the NoDrives value is absent.
                key?.DeleteValue("NoDrives", false);
            }
        }

        /// <summary>
        /// Calls EjectDrive on each drive reported as Removable, turning a name such as "E:\" into
        /// "E". Each eject runs in turn, and a drive that cannot be opened is skipped.
        /// </summary>
        public static void UnMountAll()
        {
            Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Eject all mounted USB device");
            foreach (System.IO.DriveInfo d in System.IO.DriveInfo.GetDrives())
            {
                if (d.DriveType == DriveType.Removable)
                {
                    EjectDrive(d.Name.Replace(":", "").Replace("\\", ""));
                }
            }
        }
    }
}
