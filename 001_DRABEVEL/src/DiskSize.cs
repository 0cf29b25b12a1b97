/*
 * Checks whether the drive holding a save folder has enough free space, showing an alert and
 * returning false when it does not. It also sums the bytes of a directory tree recursively,
 * returning -1 on any failure so an unreadable tree can be told apart from an empty one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace DRABEVEL
{
    class DiskSize
    {
        public static bool Check(string saveFolder, long space = 5000000000)
        {
            // Keeps the text up to and including the first backslash, so "D:\Data" gives "D:\",
            // the same form as DriveInfo.Name.
            string disk = saveFolder.Substring(0, saveFolder.IndexOf("\\") + 1);

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == disk)
                {
                    if (d.TotalFreeSpace < space)
                    {
                        AlertDialog a = new AlertDialog(Application.Current.TryFindResource("NotFreeSpaceOnDisk_ErrorTitle").ToString(), Application.Current.TryFindResource("NotFreeSpaceOnDisk_ErrorMensage").ToString(), AlertDialog.typeButton.OK, false);
                        a.Show();
                        return false;
                    }                    
                }
            }

            return true;
        }

        public static long DirSize(DirectoryInfo dir)
        {
            try
            {
                long[] subSizes = dir.GetDirectories().Select(di => DirSize(di)).ToArray();
                // A -1 from any subdirectory is passed upward, so one inaccessible folder anywhere
                // below makes the whole total -1.
                if (subSizes.Contains(-1L))
                    return -1;
                return dir.GetFiles().Sum(fi => fi.Length) +
                 subSizes.Sum();
            }
            catch
            {
                return -1;
            }


        }
    }
}
