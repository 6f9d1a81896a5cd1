/*
 * Connects the base class to a remote Firebird server described by INetworkConfig. Backup and
 * Restore run gbak as a hidden child process against the server/port:alias target, quoting every
 * argument, and turn a nonzero exit code into a Win32Exception carrying gbak's error output.
 * CreateDatabaseIfNotExists and TestConnection both probe by opening a connection and translate
 * known FbException codes into IOExceptions with user messages. Only CreateDatabaseIfNotExists
 * creates the database for one of those codes.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;

namespace RenriNex.Entities.DataAccess.Firebird
{
    public class FbServerConnectionDescription : FbConnectionDescription
    {
        private readonly INetworkConfig networkConfig;
        private readonly string connectionString;

        public FbServerConnectionDescription(INetworkConfig networkConfig)
        {
            this.networkConfig = networkConfig;
            string embedLib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, 
                Environment.Is64BitProcess ? "Firebird64" : "Firebird");
            // The networkConfig values are read once here, so later changes to them do not reach
            // ConnectionString.
            connectionString = $@"ServerType=0;Charset=UTF8;Port={networkConfig.Port};Server={networkConfig.Server};User={networkConfig.DbUser};Password={networkConfig.DbPassword};Database={networkConfig.Alias};clientlibrary={embedLib}\fbclient.dll";
        }


        public override string ConnectionString
        {
            get { return connectionString; }
        }


        /// <summary>
        /// Quotes one argument so that Windows argument parsing returns it unchanged. Each run of
        /// backslashes before a quote is doubled and the quote escaped, and trailing backslashes
        /// are doubled so the closing quote stays unescaped. Null becomes an empty quoted argument.
        /// Examples: a"b becomes "a\"b", and C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }


        // gbak.exe beside the program (Windows), else the gbak of the installed Firebird server (Linux: on the PATH)
        private static string Gbak(string execCmdDir) => File.Exists(Path.Combine(execCmdDir, "gbak.exe")) ? Path.Combine(execCmdDir, "gbak.exe") : "gbak";


        public override void Backup(string file)
        {
            ProcessStartInfo info = null;
            string execCmdDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.Is64BitProcess ? "Firebird64" : "Firebird");
            // Uses the host/port:database form; server db1, port 3050 and alias main give
            // db1/3050:main.
            string target = $"{networkConfig.Server}/{networkConfig.Port}:{networkConfig.Alias}";
            info = new ProcessStartInfo(Gbak(execCmdDir), $"-t -user {QuoteArgument(networkConfig.DbUser)} -password {QuoteArgument(networkConfig.DbPassword)} {QuoteArgument(target)} {QuoteArgument(file)}");

            // The working directory is set only when the bundled Firebird folder exists; otherwise
            // the child inherits this process's one.
            if (Directory.Exists(execCmdDir)) info.WorkingDirectory = execCmdDir;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;

            using (Process proc = new Process { StartInfo = info })
            {
                proc.Start();
                // Standard error is read to the end before WaitForExit, so a full pipe cannot
                // leave gbak blocked while this process waits.
                string error = proc.StandardError.ReadToEnd();

                proc.WaitForExit();

                if (proc.ExitCode != 0)
                    throw new System.ComponentModel.Win32Exception(proc.ExitCode, $"Datensicherung konnte nicht erstellt werden: {error}");
            }
        }


        public override void Restore(string file)
        {
            ProcessStartInfo info = null;
            string execCmdDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.Is64BitProcess ? "Firebird64" : "Firebird");
            string execCmdFile = Gbak(execCmdDir);

            // Pooled connections are dropped before the server's database is overwritten.
            FbConnection.ClearAllPools();
            string target = $"{networkConfig.Server}/{networkConfig.Port}:{networkConfig.Alias}";
            // The backup file comes before the target here, the reverse of Backup, and the
            // database at the alias is overwritten.
            info = new ProcessStartInfo(execCmdFile, $"-recreate_database overwrite -user {QuoteArgument(networkConfig.DbUser)} -password {QuoteArgument(networkConfig.DbPassword)} {QuoteArgument(file)} {QuoteArgument(target)}");

            if (Directory.Exists(execCmdDir)) info.WorkingDirectory = execCmdDir;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;

            using (Process proc = new Process { StartInfo = info })
            {
                proc.Start();
                string error = proc.StandardError.ReadToEnd();

                proc.WaitForExit();

                if (proc.ExitCode != 0)
                    throw new System.ComponentModel.Win32Exception(proc.ExitCode, $"Datensicherung konnte nicht wiederhergestellt werden: {error}");
            }
        }


        public override void CreateDatabaseIfNotExists(DataSet dataSet, int databaseCurrentVersion)
        {
            // A successful open means the database exists, and nothing else happens.
            try
            {
                using (FbConnection conn = new FbConnection(connectionString))
                    conn.Open();
            }
            catch (ArgumentException)
            {
                // An ArgumentException raised by the client while connecting is reported as a
                // server or port problem.
                throw new IOException("Überprüfen Sie die Angaben für Server und Port.");
            }
            catch (FirebirdSql.Data.FirebirdClient.FbException exc)
            {
                // One code creates the database from the DataSet inside the catch block. Three
                // other codes become IOExceptions with user messages, and any other code is
                // rethrown unchanged.
                if (exc.ErrorCode == 335544344)
                    CreateDatabase(connectionString, dataSet, databaseCurrentVersion);
                else if (exc.ErrorCode == 335544721)
                    throw new IOException("Es konnte keine Verbindung zum Server hergestellt werden.\nEventuell wurden Server oder Port falsch angegeben.");
                else if (exc.ErrorCode == 335544472)
                    throw new IOException("Die angegebenen Datenbankzugangsdaten sind nicht korrekt.");
                else if (exc.ErrorCode == 335544831)
                    throw new IOException("Sie haben keinen Zugriff auf den Alias. Überprüfen Sie die Eingabe.");
                else
                    throw;
            }
        }


        /// <summary>
        /// Uses the same probe and mapping as CreateDatabaseIfNotExists, except that the code that
        /// triggers creation there becomes an IOException here, so this method never creates
        /// anything.
        /// </summary>
        public override void TestConnection()
        {
            try
            {
                using (FbConnection conn = new FbConnection(connectionString))
                    conn.Open();
            }
            catch (ArgumentException)
            {
                throw new IOException("Überprüfen Sie die Angaben für Server und Port.");
            }
            catch (FirebirdSql.Data.FirebirdClient.FbException exc)
            {
                if (exc.ErrorCode == 335544344)
                    throw new IOException("Die Datenbank konnte nicht gefunden werden. Überprüfen Sie bitte die Serverkonfiguration.");
                else if (exc.ErrorCode == 335544721)
                    throw new IOException("Es konnte keine Verbindung zum Server hergestellt werden.\nÜberprüfen Sie, ob der Server verfügbar ist und der Renvodor Datenbank Dienst auf dem Server gestartet ist.");
                else if (exc.ErrorCode == 335544472)
                    throw new IOException("Die angegebenen Datenbankzugangsdaten sind nicht korrekt.");
                else if (exc.ErrorCode == 335544831)
                    throw new IOException("Sie haben keinen Zugriff auf den Alias. Überprüfen Sie die Eingabe.");
                else
                    throw;
            }
        }
    }
}
