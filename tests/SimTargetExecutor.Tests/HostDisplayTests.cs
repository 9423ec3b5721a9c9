/*
 * Passes byte buffers to HostDisplaySkel as RemoteCall objects and checks what reaches the shared
 * HostDisplay. Each SendScreenUpdateEvent is recorded as one space-joined string, so the tests can
 * compare the screen chosen, the frame fields and the frame length as plain text. Method 1 carries
 * a frame and its block of ints, and method 2 fills an output buffer with the display parameters.
 */
using System;
using System.Collections.Generic;
using SimTargetManagement.Core;
using Xunit;

namespace SimTargetExecutor.Tests
{
    /// <summary>
    /// Hands remote calls to HostDisplaySkel over a HostDisplay, as the core does.
    /// </summary>
    public class HostDisplayTests
    {
        private readonly HostDisplay _display = new HostDisplay();
        /// <summary>
        /// Each entry reads screen, width, height, format, pitch, rotation, then the frame's byte
        /// count.
        /// </summary>
        private readonly List<string> _updates = new List<string>();

        public HostDisplayTests()
        {
            _display.SendScreenUpdateEvent += (bitMap, width, height, format, pitch, rotation, screen) =>
                _updates.Add(string.Join(" ", screen, width, height, format, pitch, rotation, bitMap.Length));
        }

        /// <summary>
        /// Copies each int as four bytes in the machine's byte order, so Ints(3, 2) yields 8 bytes.
        /// </summary>
        private static byte[] Ints(params int[] values)
        {
            byte[] bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// A new skeleton is built for every call, so only state held by _display carries from one
        /// call to the next.
        /// </summary>
        private int Invoke(uint methodId, int numOutputBuffers, params byte[][] inBuffers)
        {
            return new HostDisplaySkel(_display).ISkel_Invoke(new RemoteCall(methodId, inBuffers, numOutputBuffers));
        }

        [Fact]
        public void FramesReachTheScreenTheirBlockNames()
        {
            // The sixth int picks the screen: as the expected list shows, 2, 3 and 4 name three
            // screens, while 9 or a missing sixth int fall back to the default screen.
            Assert.Equal(0, Invoke(1, 0, new byte[24], Ints(3, 2, 32, 12, 90, 2)));
            Invoke(1, 0, new byte[4], Ints(1, 1, 0, 4, 0, 3));
            Invoke(1, 0, new byte[4], Ints(1, 1, 0, 4, 0, 4));
            Invoke(1, 0, new byte[4], Ints(1, 1, 0, 4, 0, 9));
            Invoke(1, 0, new byte[4], Ints(1, 1, 0, 4, 0));

            // Updates arrive in call order, and each frame length matches the buffer passed (24,
            // then 4).
            Assert.Equal(new[]
            {
                "CLSID_AlternateScreen 3 2 32 12 90 24",
                "CLSID_SideScreen 1 1 0 4 0 4",
                "CLSID_CustomScreen 1 1 0 4 0 4",
                "CLSID_DefaultScreen 1 1 0 4 0 4",
                "CLSID_DefaultScreen 1 1 0 4 0 4"
            }, _updates);
        }

        [Fact]
        public void UpdateWithoutFrameOrWithShortBlockOrUnknownMethodSendsNothing()
        {
            // A null frame still returns 0 but raises no event, whereas a four-int block or method
            // id 3 returns -1.
            Assert.Equal(0, Invoke(1, 0, null, Ints(1, 1, 0, 4, 0, 2)));
            Assert.Equal(-1, Invoke(1, 0, new byte[4], Ints(1, 1, 0, 4)));
            Assert.Equal(-1, Invoke(3, 0, new byte[4], Ints(1, 1, 0, 4, 0, 2)));
            Assert.Empty(_updates);
        }

        [Fact]
        public void DisplayParametersReplySizeAndCappedOrientations()
        {
            // Asks for 2 orientations with one output buffer; the reply holds the two size ints,
            // the count actually given and then the orientations.
            RemoteCall call = new RemoteCall(2, new[] { Ints(2) }, 1);
            Assert.Equal(0, new HostDisplaySkel(_display).ISkel_Invoke(call));
            Assert.Equal(Ints(10, 50, 2, 0, 90), call.GetOutBuf(0));

            // The size ints follow SetScreenProperty, and a request for 6 orientations is cut to
            // 4.
            _display.SetScreenProperty(320, 240);
            call = new RemoteCall(2, new[] { Ints(6) }, 1);
            new HostDisplaySkel(_display).ISkel_Invoke(call);
            Assert.Equal(Ints(320, 240, 4, 0, 90, 180, 270), call.GetOutBuf(0));
        }

        [Fact]
        public void DisplayParametersRefuseNegativeCountsAndMissingBuffers()
        {
            // A negative count, a missing input buffer and zero output buffers each fail with -1.
            Assert.Equal(-1, Invoke(2, 1, Ints(-1)));
            Assert.Equal(-1, Invoke(2, 1));
            Assert.Equal(-1, Invoke(2, 0, Ints(2)));
        }
    }
}
