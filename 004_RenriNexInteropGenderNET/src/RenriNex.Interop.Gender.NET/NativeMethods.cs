/*
 * Declares the cdecl entry points of gender.dll that GenderHelper calls in order: set the names
 * file, look up names, then clean up.
 */
using System.Runtime.InteropServices;

namespace RenriNex.Interop.Gender.Internal
{
    internal class NativeMethods
    {
        const string GENDER_DLL = "gender.dll";
        /// <summary>
        /// GenderHelper passes this 0 as the country argument on every lookup.
        /// </summary>
        public const short GC_ANY_COUNTRY = (0);

        [DllImport(GENDER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_names_file(string filename);

        [DllImport(GENDER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern short get_gender(string vorname, short compareMode, short country);

        [DllImport(GENDER_DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cleanup_gender();

        public const short GENDER_COMP_MODE_STD = 0;
    }
}
