/*
 * Pupil filter choices, each carrying the text shown in a combo box. Their values are implicit, 0
 * to 4 in declared order, so inserting or reordering names changes their numbers.
 */
using System;
using RenriNex.Remoting.Server;
using RenriNex.Entities;

namespace RenriNex.ValreRix.Basismodul
{
  public enum SchülerFilter
  {
    [EnumComboBoxDescription("Aktuelle Schüler des Schuljahres")]
    AktuelleSchülerDesSchuljahres,

    [EnumComboBoxDescription("Abgegangene Schüler des Schuljahres")]
    AbgegangeneSchülerDesSchuljahres,
     
    [EnumComboBoxDescription("Alle Schüler des Schuljahres")]
    AlleSchülerDesSchuljahres,
     
    [EnumComboBoxDescription("Aktuelle Bewerber")]
    AktuelleBewerber,

    [EnumComboBoxDescription("Ehemalige Schüler")]
    EhemaligeSchüler,
  }
}
