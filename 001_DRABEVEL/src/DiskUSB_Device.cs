/*
 * Finds mounted drives that live on removable or external USB or SCSI disks. It asks WMI for
 * matching physical disks, walks each disk to its partitions and each partition to its logical
 * disks, and collects their captions. GetDrivesInfo then keeps only ready drives whose name begins
 * with one of those captions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace DRABEVEL
{
    class DiskUSB_Device
    {
        public static List<DriveInfo> GetDrivesInfo()
        {
            List<DriveInfo> removableDrives = new List<DriveInfo>();
            string[] logicalUsbDisks = getLogicalUsbDisks();

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                try
                {
                    // Compares the first two characters of the root name, so "E:\" becomes "E:",
                    // with the WMI captions. If the WMI lookup returned null, Contains throws here
                    // and the empty catch skips every drive, which gives an empty list.
                    if (d.IsReady == true && logicalUsbDisks.Contains(d.Name.Substring(0, 2)))
                    {
                        removableDrives.Add(d);
                    }
                }
                catch { }
            }
            return removableDrives;
        }

        private static string[] getLogicalUsbDisks()
        {
            try
            {
  // The outer catch covers the first query: on failure it logs the exception and returns null
  // instead of an array.
  ManagementObjectCollection drives = new ManagementObjectSearcher("SELECT Caption, DeviceID FROM Win32_DiskDrive WHERE (InterfaceType='USB' OR InterfaceType='SCSI') AND (MediaType = 'Removable media' OR MediaType = 'External hard disk media')").Get();
                List<string> disk = new List<string>();

                try
                {
                    foreach (ManagementObject mo in drives)
                    {
                            // Each physical disk's DeviceID is placed in an ASSOCIATORS OF query
                            // to reach its partitions through Win32_DiskDriveToDiskPartition.
                            foreach (ManagementObject partition in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + mo["DeviceID"]?.ToString() + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition").Get())
                            {


                                foreach (ManagementObject disc in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"]?.ToString() + "'} WHERE AssocClass = Win32_LogicalDiskToPartition").Get())
                                {
                                   // Each partition leads through Win32_LogicalDiskToPartition to
                                   // its logical disk, and that disk's caption is what
                                   // GetDrivesInfo compares against.
                                   disk.Add(disc["CAPTION"].ToString());
                                }
                            }
                    }
                }
                catch
                {

                }

                // Because the inner catch is empty, a failure partway through still returns the
                // captions gathered up to that point.
                return disk.ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.ToString());
                return null;
            }
        }
    }
}
