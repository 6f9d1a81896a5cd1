/*
 * Holds one plausibility finding: its type, which defaults to Fehler, a message, the related item
 * and the view type that shows it.
 */
using RenriNex.Remoting.Server;
using System;

namespace RenriNex.ValreRix.Basismodul
{
  public class PlausiFehler
  {
    public PlausiFehler()
    {
      Typ = PlausiFehlerTyp.Fehler;
    }

    [Remote(Fetch = true)]
    public PlausiFehlerTyp Typ { get; set; }

    [Remote(Fetch = true)]
    public string Message { get; set; }

    public object Item { get; set; }

    public Type Ansicht { get; set; }
  }
}
