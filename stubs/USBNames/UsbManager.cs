/*
 * Replacement of the outside USBNames code (UsbManager): finds the USB disks mounted on this Linux
 * machine from the mount table (/proc/mounts) and the block devices in sysfs (/sys/block/<disk>:
 * a disk is USB when its device path runs through a USB port, ".../usbN/..."; its Model is
 * device/vendor and device/model). The environment variable USBNAMES_ROOT names a folder that
 * stands for "/" in these look-ups, so a run or a test can present any folder as a mounted disk
 * (see present-disk.sh beside this file).
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace USBNames
{
    /// <summary>
    /// Lists the USB disks that are mounted.
    /// </summary>
    public class UsbManager
    {
        #region Native Methods

        [DllImport("libc")]
        private static extern IntPtr realpath(string path, IntPtr resolvedPath);

        [DllImport("libc")]
        private static extern void free(IntPtr pointer);

        #endregion

        #region Public Methods

        /// <summary>
        /// Every mounted partition or disk of a USB block device, one entry per mount, in the
        /// order of the mount table.
        /// </summary>
        public UsbDiskCollection GetAvailableDisks()
        {
            string root = Environment.GetEnvironmentVariable("USBNAMES_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = "/";
            }
            string sysBlock = Path.Combine(root, "sys/block");
            int rootLength = RealPath(root).TrimEnd('/').Length;
            UsbDiskCollection disks = new UsbDiskCollection();

            foreach (string line in File.ReadAllLines(Path.Combine(root, "proc/mounts")))
            {
                string[] fields = line.Split(' ');
                if (fields.Length < 2 || !fields[0].StartsWith("/dev/"))
                {
                    continue;
                }
                // sdb1 is a partition of the disk sdb, and sysfs shows it as /sys/block/sdb/sdb1.
                string device = Path.GetFileName(fields[0]);
                foreach (string disk in Directory.GetDirectories(sysBlock))
                {
                    if ((Path.GetFileName(disk) == device || Directory.Exists(Path.Combine(disk, device)))
                        && RealPath(disk).Substring(rootLength).Contains("/usb"))
                    {
                        string model = ReadValue(Path.Combine(disk, "device/vendor")) + " " + ReadValue(Path.Combine(disk, "device/model"));
                        // The mount table writes a space in a path as \040 (octal).
                        string mountPoint = Regex.Replace(fields[1], @"\\([0-7]{3})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 8)).ToString());
                        disks.Add(new UsbDisk(model.Trim(), mountPoint));
                        break;
                    }
                }
            }
            return disks;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The trimmed text of a sysfs attribute file; empty when it is missing.
        /// </summary>
        private static string ReadValue(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }

        /// <summary>
        /// path with every symbolic link resolved.
        /// </summary>
        private static string RealPath(string path)
        {
            IntPtr resolved = realpath(path, IntPtr.Zero);
            string result = Marshal.PtrToStringAnsi(resolved);
            free(resolved);
            return result;
        }

        #endregion
    }
}
