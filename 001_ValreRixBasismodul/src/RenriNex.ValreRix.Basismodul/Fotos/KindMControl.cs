using System.Windows.Media;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>Ersatzbild eines Jungen.</summary>
  public class KindMControl : FotoPlatzhalterControl
  {
    public KindMControl()
      : base(Color.FromRgb(70, 100, 160), 0.7)
    {
    }
  }
}
