using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>
  /// Empfänger eines Serienbriefs zu einem Schüler: ohne Erziehungsberechtigten die Familie des Schülers,
  /// sonst der angeschriebene Erziehungsberechtigte. Ein erzeugtes Formular wird dem Schüler als Anhang angefügt.
  /// </summary>
  public class SchülerEmpfänger : IErzbEmpfänger, IEmpfänger
  {
    private readonly SchülerBewegung bewegung;
    private readonly ErzbPerson erzb;

    public SchülerEmpfänger(SchülerBewegung bewegung, ErzbPerson erzb = null)
    {
      this.bewegung = bewegung;
      this.erzb = erzb;
    }

    public Schüler Schüler => bewegung.Schüler;

    public SchülerBewegung SchülerBewegung => bewegung;

    /// <summary>Der angeschriebene Erziehungsberechtigte (ohne: null).</summary>
    public ErzbPerson Erzb => erzb;

    public string KlassenstufePlus1AsString => (bewegung.Klassenstufe + 1).ToString();

    public string Adressblock
    {
      get
      {
        var empfänger = erzb != null ? Anrede(erzb.Geschlecht) + "\n" + erzb.VornameName : "Familie " + Schüler.Name;
        return Empfänger.Adressblock(empfänger, erzb != null ? erzb.Adresse ?? Schüler.Adresse : Schüler.Adresse);
      }
    }

    public string Briefanrede
    {
      get
      {
        if (erzb == null || erzb.Geschlecht == null)
          return "Sehr geehrte Familie " + (erzb ?? (Person)Schüler).Name + ",";
        return (erzb.Geschlecht == Gender.Male ? "Sehr geehrter Herr " : "Sehr geehrte Frau ") + erzb.Name + ",";
      }
    }

    private static string Anrede(Gender? geschlecht) => geschlecht == null ? "" : geschlecht == Gender.Male ? "Herrn" : "Frau";

    public IEnumerable<Anhang> Anhänge => Schüler.Anhänge;

    public void AddAnhang(Anhang anhang)
    {
      Schüler.Journaleinträge.Add(anhang);
    }
  }

  /// <summary>
  /// Empfänger eines Serienbriefs an eine Person (z. B. Lehrer) selbst.
  /// </summary>
  public class PersonEmpfänger : IEmpfänger
  {
    private readonly PersonBewegung bewegung;

    public PersonEmpfänger(PersonBewegung bewegung)
    {
      this.bewegung = bewegung;
    }

    public Person Person => bewegung.Person;

    public PersonBewegung PersonBewegung => bewegung;

    public string Adressblock => Empfänger.Adressblock(Person.VornameName, Person.Adresse);

    public string Briefanrede => Person.Geschlecht == null ? "Guten Tag " + Person.VornameName + ","
      : (Person.Geschlecht == Gender.Male ? "Sehr geehrter Herr " : "Sehr geehrte Frau ") + Person.Name + ",";

    public IEnumerable<Anhang> Anhänge => Person.Anhänge;

    public void AddAnhang(Anhang anhang)
    {
      Person.Journaleinträge.Add(anhang);
    }
  }

  /// <summary>
  /// Die Empfänger zu Schülern: verwendet das Formular Adressblock oder Briefanrede, so erhält jeder
  /// anzuschreibende Erziehungsberechtigte (Mutter, Vater, Sonstige) einen Brief, sonst jeder Schüler einen.
  /// </summary>
  public class ErzbEmpfängerCollection : IEnumerable<SchülerEmpfänger>
  {
    private readonly IEnumerable<SchülerBewegung> bewegungen;
    private readonly bool proErzb;

    public ErzbEmpfängerCollection(IEnumerable<SchülerBewegung> bewegungen, IEnumerable<string> fields)
    {
      this.bewegungen = bewegungen;
      proErzb = fields != null && fields.Any(f => f == "Empfänger.Adressblock" || f == "Empfänger.Briefanrede");
    }

    public IEnumerator<SchülerEmpfänger> GetEnumerator()
    {
      foreach (var bewegung in bewegungen)
      {
        var schüler = bewegung.Schüler;
        var erzbs = new List<ErzbPerson>();
        if (proErzb)
        {
          if (schüler.Mutter != null && schüler.IsMutterAnschreiben == true) erzbs.Add(schüler.Mutter);
          if (schüler.Vater != null && schüler.IsVaterAnschreiben == true) erzbs.Add(schüler.Vater);
          if (schüler.Sonstige != null && schüler.IsSonstigeAnschreiben == true) erzbs.Add(schüler.Sonstige);
        }
        if (erzbs.Count == 0)
          yield return new SchülerEmpfänger(bewegung);
        foreach (var erzb in erzbs)
          yield return new SchülerEmpfänger(bewegung, erzb);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  internal static class Empfänger
  {
    public static string Adressblock(string empfänger, Adresse adresse)
    {
      if (adresse == null)
        return empfänger;
      return string.Join("\n", new[] { empfänger, adresse.Strasse, (adresse.PLZ + " " + adresse.Ort).Trim() }.Where(z => !string.IsNullOrWhiteSpace(z)));
    }
  }
}
