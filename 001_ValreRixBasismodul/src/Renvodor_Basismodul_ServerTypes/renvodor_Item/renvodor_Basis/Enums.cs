/*
 * Enumerations for person, school year, pupil, handedness and meal settings. Several of them give
 * one numeric value more than one name, so a converted value cannot tell which alias was used.
 */
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul
{
  #region Allgemein 

  public enum Gender
  {
    /// <summary>
    /// Männlich, Male and m are all 0, and Weiblich, w and Female are all 1, so parsing a name from
    /// either language yields the same value.
    /// </summary>
    Männlich = m, Weiblich = w, Male = m, // the other names: placed so that ToString gives m and w
    m = 0,
    w = 1,
    Female = w
  }

  #endregion

  #region Schuljahr 
     

  public enum FgtsTyp
  {
    Gebunden = 0,
    Freiwillig = 1,
    Keine = 2,
    Teilgebundener = Gebunden,
  }
  
  public enum KlassenstufenTyp
  {
    Bewerber = 0,
    Normal = 1,
    Primarstufe = Normal
  }
 
  #endregion

  #region Schüler 



  public enum LLSQuelle
  {
    Naechstes = 0,
    Aktuell = 1,
    Ou = Aktuell,
    OuFollow = Naechstes,
  }

  public enum Einschulung
  {
    Vorzeitig = 0,
    Fristgemäß = 1,
    Verspätet = 2,
    Wiederholt = 3,
    NichtEingeschult = 4,
    Undefiniert = 5,
    mit_6_Jahren = Fristgemäß,
    mit_7_Jahren = Verspätet,
    /// <summary>
    /// The two ages above alias Fristgemäß (1) and Verspätet (2), but these two get their own
    /// values, 6 and 7, placed after Undefiniert (5).
    /// </summary>
    mit_8_Jahren = 6,
    mit_9_Jahren = 7,
  }


  public enum ErzbRolle
  {
    Eltern = 0,
    Großeltern = 1,
    Pflegeeltern = 2,
    Sorgeberechtigte = 3
  }

  #endregion

  #region MetaAnalyse

  public enum Händigkeit
  {
    Rechts=0,
    Links=1,
    Beid=2,
  }

  #endregion

  #region Mahlzeiten

  public enum MahlzeitenTeilnahmeEnum
  {
    Immer=0,
    Nie=1,
    ImmerAusserFreitags=2
  }

  #endregion

  #region Mahlzeiten-Zahlungspflichtiger

  
  public enum MahlzeitenZahlungspflichtigerAuswahl
  {
    Mutter=0,
    Vater=1,
    Sonstige=2,
    Andere=3
  }

  #endregion
}
