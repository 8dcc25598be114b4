/*
 * Runs a fixed sequence of calls against one camera through IAdbSdkWrapper and prints each result,
 * taking the serial number from the first argument when one is given. It reads the device
 * information first and stops if none comes back. It then edits that same object and passes it to
 * all three set calls, syncs the clock, sends the cellular data switch, mounts and lists files.
 * Finally it reads the information again to show the values afterwards.
 */
using System;
using Adb.Commander20.Sdk;

namespace Adb.Commander20.Example
{
    /// <summary>
    /// Drives the Commander 20 camera with the serial number given, through the adb server on
    /// 127.0.0.1:5037, and prints each result.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var serial = args.Length > 0 ? args[0] : "C20STANDIN";
            IAdbSdkWrapper camera = new AdbSdkWrapper();

            Console.WriteLine("InitDevice: " + camera.InitDevice(serial));
            var information = camera.GetDeviceInformation(serial);
            Console.WriteLine("GetDeviceInformation: " + (information == null ? "none" : $"device {information.DeviceId}, user {information.UserId}, resolution {information.Current_Resolution}"));
            // Every set call below takes the object read here, so nothing further is attempted
            // without it.
            if (information == null)
            {
                return;
            }

            information.serialId = serial;
            information.DeviceId = "C20-0001";
            information.UserId = "B1234";
            information.Current_Resolution = "720P";
            information.IrLED = "1";
            information.GpsSwitch = "1";
            information.SwitchWifi = "0";
            information.IsFlight = "0";
            information.IsImage = "1";
            Console.WriteLine("SetAllDeviceInformation: " + camera.SetAllDeviceInformation(information));
            Console.WriteLine("SetDeviceInformation: " + camera.SetDeviceInformation(information));
            Console.WriteLine("SetBadgeInformation: " + camera.SetBadgeInformation(information));
            Console.WriteLine("SyncDeviceLocaleTime: " + camera.SyncDeviceLocaleTime(serial));
            camera.UpdateCellularData(serial, true);
            Console.WriteLine("UpdateCellularData: sent");
            Console.WriteLine("MountDevice: " + camera.MountDevice());
            Console.WriteLine("GetFiles: " + camera.GetFiles(information.DeviceId).Count + " file(s)");

            // This is a fresh read rather than the edited object, so the printed values are the
            // ones that come back from the camera.
            information = camera.GetDeviceInformation(serial);
            Console.WriteLine($"Now: device {information.DeviceId}, user {information.UserId}, resolution {information.Current_Resolution}, GPS {information.GpsSwitch}");
        }
    }
}
