/*
 * Manages folder access for the account named Users. SetAcl grants full control on a directory and
 * on anything later created beneath it, and HasWritePermission tests writability by creating and
 * deleting a probe file. SetAcl logs each step and rethrows failures, while HasWritePermission
 * logs only when refused.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace Allania.BodyCam.Sync.Engines.Utils
{
    using Log4Net = Allania.BodyCam.Sync.Engines.Log4Net.Log4NetEngine;

    public static class PermissionControl
    {
        public static bool SetAcl(String destinationDirectory)
        {
            try
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Info, "prepare --> SetAcl");
                Log4Net.WriteLog4Net(Log4Net.LogType.Info, "destinationDirectory " + destinationDirectory);
                FileSystemRights Rights = FileSystemRights.FullControl;

                #region Grant non-inheritable security context

                FileSystemAccessRule AccessRule = new FileSystemAccessRule("Users",
                     Rights,
                     System.Security.AccessControl.InheritanceFlags.None,
                     PropagationFlags.NoPropagateInherit,
                     AccessControlType.Allow);
                DirectoryInfo DirInfo = new DirectoryInfo(destinationDirectory);
                DirectorySecurity Security = DirInfo.GetAccessControl(AccessControlSections.Access);
                // Set replaces any Allow rules Users already has in this ACL, so it must come
                // before the Add below or it would wipe the inheritable rule. A false Result
                // returns without writing anything to disk.
                Security.ModifyAccessRule(AccessControlModification.Set, AccessRule, out bool Result);
                if (!Result) return false;
                #endregion

                #region Grant inheritable security context

                InheritanceFlags InheritanceFlags = InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;


                // InheritOnly with container and object inheritance skips the directory itself and
                // applies to the subfolders and files under it.
                AccessRule = new FileSystemAccessRule("Users",
                     Rights,
                     InheritanceFlags,
                     PropagationFlags.InheritOnly,
                     AccessControlType.Allow);
                Security.ModifyAccessRule(AccessControlModification.Add, AccessRule, out Result);
                if (!Result) return false;

                #endregion

                // Nothing reaches the file system until this call, which writes both rules
                // together.
                DirInfo.SetAccessControl(Security);
                Log4Net.WriteLog4Net(Log4Net.LogType.Info, "pass --> SetAcl");
                return true;
            }
            catch (Exception e)
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Error, "Error set Permission in folder " + e.Message + e.StackTrace);
                throw new Exception(e.Message + e.StackTrace);
            }
        }

        public static bool HasWritePermission(string destDir)
        {
            // A null, empty or missing path returns false without touching the disk.
            if (string.IsNullOrEmpty(destDir) || !Directory.Exists(destDir))
            {

                return false;
            }
            try
            {
                // A name of its own, so no file already in the folder is touched.
                string probe = Path.Combine(destDir, Path.GetRandomFileName());
                File.Create(probe).Close();
                File.Delete(probe);
            }
            catch (UnauthorizedAccessException e)
            {
                Log4Net.WriteLog4Net(Log4Net.LogType.Error, "Error cannot write file in folder " + e.Message + e.StackTrace);
                return false;
            }

            return true;
        }
    }
}
