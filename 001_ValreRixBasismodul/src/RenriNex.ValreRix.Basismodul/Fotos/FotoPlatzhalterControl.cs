using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RenriNex.ValreRix.Basismodul
{
  /// <summary>
  /// Umriss einer Person (Kopf und Schultern) als Ersatzbild, wenn kein Foto hinterlegt ist (<see cref="BasisItemContext.FotoMann"/> usw.).
  /// </summary>
  public abstract class FotoPlatzhalterControl : Canvas
  {
    protected FotoPlatzhalterControl(Color farbe, double größe)
    {
      Width = 64;
      Height = 64;
      Background = Brushes.White;
      var brush = new SolidColorBrush(farbe);
      var kopf = 20 * größe;
      var kopfForm = new Ellipse { Width = kopf, Height = kopf, Fill = brush };
      SetLeft(kopfForm, 32 - kopf / 2);
      SetTop(kopfForm, 64 - 44 * größe);
      Children.Add(kopfForm);
      var schultern = 40 * größe;
      var körper = new Path
      {
        Fill = brush,
        Data = Geometry.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture,
          "M {0},64 A {1},{2} 0 0 1 {3},64 Z", 32 - schultern / 2, schultern / 2, 22 * größe, 32 + schultern / 2))
      };
      Children.Add(körper);
    }
  }
}
