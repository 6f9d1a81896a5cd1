/*
 * Reads the Release value of the .NET Framework 4 Full setup key in the 32-bit view of
 * HKEY_LOCAL_MACHINE and turns it into a readable version string. Release thresholds are checked
 * from highest to lowest, so the first one reached names the version. A missing key or value gives
 * a German "not installed" text. Any exception gives a German "could not be determined" text.
 */
using GenericParsing;
using Microsoft.Win32;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.Security.Cryptography;
using RenriNex.Entities;
using RenriNex.ViewModels;
using RenriNex.Remoting.Server;
using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
    public static class DotNetVersion
    {
        public static string CheckFor45PlusVersion()
        {
            try
            {
                // Registry32 is chosen explicitly, so this key is read the same way from 32-bit
                // and 64-bit processes. OpenSubKey returns null if the key does not exist, which
                // the check below handles.
                using (Microsoft.Win32.RegistryKey ndpKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if (ndpKey != null && ndpKey.GetValue("Release") != null)
                    {
                        // The cast requires the value to be stored as an int. Any other type
                        // throws an exception, which the catch below turns into the error text.
                        int releaseKey = (int)ndpKey.GetValue("Release");
                        // Checking the version using >= enables forward compatibility.
                        if (releaseKey >= 461808)
                            return "4.7.2 or later (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 461308)
                            return "4.7.1 or later (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 460798)
                            return "4.7 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 394802)
                            return "4.6.2 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 394254)
                            return "4.6.1 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 393295)
                            return "4.6 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 379893)
                            return "4.5.2 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 378675)
                            return "4.5.1 (exact release version: " + releaseKey + ")";
                        else if (releaseKey >= 378389)
                            return "4.5 (exact release version: " + releaseKey + ")";
                        else
                            return "No 4.5 or later version detected";
                    }
                    else
                    {
                        // Returned both when the key is missing and when it has no Release value.
                        return ".NET Framework Version 4.5 oder neuer ist nicht installiert.";
                    }
                }
            }
            catch (Exception)
            {
                // Catches every exception, including registry access failures and the cast above,
                // so callers always get a string.
                return ".NET Framework Version konnte nicht bestimt werden!";
            }
        }
    }
}
