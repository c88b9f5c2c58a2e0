using System;
using BosonCustomerGUI;
using Xunit;

namespace CustomerGUI.Tests
{
    /// <summary>
    /// The lens gain calibration: the gain map from a hot and a cold capture, and the median
    /// filters that take the row and column offsets out of it.
    /// </summary>
    public class LensGainTests
    {
        private const ushort Rows = 24;
        private const ushort Cols = 32;

        private static ushort[] Uniform(ushort value)
        {
            ushort[] frame = new ushort[Rows * Cols];
            for (int i = 0; i < frame.Length; i++) frame[i] = value;
            return frame;
        }

        [Fact]
        public void GainMapIsUnityForAUniformResponseAndHalfForATwiceAsResponsivePixel()
        {
            ushort[] hot = Uniform(3000);
            ushort[] cold = Uniform(1000);
            int outlier = 3 * Cols + 4;
            hot[outlier] = 5000;

            ushort[] gain;
            LensGainUtils.CalculateLensGain(ref hot, ref cold, 60.0, 30.0, Rows, Rows, Cols, out gain, 1.0, true);

            Assert.Equal(Rows * Cols, gain.Length);
            for (int i = 0; i < gain.Length; i++)
            {
                if (i != outlier) Assert.InRange(gain[i], 0x2000 - 1, 0x2000);
            }
            Assert.InRange(gain[outlier], 0x1000 - 1, 0x1000);
        }

        [Fact]
        public void NullFrameIsRejectedWithTheMethodsOwnArgumentException()
        {
            ushort[] frame = Uniform(1000);
            ushort[] missing = null;
            ushort[] gain;

            ArgumentException average = Assert.Throws<ArgumentException>(() =>
                LensGainUtils.CalculateLensGain(ref missing, ref frame, 60.0, 30.0, Rows, Rows, Cols, out gain, 1.0, false));
            Assert.StartsWith("ComputeLensGainResponsivityAverage:", average.Message);

            ArgumentException map = Assert.Throws<ArgumentException>(() =>
                LensGainUtils.ComputeLensGainCorrectiveMap(ref frame, ref missing, 60.0, 30.0, 1.0, out gain));
            Assert.StartsWith("ComputeLensGainCorrectiveMap:", map.Message);
        }

        [Fact]
        public void MedianFiltersUseTheLastPixelOfTheFrameAsANeighbour()
        {
            // The middle pixel's window is {10, 0, 100}: its median is 10, so the high-pass gives
            // 0. Without the last pixel it would be the mean of {0, 10}, and the output 5.
            float[] frame = { 0, 10, 100 };
            float[] filtered;

            LensGainUtils.Median1DHighPassFilterY(ref frame, 3, 1, 1, 1, 1.0f, out filtered);
            Assert.Equal(0.0f, filtered[1]);

            LensGainUtils.Median1DHighPassFilterX(ref frame, 1, 3, 1, 1, 1.0f, out filtered);
            Assert.Equal(0.0f, filtered[1]);
        }
    }
}
