/*
 * Owns a block of unmanaged memory of the given size from AllocHGlobal, exposes it through
 * Pointer, and frees it on Dispose or finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorsara.Gps.Garmin.Usb

{
    internal class NativeBuffer : IDisposable
    {
        int size;
        IntPtr pointer;



        public int Size
        {
            get
            {
                return size;
            }
        }

        public IntPtr Pointer
        {
            get
            {
                return pointer;
            }
        }



        public NativeBuffer(int size)
        {
            this.size = size;
            this.pointer = Marshal.AllocHGlobal(size);
        }

        ~NativeBuffer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the memory at most once: the pointer is zeroed afterwards, so repeated calls do
        /// nothing and Size then reads 0.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (pointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pointer);
                pointer = IntPtr.Zero;
                size = 0;
            }
        }
    }
}
