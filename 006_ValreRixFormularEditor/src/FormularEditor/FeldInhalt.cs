using RenriNex.ValreRix.Basismodul;

namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Ein Feld mit seinem Inhalt beim ersten Empfänger (Schaltfläche zum Einfügen, Inhalt als ToolTip).
    /// </summary>
    public class FeldInhalt
    {
        public Feld Feld { get; set; }

        public string Inhalt { get; set; }
    }
}
