namespace ValreRix.FormularEditor
{
    public class FeldInhaltsgruppe
    {
        public string Name { get; set; }

        public FeldInhalt[] FeldInhalte { get; set; }

        public FeldInhalt[] RestFeldInhalte { get; set; }
    }
}
