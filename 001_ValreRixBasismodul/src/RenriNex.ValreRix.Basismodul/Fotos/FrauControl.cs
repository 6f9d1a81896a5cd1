using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>Ersatzbild einer Frau.</summary>
  public class FrauControl : FotoPlatzhalterControl
  {
    public FrauControl()
      : base(Color.FromRgb(170, 70, 110), 1.0)
    {
    }
  }
}
