/*
 * Immutable date range. Single-date checks and equality compare only calendar dates, while range
 * containment compares full timestamps. The overlap tests build on the single-date check, and
 * sorting uses the start alone.
 */
using System;

using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
  public class Zeitraum : IComparable<Zeitraum>, IComparable
  {
    private readonly DateTime start;
    private readonly DateTime end;

    #region ctor

    public Zeitraum() : this(DateTime.Now, DateTime.Now)
    {
      }

    /// <summary>
    /// Start is not checked against end; if end lies before start, no date falls inside the range.
    /// </summary>
    public Zeitraum(DateTime start, DateTime end)
    {
      this.start = start;
      this.end = end;
    }

    #endregion ctor



    #region public core members

    public DateTime Start { get { return start; } }
    public DateTime End { get { return end; } }

    public bool IsInZeitraum(DateTime dateTime)
    {
      if (dateTime.Date >= start.Date)
      {
        return dateTime.Date <= end.Date;
      }
      return false;
    }

    /// <summary>
    /// True when this range lies within the argument, time of day included; for example, a start at
    /// 08:00 is not inside an argument that starts at 09:00 on the same day.
    /// </summary>
    public bool IsInZeitraum(Zeitraum zeitraum)
    {
      return zeitraum.Start <= Start && End <= zeitraum.End;
    }
    public bool Taggleich
    {
      get { return start.Date == end.Date; }
    }

    public bool IsEqual(Zeitraum zeitraum)
    {
      if (zeitraum.Start.Date != start.Date) { return false; }
      if (zeitraum.End.Date != end.Date) { return false; }
      return true;
    }

    /// <summary>
    /// Ranges that merely touch count as overlapping: one ending on day 10 and one starting on that
    /// day overlap.
    /// </summary>
    public bool HasÜberschneidung(Zeitraum zeitraum)
    {
      return IsInZeitraum(zeitraum.Start) || IsInZeitraum(zeitraum.End) || zeitraum.IsInZeitraum(start) || zeitraum.IsInZeitraum(end);
    }

    /// <summary>
    /// Ranges with the same calendar start and end days do not count as a real overlap.
    /// </summary>
    public bool HasEchteÜberschneidung(Zeitraum zeitraum)
    {
      if (IsEqual(zeitraum)) { return false; }
      return HasÜberschneidung(zeitraum);
    }

    #endregion public core members



    #region overrides

    public override string ToString()
    {
      if (Taggleich) { return string.Format("{0:d}", start); }
      return string.Format("{0:d} - {1:d}", start, end);
    }

    #endregion overrides

    #region Implementation of IComparable

    public int CompareTo(Zeitraum other)
    {
      return start.CompareTo(other.start);
    }

    /// <summary>
    /// Any other object, null included, makes this instance sort first.
    /// </summary>
    public int CompareTo(object obj)
    {
      if (obj is Zeitraum z) return CompareTo(z);
      return -1;
    }
    #endregion
  }
}
