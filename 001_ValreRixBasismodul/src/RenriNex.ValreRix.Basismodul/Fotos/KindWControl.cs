using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>Ersatzbild eines Mädchen.</summary>
  public class KindWControl : FotoPlatzhalterControl
  {
    public KindWControl()
      : base(Color.FromRgb(170, 70, 110), 0.7)
    {
    }
  }
}
