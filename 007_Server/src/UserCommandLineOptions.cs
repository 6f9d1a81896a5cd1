/*
 * Holds the options parsed from the command line through Plossum.CommandLine. The class attribute
 * marks it as the option manager, and each attributed property becomes one option, so adding an
 * attributed property adds an option. The options cover login name and password, demo and debug
 * switches, and further flags plus a version string.
 */
using Plossum.CommandLine;

namespace RenriNex.ValreRix.Basismodul
{
    [CommandLineManager]
    public class UserCommandLineOptions
    {
        [CommandLineOption]
        public string UserName
        {
            get;
            set;
        }

        [CommandLineOption]
        public string Password
        {
            get;
            set;
        }

        [CommandLineOption]
        public bool Demo
        {
            get;
            set;
        }

        [CommandLineOption]
        public bool Debug
        {
            get;
            set;
        }

        [CommandLineOption]
        public bool SaveToVorgegebene
        {
            get;
            set;
        }

        [CommandLineOption]
        public bool LLSShowBrowser
        {
            get;
            set;
        }

        [CommandLineOption]
        public string StalaVersion
        {
            get;
            set;
        }

    }
}
