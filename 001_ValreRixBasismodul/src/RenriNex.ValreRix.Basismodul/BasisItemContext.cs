/*
 * Provides the item context for this module. It keeps the Stammdaten and an optional MandantId,
 * and lazily loads candidate lists for Lehrer, Verwaltungsmitarbeiter, Arzt, Krankenkasse and
 * Fremdschule. It caches the Schule and Global records and creates each Klasse bound to the
 * current LaufendesSchuljahr. New items made through CreateNewPropertyValue are appended to any
 * candidate list that is already loaded. The class also renders static placeholder pictures,
 * filters members by Bundesland visibility and exports pupils of normal classes as quoted,
 * semicolon-separated lines, while a factory builds contexts from one shared parameter object.
 */
#region Using directives

using RenriNex.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace RenriNex.ValreRix.Basismodul
{
  [Serializable]
  public class BasisItemContext : ItemContext<BasisItemContext>
  {
    /// <summary>
    /// Raises SchülerKlasseOrKlassenstufeChanged with this context as the sender; the EventArgs
    /// argument is not passed on.
    /// </summary>
    internal void OnSchülerKlasseOrKlassenstufeChanged(EventArgs e)
    {
      SchülerKlasseOrKlassenstufeChanged.InvokeSafe(this);
    }

		/// <summary>
		/// The four pictures are static, so each is rendered at most once per process and shared by
		/// every context; the Foto properties below fill them on first access.
		/// </summary>
		private static Picture fotoMann;
      private static Picture fotoFrau;
      private static Picture fotoKindM;
      private static Picture fotoKindW;
		public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
    private readonly ItemPersistenceService<BasisItemContext> persistenceService;
    private readonly Stammdaten stammdaten;
    private readonly int? mandantId;
    /// <summary>
    /// Each candidate list is loaded in its own transaction on first access and then kept for the
    /// life of the context; after that, only items created through CreateNewPropertyValue are added
    /// to it.
    /// </summary>
    private readonly Lazy<ItemCollection<Lehrer>> lehrerCandidates;
    private readonly Lazy<ItemCollection<Verwaltungsmitarbeiter>> verwaltungsmitarbeiterCandidates;
    private readonly Lazy<ItemCollection<Arzt>> arztCandidates;
    private readonly Lazy<ItemCollection<Krankenkasse>> krankenkasseCandidates;
    private readonly Lazy<ItemCollection<Fremdschule>> fremdschuleCandidates;
    private Schule schule;
    private Global global;
    /// <summary>
    /// Keyed by Klassenstufe alone, so the schuljahr given on the first request for a stufe is the
    /// one that sticks.
    /// </summary>
    private readonly Dictionary<Klassenstufe, Klasseneinteilung> klasseneinteilungen = new Dictionary<Klassenstufe, Klasseneinteilung>();

    /// <summary>
    /// An expression converter is handed to the base only when a MandantId is set; without one the
    /// base receives null.
    /// </summary>
    public BasisItemContext(
      DisposableObject owner,
      ItemPersistenceService<BasisItemContext> persistenceService,
      BasisItemContextParam param)
      : base(
        owner,
        persistenceService,
        typeof(Basismodul.Anchor).Assembly,
        param.MandantId.HasValue ? new BasisItemExpressionConverter() : null)
    {
      this.persistenceService = persistenceService;
      this.stammdaten = param.Stammdaten;
      this.mandantId = param.MandantId;
      // A Lehrer counts as a candidate when there is no Abgangsdatum or it lies after the moment
      // the list is first built, e.g. one leaving tomorrow is included and one who left yesterday
      // is not.
      this.lehrerCandidates = new Lazy<ItemCollection<Lehrer>>(
        () =>
        {
          using (var tx = BeginTransaction())
            return new ItemCollection<Lehrer>(
              this,
              tx.Query<Lehrer>().Where(l => !l.Abgangsdatum.HasValue || l.Abgangsdatum > DateTime.Now).ToList());
        });
      // Same date rule as for Lehrer, applied to Verwaltungsmitarbeiter.
      this.verwaltungsmitarbeiterCandidates = new Lazy<ItemCollection<Verwaltungsmitarbeiter>>(
        () =>
        {
          using (var tx = BeginTransaction())
            return new ItemCollection<Verwaltungsmitarbeiter>(
              this,
              tx.Query<Verwaltungsmitarbeiter>().Where(l => !l.Abgangsdatum.HasValue || l.Abgangsdatum > DateTime.Now).ToList());
        }); this.arztCandidates = new Lazy<ItemCollection<Arzt>>(
        () =>
        {
          // The Arzt, Krankenkasse and Fremdschule lists take every stored row with no date
          // filter.
          using (var tx = BeginTransaction())
            return new ItemCollection<Arzt>(
              this,
              tx.Query<Arzt>().ToList());
        });
      this.krankenkasseCandidates = new Lazy<ItemCollection<Krankenkasse>>(
        () =>
        {
          using (var tx = BeginTransaction())
            return new ItemCollection<Krankenkasse>(
              this,
              tx.Query<Krankenkasse>().ToList());
        });
      this.fremdschuleCandidates = new Lazy<ItemCollection<Fremdschule>>(
        () =>
        {
          using (var tx = BeginTransaction())
            return new ItemCollection<Fremdschule>(
              this,
              tx.Query<Fremdschule>().ToList());
        });
    }

    public Stammdaten Stammdaten
    {
      get { return this.stammdaten; }
    }
    public int? MandantId 
    { 
      get
      {
        return this.mandantId;
      }
    }
    public IEnumerable<Arzt> ArztCandidates
    {
      get { return this.arztCandidates.Value; }
    }

    public IEnumerable<Krankenkasse> KrankenkasseCandidates
    {
      get { return this.krankenkasseCandidates.Value; }
    }

    public IEnumerable<Fremdschule> FremdschuleCandidates
    {
      get { return this.fremdschuleCandidates.Value; }
    }

    /// <summary>
    /// Only the first call queries; later calls return the cached Schule and ignore tx. Single
    /// throws unless exactly one Schule exists.
    /// </summary>
    public Schule GetSchule(ItemContextTransaction<BasisItemContext> tx)
    {
      if (this.schule == null)
        this.schule = tx.Query<Schule>().Single();
      return this.schule;
    }

    /// <summary>
    /// A transaction is opened only while no Schule is cached yet.
    /// </summary>
    public Schule Schule
    {
      get
      {
        if (this.schule == null)
          using (var tx = BeginTransaction())
            this.schule = this.GetSchule(tx);
        return this.schule;
      }
    }

    /// <summary>
    /// Returns the first stored Global or, if there is none, a newly created one; the result is not
    /// cached here.
    /// </summary>
    public Global GetGlobal(ItemContextTransaction<BasisItemContext> tx)
    {
			Global global = tx.QueryDirect<Global>().FirstOrDefault();
      if (global == null)
        global = (Global)tx.Context.CreateDirect(typeof(Global));
      return global;
    }

    /// <summary>
    /// On first access, a separate context from the persistence service runs GetGlobal under
    /// Serializable isolation and saves, so a missing Global row is created as one serialized step.
    /// This context then reads that stored row in its own transaction and caches it; First throws
    /// if no row exists.
    /// </summary>
    public Global Global
    {
      get
      {
        if (this.global == null)
        {
          using (var globalContext = this.persistenceService.CreateContext(null))
            globalContext.Save(
              (tx) => { globalContext.GetGlobal(tx); },
              IsolationLevel.Serializable);
          using (var tx = BeginTransaction())
            this.global = tx.QueryDirect<Global>().First();
        }
        return this.global;
      }
    }

    /// <summary>
    /// Gets the current <see cref="Klasseneinteilung"/> for the
    /// specified <paramref name="stufe"/>.
    /// </summary>
    /// <param name="stufe">Grade for which to get school division.</param>
    /// <param name="schuljahr">
    /// Schuljahr for which to get school division. Must be the
    /// schuljahr of the class for which class division is retrieved (cannot be synchronized otherwise)
    /// </param>
    /// <returns>
    /// The <see cref="Klasseneinteilung"/> for the specified
    /// <paramref name="stufe"/>.
    /// </returns>
    public Klasseneinteilung GetKlasseneinteilung(Klassenstufe stufe, int schuljahr)
    {
      // Only the first call for a stufe builds the object: calling with (5, 2023) and then (5,
      // 2024) returns the 2023 instance both times.
      if (!this.klasseneinteilungen.ContainsKey(stufe))
        this.klasseneinteilungen.Add(
          stufe,
          new Klasseneinteilung(this, stufe, schuljahr));
      return this.klasseneinteilungen[stufe];
    }

    /// <summary>
    /// Gets the teacher candidates.
    /// </summary>
    /// <value>
    /// The teacher candidates.
    /// </value>
    public IEnumerable<Lehrer> LehrerCandidates
    {
      get { return this.lehrerCandidates.Value; }
    }

    /// <summary>
    /// Gets the administrative staff candidates.
    /// </summary>
    /// <value>
    /// The administrative staff candidates.
    /// </value>
    public IEnumerable<Verwaltungsmitarbeiter> VerwaltungsmitarbeiterCandidates
    {
      get { return this.verwaltungsmitarbeiterCandidates.Value; }
    }

    /// <summary>
    /// Creates the Bewegung for the current LaufendesSchuljahr along with a fresh Lehrer and links
    /// both sides of the relation; reading Schule may open a transaction.
    /// </summary>
    public virtual LehrerBewegung CreateNewLehrerBewegung()
    {
      var lehrerBewegung = Create<LehrerBewegung>();
      lehrerBewegung.Schuljahr = this.Schule.LaufendesSchuljahr;
      lehrerBewegung.Lehrer = Create<Lehrer>();
      lehrerBewegung.Lehrer.LehrerBewegungen.Add(lehrerBewegung);
      return lehrerBewegung;
    }

    /// <summary>
    /// Same pattern as CreateNewLehrerBewegung, for a new Verwaltungsmitarbeiter.
    /// </summary>
    public virtual VerwaltungsmitarbeiterBewegung CreateNewVerwaltungsmitarbeiterBewegung()
    {
      var verwaltungsmitarbeiterBewegung = Create<VerwaltungsmitarbeiterBewegung>();
      verwaltungsmitarbeiterBewegung.Schuljahr = this.Schule.LaufendesSchuljahr;
      verwaltungsmitarbeiterBewegung.Verwaltungsmitarbeiter = Create<Verwaltungsmitarbeiter>();
      verwaltungsmitarbeiterBewegung.Verwaltungsmitarbeiter.VerwaltungsmitarbeiterBewegungen.Add(verwaltungsmitarbeiterBewegung);
      return verwaltungsmitarbeiterBewegung;
    }

		/// <summary>
		/// StammdatenEintrag is managed in addition to every type the base accepts.
		/// </summary>
		public override bool IsManagedType(Type type)
    {
			if (type == typeof(StammdatenEintrag))
				return true;
      return base.IsManagedType(type);
    }

    /// <summary>
    /// Calls base.CreateStandard directly, because the override below calls this method for Klasse
    /// and calling the override again would recurse.
    /// </summary>
    public Klasse CreateKlasse(int schuljahr)
    {
      var result = (Klasse)base.CreateStandard(typeof(Klasse));
      result.Schuljahr = schuljahr;
      return result;
    }

		/// <summary>
		/// Both internal helpers go through the overridden CreateStandard, so Klasse requests still
		/// get the current school year.
		/// </summary>
		internal object CreateInternal(Type type)
    {
      return CreateStandard(type);
    }

    internal T CreateInternal<T>()
      where T : BasisItem
    {
      return (T)CreateStandard(typeof(T));
    }

    protected override object CreateStandard(Type type)
    {
      // Creating a Klasse requires LaufendesSchuljahr to be set on the Schule; otherwise an
      // InvalidOperationException is thrown.
      if (typeof(Klasse).IsAssignableFrom(type))
      {
        if (!Schule.LaufendesSchuljahr.HasValue)
          throw new InvalidOperationException("Eine Klasse kann erst erzeugt werden, wenn das laufende Schuljahr gesetzt ist.");
        return CreateKlasse(Schule.LaufendesSchuljahr.Value);
      }
      else
			return base.CreateStandard(type);
		}

    /// <summary>
    /// StammdatenEintrag is built with new, bypassing Create. Other results are appended only to
    /// candidate lists that are already loaded, so this call never triggers their query.
    /// </summary>
    public override object CreateNewPropertyValue(Type type)
    {
      if (type == typeof(StammdatenEintrag))
        return new StammdatenEintrag();

      var result = Create(type);
      if (result is Lehrer && this.lehrerCandidates.IsValueCreated)
        this.lehrerCandidates.Value.Add((Lehrer)result);
      if (result is Verwaltungsmitarbeiter && this.verwaltungsmitarbeiterCandidates.IsValueCreated)
        this.verwaltungsmitarbeiterCandidates.Value.Add((Verwaltungsmitarbeiter)result);
			if (result is Arzt && this.arztCandidates.IsValueCreated)
				this.arztCandidates.Value.Add((Arzt)result);
			if (result is Krankenkasse && this.krankenkasseCandidates.IsValueCreated)
				this.krankenkasseCandidates.Value.Add((Krankenkasse)result);
			if (result is Fremdschule && this.fremdschuleCandidates.IsValueCreated)
				this.fremdschuleCandidates.Value.Add((Fremdschule)result);
			return result;
    }

    /// <summary>
    /// With a MandantId the name is the id and the table name joined by a semicolon, e.g. 7 and
    /// table T give "7;T"; without a MandantId the result is null.
    /// </summary>
    protected internal override string GetExtensionTableName(ItemType itemType)
    {
  		if (this.mandantId.HasValue)
	  		return string.Format("{0};{1}", this.mandantId, itemType.TableName);
      return null;
    }

		public BundeslandInfo BundeslandInfo
		{
			get { return this.stammdaten.BundeslandInfo; }
    }

		public Bundesland Bundesland => stammdaten.Bundesland;

    /// <summary>
    /// Resolves the named member on the item type and then applies the rule of the overload below.
    /// </summary>
    public bool GetSyreRixVisible(Type type, string fieldName)
    {
      return this.GetSyreRixVisible(this.GetItemType(type).FindMember(fieldName));
    }

    /// <summary>
    /// A member is visible when Bundesland is ALL or it has no SyreRixInvis property; otherwise it
    /// is hidden only in the one Bundesland stored in that property.
    /// </summary>
    public bool GetSyreRixVisible(IItemMember member)
    {
      if (stammdaten.Bundesland == Bundesland.ALL)
        return true;

      var invis = member.CustomProperties["SyreRixInvis"];
      if (invis == null)
        return true;
      return (Bundesland)invis != stammdaten.Bundesland; 
    }

    public IEnumerable<IItemMember> GetAllSyreRixVisibleMembers(Type type)
    {
      return this.GetItemType(type).VisibleMembers.Where(member => this.GetSyreRixVisible(member));
    }
    #region Foto-Functions

    /// <summary>
    /// The element is measured, arranged and laid out in a 64x64 Viewbox before rendering, because
    /// it is not part of any visual tree. The bitmap is rendered at 96 dpi, then frozen so it is
    /// read-only and can be used across threads.
    /// </summary>
    private static BitmapSource CreateImageSource(UIElement elem)
    {
      var vb = new Viewbox { Child = elem };
      vb.Measure(new Size(64.0, 64.0));
      vb.Arrange(new Rect(0, 0, 64.0, 64.0));
      vb.UpdateLayout();

      var rtb = new RenderTargetBitmap(64, 64, 96.0, 96.0, PixelFormats.Pbgra32);
      rtb.Render(vb);
      rtb.Freeze();
      return rtb;
    }

    /// <summary>
    /// Each Foto property creates a WPF control on first access, so that first access must run on a
    /// thread that can host WPF controls.
    /// </summary>
    public static Picture FotoMann
    {
      get
      {
        if (fotoMann == null)
          fotoMann = new Picture(CreateImageSource(new MannControl()));
        return fotoMann;
      }
    }

    public static Picture FotoFrau
    {
      get
      {
        if (fotoFrau == null)
          fotoFrau = new Picture(CreateImageSource(new FrauControl()));
        return fotoFrau;
      }
    }

    public static Picture FotoKindM
    {
      get
      {
        if (fotoKindM == null)
          fotoKindM = new Picture(CreateImageSource(new KindMControl()));
        return fotoKindM;
      }
    }

    public static Picture FotoKindW
    {
      get
      {
        if (fotoKindW == null)
          fotoKindW = new Picture(CreateImageSource(new KindWControl()));
        return fotoKindW;
      }
    }
    #endregion

    #region Funktionen für die Exportausstattung
    /// <summary>
    /// Passing no Klasse exports every pupil in normal classes.
    /// </summary>
    public string[] ExportFZ(ItemContextTransaction<BasisItemContext> tx)
    {
      return this.ExportFZ(tx, null);
    }

    /// <summary>
    /// Each line has six quoted fields: Name, Vorname, Geschlecht, Geburtsdatum, Geburtsort and the
    /// class Bezeichnung. Only Name and Vorname pass through Escape. A missing Geburtsdatum gives
    /// an empty field; otherwise the date uses the current culture's short format.
    /// </summary>
    public string[] ExportFZ(ItemContextTransaction<BasisItemContext> tx, Klasse klasse)
    {
      var schuelerBewegungen = tx.QuerySchülerBewegungenInNormalenKlassen().ToList();
      var result = new List<string>();

      foreach (var schuelerBewegung in schuelerBewegungen)
        if ((klasse == null) || ((klasse != null) && (schuelerBewegung.Klasse == klasse)))
        {
          var schueler = schuelerBewegung.Schüler;

          string geburtsdatum = string.Empty;
          if (schueler.Geburtsdatum.HasValue)
            geburtsdatum = schueler.Geburtsdatum.Value.ToShortDateString();

          result.Add(
            string.Format(
              "\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\"",
              Escape(schueler.Name),
              Escape(schueler.Vorname),
              schueler.Geschlecht,
              geburtsdatum,
              schueler.Geburtsort,
              schuelerBewegung.Klasse.Bezeichnung));
        }
      return result.ToArray();
    }

    /// <summary>
    /// Null becomes empty, and double quotes become single quotes so a value cannot close its
    /// quoted field early, e.g. A"B becomes A'B.
    /// </summary>
    public string Escape(string s)
    {
      if (s == null)
        return string.Empty;
      return s.Replace("\"", "'");
    }

    /// <summary>
    /// Every read opens a new transaction and counts again; nothing is cached.
    /// </summary>
    public int SchülerBewegungenInNormalenKlassenCount
    {
      get
      {
        using (var tx = BeginTransaction())
          return tx.QuerySchülerBewegungenInNormalenKlassen().Count();
      }
    }
    #endregion

    #region Events
    public event EventHandler SchülerKlasseOrKlassenstufeChanged;
    #endregion
  }

  /// <summary>
  /// Every context this factory creates receives the same param instance.
  /// </summary>
  public class BasisItemContextFactory : IItemContextFactory<BasisItemContext>
  {
    private readonly BasisItemContextParam param;

    public BasisItemContextFactory(BasisItemContextParam param)
    {
      this.param = param;
    }

    public BasisItemContext CreateItemContext(
      DisposableObject owner,
      ItemPersistenceService<BasisItemContext> persistenceService)
    {
      return new BasisItemContext(owner, persistenceService, this.param);
    }

    /// <summary>
    /// The same assembly the context passes to its base constructor.
    /// </summary>
    public Assembly Assembly
    {
      get { return typeof(Anchor).Assembly; }
    }
  }

  /// <summary>
  /// Lets bindings look up a Visibility by field name; the item's GetSyreRixVisibilty result is
  /// cast to Visibility.
  /// </summary>
  public class SyreRixVisibilityCollection
  {
    private readonly BasisItem basisItem;

    public SyreRixVisibilityCollection(BasisItem basisItem)
    {
      this.basisItem = basisItem;
    }

    public Visibility this[string fieldName]
    {
      get
      {
        return (Visibility)this.basisItem.GetSyreRixVisibilty(fieldName);
      }
    }
  }
}
