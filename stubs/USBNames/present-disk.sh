#!/bin/sh
# Part of the USBNames replacement (stand-in tooling, not outside code): lays out under ROOT a
# mount table and sysfs entries that show FOLDER as the mounted first partition of a USB disk sdz
# whose vendor and model are "Garmin" and "GARMIN Flash", as a Garmin unit in mass-storage mode
# shows itself. Run the add-in with USBNAMES_ROOT=ROOT to see FOLDER as that disk.
# Usage: present-disk.sh ROOT FOLDER
set -e
root=$1
folder=$(cd "$2" && pwd)
scsi=devices/pci0000:00/0000:00:14.0/usb1/1-1/1-1:1.0/host9/target9:0:0/9:0:0:0
rm -rf "$root/proc" "$root/sys"
mkdir -p "$root/proc" "$root/sys/block" "$root/sys/$scsi/block/sdz/sdz1"
printf 'Garmin  \n' > "$root/sys/$scsi/vendor"
printf 'GARMIN Flash    \n' > "$root/sys/$scsi/model"
ln -s "../../../9:0:0:0" "$root/sys/$scsi/block/sdz/device"
ln -s "../$scsi/block/sdz" "$root/sys/block/sdz"
# The mount table writes a space in a path as \040.
printf '/dev/sdz1 %s vfat rw,relatime 0 0\n' "$(printf '%s' "$folder" | sed 's/ /\\040/g')" > "$root/proc/mounts"
