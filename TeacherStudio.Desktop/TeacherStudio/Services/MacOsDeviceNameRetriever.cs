/*
 * Reads the macOS computer name through SystemConfiguration and returns it as a managed string, or
 * null when the call returns nothing.
 */
using System;
using System.Runtime.InteropServices;
using Foundation;

namespace TeacherStudio.Services
{
    public static class MacOsDeviceNameRetriever
    {
        [DllImport("/System/Library/Frameworks/SystemConfiguration.framework/SystemConfiguration")]
        private static extern IntPtr SCDynamicStoreCopyComputerName(IntPtr store, IntPtr encoding);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
        private static extern void CFRelease(IntPtr cf);

        public static string Name
        {
            get
            {
                // Zero for both arguments: no store session is passed and the encoding is not
                // requested.
                var ptr = SCDynamicStoreCopyComputerName(IntPtr.Zero, IntPtr.Zero);
                if (ptr == IntPtr.Zero)
                {
                    return null;
                }
                try
                {
                    return NSString.FromHandle(ptr);
                }
                finally
                {
                    // Under the Core Foundation rule, a Copy function gives ownership to the
                    // caller, so the reference is released after NSString has made the managed
                    // string.
                    CFRelease(ptr);
                }
            }
        }
    }
}
