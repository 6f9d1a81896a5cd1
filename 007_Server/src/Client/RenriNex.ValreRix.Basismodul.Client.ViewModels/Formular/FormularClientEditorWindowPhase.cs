/*
 * Declares three editor window phases: LoadingData, Opening and Opened.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public enum FormularClientEditorWindowPhase
    {
        LoadingData,
        Opening,
        Opened
    }
}
