using System;
using System.Collections.Generic;
using System.Threading;
using RenriNex.Remoting.Server;
using Xunit;

namespace ValreRix.Tests.Remoting
{
    public class MessageQueueTests
    {
        [Fact]
        public void AktionAusDerQueueSelbstLäuftVorFrüherEingereihtenAktionenVonAußen()
        {
            var queue = new MessageQueue();
            queue.Run();
            var reihenfolge = new List<string>();
            var weiter = new ManualResetEvent(false);

            queue.BeginInvoke(() =>
            {
                // Keeps the queue thread busy until "außen" has been queued from outside, so the
                // inner action is queued after it.
                weiter.WaitOne();
                queue.BeginInvoke(() => reihenfolge.Add("innen"));
            });
            queue.BeginInvoke(() => reihenfolge.Add("außen"));
            weiter.Set();
            // Invoke returns only after its action has run, so the list is complete at the assert.
            queue.Invoke(() => reihenfolge.Add("zuletzt"));

            // An action queued from the queue thread itself runs ahead of outside actions queued
            // earlier.
            Assert.Equal(new[] { "innen", "außen", "zuletzt" }, reihenfolge);
            queue.Shutdown();
        }

        [Fact]
        public void AlleFramesSchließenLässtDenErstenFrameWeiterlaufen()
        {
            var queue = new MessageQueue();
            queue.Run();
            var geöffnet = new ManualResetEvent(false);
            queue.BeginInvoke(() =>
            {
                queue.BeginInvoke(() =>
                {
                    queue.BeginInvoke(() => geöffnet.Set());
                    // Two nested frames are open by now. geöffnet is set from inside the innermost
                    // one.
                    queue.PushFrame();
                });
                queue.PushFrame();
            });
            Assert.True(geöffnet.WaitOne(TimeSpan.FromSeconds(5)));

            // PopAllFrames leaves the nested frames, but the loop started by Run must keep
            // processing.
            queue.PopAllFrames();
            var gelaufen = new ManualResetEvent(false);
            queue.BeginInvoke(() => gelaufen.Set());
            Assert.True(gelaufen.WaitOne(TimeSpan.FromSeconds(5)));
            queue.Shutdown();
        }
    }
}
