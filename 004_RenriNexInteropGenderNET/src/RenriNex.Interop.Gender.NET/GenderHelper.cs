/*
 * Looks up a first name's gender through the native gender library and turns its one-character
 * result code into a GenderResult. NamesFile must be set first; the first read of GenderInstance
 * then builds the one shared helper, which hands that file to the native side. After that,
 * NamesFile can no longer be changed, and disposing the helper releases the native state.
 */
using RenriNex.Interop.Gender.Internal;

namespace RenriNex.Interop.Gender
{
    public enum GenderResult
    {
        MaleUsually = MostlyMale, // the other names: placed so that ToString gives the first ones
        /// <summary>
        /// Male is fixed at 0, so the rest count on from it: Female 1, Unisex 2, MostlyMale 3, so
        /// MaleUsually also equals 3.
        /// </summary>
        Male = 0,
        Female,
	    Unisex,
	    MostlyMale,
	    MostlyFemale,
	    NameUnknown,
	    InternalError,
        UnknwonResultValue,
        /// <summary>
        /// These aliases take the numbers of the members they name, so NotFound equals NameUnknown
        /// and compares equal to it.
        /// </summary>
        FemaleUsually = MostlyFemale, NotFound = NameUnknown, Ambigious = Unisex
    }

	public class GenderHelper : System.ComponentModel.Component
    {
        private static GenderHelper genderInstance = null;
        private static string namesFile = null;

        public static GenderHelper GenderInstance
        {
            get
            {
                if (genderInstance == null)
                {
                    // Null and empty both throw, so native code is never given a missing file
                    // name.
                    if (string.IsNullOrEmpty(namesFile))
                    {
                        throw new System.InvalidOperationException("Property NamesFile not set!");
                    }
                    genderInstance = new GenderHelper(namesFile);
                }
                return genderInstance;
            }
        }

        public static string NamesFile
        {
            get => namesFile;
            set
            {
                // The constructor reads the file name only once, so a change after creation would
                // never reach native code.
                if (genderInstance != null)
                {
                    throw new System.InvalidOperationException("Gender instance already created!");
                }
                namesFile = value;
            }
        }

        private GenderHelper(string namesFile)
        {
            NativeMethods.set_names_file(namesFile) ;
        }

        public GenderResult GetGender(string vorname)
        {
          // Ruft die Funktion get_gender der gender.dll auf  
          short res =  NativeMethods.get_gender(vorname, NativeMethods.GENDER_COMP_MODE_STD, NativeMethods.GC_ANY_COUNTRY);

          // The short code is read as a character, so 77 ('M') maps to Male and 109 ('m') to
          // MostlyMale; case matters.
          switch ((char)res)
          {
              case 'F':
                  return GenderResult.Female;
              case 'f':
                  return GenderResult.MostlyFemale;
              case 'M':
                  return GenderResult.Male;
              case 'm':
                  return GenderResult.MostlyMale;
              case '?':
                  return GenderResult.Unisex;
              case ' ':
                  return GenderResult.NameUnknown;
              case 'I':
                  return GenderResult.InternalError;
              default:
                  return GenderResult.UnknwonResultValue;
          }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            NativeMethods.cleanup_gender();
        }
    }
}
