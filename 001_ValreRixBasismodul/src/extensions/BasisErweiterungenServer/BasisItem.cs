/*
 * Defines four persisted entity classes: lesson-hour handovers, teaching, text notes and teaching
 * qualifications. Each class keeps private backing fields and exposes them through virtual
 * properties. Each setter writes through the inherited Set method. Each property has a matching
 * Changed event whose handlers are stored in the inherited Events collection. Setter and event
 * accessors receive the same property-selector lambda, so renaming a property keeps them tied
 * together at compile time. Attributes map each class to a table and each property to a plain
 * column, a named many-to-one foreign key, or an entry from a named Stammdaten catalog.
 */
using System;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>
  /// Has the same fields as Unterricht, but Art here comes from the "Abgabeform" catalog rather
  /// than "Fach", and the foreign key name differs.
  /// </summary>
  [TableName("Stundenabgabe")]
  public class Stundenabgabe : BasisItem, IStandardConstructable
  {
    //--------------------
    // Felder

    LehrerBewegung lehrerBewegung;
    StammdatenEintrag art;
    /// <summary>
    /// Nullable, so an unset hour count (null) stays distinct from an explicit zero.
    /// </summary>
    decimal? stundenzahl;

    //--------------------
    // Konstruktor

    protected Stundenabgabe()
    {
    }

    //--------------------
    // Eigenschaften

    [ManyToOneMember("FK_Stundenabgabe_LehrerBewegung")]
    public virtual LehrerBewegung LehrerBewegung
    {
      get
      {
        return lehrerBewegung;
      }
      set
      {
        // The field is passed by ref so Set assigns it itself. Writing lehrerBewegung directly
        // elsewhere would skip whatever Set does beyond assignment.
        Set(() => LehrerBewegung, ref lehrerBewegung, value);
      }
    }

    public virtual event EventHandler LehrerBewegungChanged
    {
      // Handlers are kept in Events under the property expression rather than in a delegate field
      // on this class, so add and remove must use the same lambda as the setter.
      add { Events.AddHandler(() => LehrerBewegung, value); }
      remove { Events.RemoveHandler(() => LehrerBewegung, value); }
    }

    [StammdatenEintragMember("Abgabeform")]
    public virtual StammdatenEintrag Art
    {
      get
      {
        return art;
      }
      set
      {
        Set(() => Art, ref art, value);
      }
    }

    public virtual event EventHandler ArtChanged
    {
      add { Events.AddHandler(() => Art, value); }
      remove { Events.RemoveHandler(() => Art, value); }
    }

    [ColumnMember]
    public virtual decimal? Stundenzahl
    {
      get
      {
        return stundenzahl;
      }
      set
      {
        Set(() => Stundenzahl, ref stundenzahl, value);
      }
    }

    public virtual event EventHandler StundenzahlChanged
    {
      add { Events.AddHandler(() => Stundenzahl, value); }
      remove { Events.RemoveHandler(() => Stundenzahl, value); }
    }
  }

  /// <summary>
  /// Unlike the other three classes, this one derives from Journaleintrag rather than BasisItem and
  /// does not declare IStandardConstructable.
  /// </summary>
  [TableName("Textnotiz")]
  public class Textnotiz : Journaleintrag
  {
    //--------------------
    // Felder

    string text;

    //--------------------
    // Konstruktor

    protected Textnotiz()
    {
    }

    //--------------------
    // Eigenschaften

    [ColumnMember]
    public virtual string Text
    {
      get
      {
        return text;
      }
      set
      {
        Set(() => Text, ref text, value);
      }
    }

    public virtual event EventHandler TextChanged
    {
      add { Events.AddHandler(() => Text, value); }
      remove { Events.RemoveHandler(() => Text, value); }
    }
  }

  /// <summary>
  /// Same layout as Stundenabgabe; only the table, the foreign key name and the catalog ("Fach")
  /// for Art differ.
  /// </summary>
  [TableName("Unterricht")]
  public class Unterricht : BasisItem, IStandardConstructable
  {
    //--------------------
    // Felder

    LehrerBewegung lehrerBewegung;
    StammdatenEintrag art;
    decimal? stundenzahl;

    //--------------------
    // Konstruktor

    protected Unterricht()
    {
    }

    //--------------------
    // Eigenschaften

    [ManyToOneMember("FK_Unterricht_LehrerBewegung")]
    public virtual LehrerBewegung LehrerBewegung
    {
      get
      {
        return lehrerBewegung;
      }
      set
      {
        Set(() => LehrerBewegung, ref lehrerBewegung, value);
      }
    }

    public virtual event EventHandler LehrerBewegungChanged
    {
      add { Events.AddHandler(() => LehrerBewegung, value); }
      remove { Events.RemoveHandler(() => LehrerBewegung, value); }
    }

    [StammdatenEintragMember("Fach")]
    public virtual StammdatenEintrag Art
    {
      get
      {
        return art;
      }
      set
      {
        Set(() => Art, ref art, value);
      }
    }

    public virtual event EventHandler ArtChanged
    {
      add { Events.AddHandler(() => Art, value); }
      remove { Events.RemoveHandler(() => Art, value); }
    }

    [ColumnMember]
    public virtual decimal? Stundenzahl
    {
      get
      {
        return stundenzahl;
      }
      set
      {
        Set(() => Stundenzahl, ref stundenzahl, value);
      }
    }

    public virtual event EventHandler StundenzahlChanged
    {
      add { Events.AddHandler(() => Stundenzahl, value); }
      remove { Events.RemoveHandler(() => Stundenzahl, value); }
    }
  }

  /// <summary>
  /// The Entity suffix lets the property below be named Unterrichtsbefaehigung, since C# forbids a
  /// member with the same name as its enclosing type.
  /// </summary>
  [TableName("Unterrichtsbefaehigung")]
  public class UnterrichtsbefaehigungEntity : BasisItem, IStandardConstructable
  {
    //--------------------
    // Felder

    StammdatenEintrag unterrichtsbefaehigung;

    //--------------------
    // Konstruktor

    protected UnterrichtsbefaehigungEntity()
    {
    }

    //--------------------
    // Eigenschaften

    [StammdatenEintragMember("Lehrbefähigung")]
    public virtual StammdatenEintrag Unterrichtsbefaehigung
    {
      get
      {
        return unterrichtsbefaehigung;
      }
      set
      {
        Set(() => Unterrichtsbefaehigung, ref unterrichtsbefaehigung, value);
      }
    }

    public virtual event EventHandler UnterrichtsbefaehigungChanged
    {
      add { Events.AddHandler(() => Unterrichtsbefaehigung, value); }
      remove { Events.RemoveHandler(() => Unterrichtsbefaehigung, value); }
    }
  }
}
