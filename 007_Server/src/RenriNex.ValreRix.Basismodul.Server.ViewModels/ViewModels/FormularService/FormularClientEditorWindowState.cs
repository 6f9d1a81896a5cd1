/*
 * Holds a form editor window's phase, optional download percentage and error text.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public class FormularClientEditorWindowState
    {
        public FormularClientEditorWindowPhase Phase { get; set; }
        public int? DownloadProgressPercentage { get; set; }
        public string Error { get; set; }
    }
}
