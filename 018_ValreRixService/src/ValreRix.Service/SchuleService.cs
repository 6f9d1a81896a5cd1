/*
 * Supervises a child ValreRix.Server.exe chosen from versioned subdirectories beside the service
 * assembly. StartProcess ranks those directories by product version, deletes all but the newest
 * two, renames the newest to "current", then launches the executable from the top directory. The
 * shared process field links start, exit and stop. A zero exit code restarts the child with the
 * same arguments, and a nonzero one stops the service with exit code 1. OnStop detaches the exit
 * handler, asks the child over a named pipe to exit, and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace ValreRix.Service
{
    partial class SchuleService : ServiceBase
    {
        const string Exe2Run = "ValreRix.Server.exe";
        /// <summary>
        /// A directory whose product version is above 14.1.2 counts as valid only if it also holds
        /// this file.
        /// </summary>
        const string Ok2Test = "_ok.txt";
        const string currentDirName = "current";

        /// <summary>
        /// The running child, or null before the first start and after it exits.
        /// </summary>
        private Process process = null;

        public SchuleService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] argArray)
        {
            // The arguments are joined with single spaces, so {"-a", "b"} becomes "-a b".
            string Args = "";
            for (int i = 0; i < argArray.Length; i++)
            {
                if (i > 0)
                {
                    Args+= " ";
                }
                Args += argArray[i];
            }
            StartProcess(Args);
        }

        protected override void OnStop()
        {
            if (process != null)
            {
                // Detaching first keeps process_Exited from restarting the child while the service
                // stops.
                process.Exited -= process_Exited;
                NamedPipeClientStream pipeClient = new NamedPipeClientStream("ValreRixOnline");
                // If the pipe does not connect within 100 ms, no exit command is sent. WaitForExit
                // then lasts until the child ends by itself.
                if (CanConnect(pipeClient))
                {
                    // Disposing the writer flushes the line and closes the pipe.
                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.WriteLine("exit");
                    }
                }
                process.WaitForExit();
            }
        }

        [DebuggerNonUserCode]
        private static bool CanConnect(NamedPipeClientStream pipeClient)
        {
            // Only a timeout is turned into false. Other connection errors propagate to OnStop.
            try
            {
                pipeClient.Connect(100);
                return true;
            }
            catch (System.TimeoutException)
            {
                return false;
            }
        }

        void StartProcess(string args)
        {
            IEnumerable<string> ValidDirs = GetValidDirectories();
            // The list is sorted newest first, so Skip(2) deletes every older directory. With
            // 15.0, 14.2 and 14.1, only 14.1 is removed. Deletion failures are ignored.
            foreach (string Invalid2Remove in ValidDirs.Skip(2))
            {
                try
                {
                    Directory.Delete(Invalid2Remove, true);
                }
                catch (Exception)
                { }
            }

            // First() throws if no valid directory exists.
            string FileName = Path.Combine(ValidDirs.First(), Exe2Run);
            string BaseDir = Path.GetDirectoryName(Path.GetDirectoryName(FileName));
            string processExeParentDirName = Path.GetFileName(Path.GetDirectoryName(FileName));
            string latestDirName = Path.Combine(BaseDir, currentDirName);

            // When the newest directory is not yet "current", any existing "current" is moved
            // aside first.
            if (processExeParentDirName != currentDirName)
            {
                if (Directory.Exists(latestDirName))
                {
                    string latestFileName = Path.Combine(latestDirName, Exe2Run);
                    if (File.Exists(latestFileName))
                    {
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(latestFileName);
                        try
                        {
                            // The old "current" is renamed to its product version string. If a
                            // directory with that name already exists, it is deleted as a
                            // duplicate.
                            if (!Directory.Exists(Path.Combine(BaseDir, fvi.ProductVersion)))
                            {
                                Directory.Move(latestDirName, Path.Combine(BaseDir, fvi.ProductVersion));
                            }
                            else
                            {
                                Directory.Delete(latestDirName, true);
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    else
                    {
                        try
                        {
                            Directory.Delete(latestDirName, true);
                        }
                        catch (Exception)
                        { }
                    }
                }
                try
                {
                    // The newest directory then takes the "current" name. A failed move is ignored
                    // and leaves the old path in place.
                    Directory.Move(Path.Combine(BaseDir, processExeParentDirName), latestDirName);
                }
                catch (Exception)
                { }
            }

            // The directories are listed again because the rename changed their paths.
            FileName = Path.Combine(GetValidDirectories().First(), Exe2Run);

            ProcessStartInfo psi = new ProcessStartInfo(FileName, args)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(FileName),
            };
            process = new Process
            {
                StartInfo = psi,
                EnableRaisingEvents = true
            };
            process.Exited += process_Exited;
            process.Start();
        }

        void process_Exited(object sender, EventArgs e)
        {
            // A zero exit code restarts the child with its previous arguments. This pass also
            // picks up any newer directory that has appeared.
            if (process.ExitCode == 0)
            {
                string args = process.StartInfo.Arguments;
                process = null;
                this.StartProcess(args);
            }
            else
            {
                // The field is cleared before Stop(), so OnStop skips the pipe and wait.
                process = null;
                Console.WriteLine("Server terminated with error - details see eventlog");
                ExitCode = 1;
                Stop();
            }
        }

        private static IEnumerable<string> GetValidDirectories()
        {
            // Keeps subdirectories that contain the executable, drops versions above 14.1.2 that
            // lack the marker file, and drops entries with no product version. The rest are sorted
            // by System.Version in descending order. ToList takes the snapshot once, so First and
            // Skip in StartProcess read the same list.
            return Directory.GetDirectories(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                .Where(dir => File.Exists(Path.Combine(dir, Exe2Run)))
                .Select(dir => new { Fvi = FileVersionInfo.GetVersionInfo(Path.Combine(dir, Exe2Run)), Dir = dir})
                .Where(j => !IsNewerThan14_1_2(j.Fvi) || (IsNewerThan14_1_2(j.Fvi) && File.Exists(Path.Combine(j.Dir, Ok2Test))))
                .Where(j => j.Fvi.ProductVersion != null)
                .OrderByDescending(j => new Version(j.Fvi.ProductVersion))
                .Select(j => j.Dir)
                .ToList();// um sofort zu auszuf≈°üren
        }

        private static bool IsNewerThan14_1_2(FileVersionInfo fvi)
        {
            // Compares major, then minor, then build. So 14.2.0 and 14.1.3 are newer, while 14.1.2
            // and 13.9 are not.
            if (fvi.ProductMajorPart > 14  || (fvi.ProductMajorPart == 14 && fvi.ProductMinorPart > 1))
            {
                return true;
            }
            if (fvi.ProductMajorPart == 14 && fvi.ProductMinorPart == 1 && fvi.ProductBuildPart > 2)
            {
                return true;
            }
            return false;
        }
    }
}
