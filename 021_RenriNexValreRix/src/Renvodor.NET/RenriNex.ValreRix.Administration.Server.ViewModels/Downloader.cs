namespace RenriNex.ValreRix.Basismodul
{
    using System;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Lädt eine Datei per HTTP herunter (für das Update).
    /// </summary>
    public static class Downloader
    {
        /// <summary>
        /// Lädt <paramref name="url"/> nach <paramref name="file"/>; <paramref name="progress"/> erhält den Fortschritt in Prozent
        /// und bricht mit false ab; ist <paramref name="finishFile"/> angegeben, wird die fertige Datei dorthin verschoben.
        /// </summary>
        public static void DownloadFile(string url, string file, Func<int, bool> progress = null, string finishFile = null)
        {
            var request = WebRequest.Create(url);
            using (var response = request.GetResponse())
            using (var source = response.GetResponseStream())
            using (var destination = File.Create(file))
            {
                var length = response.ContentLength;
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    destination.Write(buffer, 0, read);
                    done += read;
                    if (progress != null && length > 0 && !progress((int)(done * 100 / length)))
                    {
                        throw new OperationCanceledException(url);
                    }
                }
            }

            if (finishFile != null)
            {
                File.Delete(finishFile);
                File.Move(file, finishFile);
            }
        }
    }
}
