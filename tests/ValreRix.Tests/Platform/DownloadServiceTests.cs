using System;
using System.IO;
using RenriNex.ValreRix.Platform;
using Xunit;

namespace ValreRix.Tests.Platform
{
    public class DownloadServiceTests
    {
        [Fact]
        public void RegistrierteDatenWerdenUnterIhrerGuidGeliefertBisIhrBesitzerEntsorgtIst()
        {
            var besitzer = new DisposableObject();
            var guid = DownloadService.Instance.Register(new BinaryData(besitzer, new byte[] { 1, 2, 3 }, "application/pdf", "Zeugnis.pdf"));

            var daten = DownloadService.Instance.GetItem(guid);
            Assert.Equal(("application/pdf", "Zeugnis.pdf", 3), (daten.ContentType, daten.FileName, daten.Length.Value));
            var inhalt = new MemoryStream();
            daten.GetStream().CopyTo(inhalt);
            Assert.Equal(new byte[] { 1, 2, 3 }, inhalt.ToArray());

            Assert.Null(DownloadService.Instance.GetItem(Guid.NewGuid()));
            besitzer.Dispose();
            Assert.Null(DownloadService.Instance.GetItem(guid));
        }
    }
}
