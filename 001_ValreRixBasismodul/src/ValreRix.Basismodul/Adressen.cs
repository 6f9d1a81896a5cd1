/*
 * Recipient contracts: one collects attachments, and the other exposes a pupil, a pupil movement,
 * an address block and a salutation.
 */
using System.Collections.Generic;

namespace RenriNex.ValreRix.Basismodul
{
  public interface IEmpfänger
  {
    void AddAnhang(Anhang anhang);

    IEnumerable<Anhang> Anhänge { get; }
  }

  public interface IErzbEmpfänger
  {
    Schüler Schüler { get; }

    SchülerBewegung SchülerBewegung { get; }

    string Adressblock { get; }

    string Briefanrede { get; }
  }
}
