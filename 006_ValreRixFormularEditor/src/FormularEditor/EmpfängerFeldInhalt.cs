namespace ValreRix.FormularEditor
{
    /// <summary>
    /// Die Feldgruppen des Formulars mit den Inhalten des ersten Empfängers (Feldliste im Editor).
    /// </summary>
    public class EmpfängerFeldInhalt
    {
        public FeldInhaltsgruppe[] FeldInhaltsgruppen { get; set; }
    }
}
