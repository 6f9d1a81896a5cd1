/*
 * Asks the Windows shell through SHGetFileInfo for the icon that goes with a file name, in large
 * or small size, and returns it as a managed Icon. Because SHGFI_USEFILEATTRIBUTES is set, the
 * shell chooses the icon from the name rather than by opening the file. The native icon handle is
 * copied into a managed object and then released. Any exception makes the method return null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RenriNex.ValreRix.Basismodul
{
    class IconExtractor
    {
        [DllImport( "user32.dll" )]
        private static extern bool DestroyIcon( IntPtr hIcon );

        public static Icon GetFileIcon( string fileName, IconSize iconSize )
        {
            try
            {
                SHFILEINFO shfi = new SHFILEINFO();

                // The flags are combined by OR. SHGFI_LARGEICON is 0, so small size gives 0x111
                // and large size gives 0x110.
                Win32.SHGetFileInfo( fileName, 0, ref shfi, (uint) Marshal.SizeOf( shfi ), (uint) ( Win32.SHGFI_ICON | Win32.SHGFI_USEFILEATTRIBUTES | ( iconSize == IconSize.Large ? Win32.SHGFI_LARGEICON : Win32.SHGFI_SMALLICON ) ) );

                // Clone makes an Icon that no longer depends on the native handle, so DestroyIcon
                // can release that handle while the returned icon stays usable.
                Icon icon = (Icon) Icon.FromHandle( shfi.hIcon ).Clone();
                DestroyIcon( shfi.hIcon );
                return icon;
            }
            catch
            {
                return null;
            }
        }

        public class Win32
        {
            [DllImport( "shell32.dll" )]
            public static extern IntPtr SHGetFileInfo( string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags );


            public const uint SHGFI_ICON = 0x000000100;     // get icon
            public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
            public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
            public const uint SHGFI_SHELLICONSIZE = 0x000000004;
            public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        }

        [StructLayout( LayoutKind.Sequential )]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;

            [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 260 )]
            public string szDisplayName;

            [MarshalAs( UnmanagedType.ByValTStr, SizeConst = 80 )]
            public string szTypeName;
        }
    }
}
