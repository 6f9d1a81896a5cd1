using DevExpress.Xpf.SpellChecker;

namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Die eine Rechtschreibprüfung, die alle Editor-Fenster teilen.
    /// </summary>
    public static class SpellCheckerHelper
    {
        public static SpellChecker SpellChecker { get; } = new SpellChecker();
    }
}
