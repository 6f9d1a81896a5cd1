using System;

namespace ValreRix.PdfPrinter
{
    /// <summary>
    /// Von DesktopModule in der AppDomain des Moduls erzeugt, bevor DesktopModuleInstance entsteht:
    /// lädt den Costura-Assembly-Loader dort (die Abhängigkeiten stecken als Ressourcen in dieser DLL).
    /// </summary>
    public class CosturaInitializer : MarshalByRefObject
    {
        public CosturaInitializer()
        {
            CosturaUtility.Initialize();
        }
    }
}
