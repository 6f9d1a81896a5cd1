namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die Bundesländer, für die ein <see cref="Feiertag"/> gilt.
    /// </summary>
    public enum FeiertageInBundesland
    {
        BadenWürttemberg,
        Bayern,
        Berlin,
        Brandenburg,
        Bremen,
        Hamburg,
        Hessen,
        MecklenburgVorpommern,
        Niedersachsen,
        NordrheinWestfalen,
        RheinlandPfalz,
        Saarland,
        Sachsen,
        SachsenAnhalt,
        SchleswigHolstein,
        Thüringen
    }
}
