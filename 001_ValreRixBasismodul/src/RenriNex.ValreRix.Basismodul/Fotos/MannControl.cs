using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>Ersatzbild eines Mann.</summary>
  public class MannControl : FotoPlatzhalterControl
  {
    public MannControl()
      : base(Color.FromRgb(70, 100, 160), 1.0)
    {
    }
  }
}
