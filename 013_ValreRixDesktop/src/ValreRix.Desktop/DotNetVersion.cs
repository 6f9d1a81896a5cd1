using Microsoft.Win32;

namespace ValreRix.Desktop
{
    public static class DotNetVersion
    {
        public static string CheckFor45PlusVersion()
        {
            try
            {
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        int releaseKey = (int)ndpKey.GetValue("Release");
                        if (releaseKey >= 461815)
                        {
                            return $"4.x ({releaseKey})";
                        }
                        if (releaseKey >= 461808)
                        {
                            return "4.7.2";
                        }
                        if (releaseKey >= 461308)
                        {
                            return "4.7.1";
                        }
                        if (releaseKey >= 460798)
                        {
                            return "4.7";
                        }
                        if (releaseKey >= 394802)
                        {
                            return "4.6.2";
                        }
                        if (releaseKey >= 394254)
                        {
                            return "4.6.1";
                        }
                        if (releaseKey >= 393295)
                        {
                            return "4.6";
                        }
                        if (releaseKey >= 379893)
                        {
                            return "4.5.2";
                        }
                        if (releaseKey >= 378675)
                        {
                            return "4.5.1";
                        }
                        if (releaseKey >= 378389)
                        {
                            return "4.5";
                        }

                        return "4.0";
                    }
                    else
                    {
                        return "4.0";
                    }
                }
            }
            catch (System.Exception)
            {
                return "Unbekannt";
            }
        }
    }
}
