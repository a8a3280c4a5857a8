/*
 * Pins Conversions to a few known values: spot size and beam current in both directions, the point
 * where FormatCurrent switches from pA to nA, and the console table that ShowTable prints.
 * Parallel test runs are turned off for the whole assembly because the ShowTable test swaps
 * Console.Out and Console.In, which are shared by the whole process.
 */
using System;
using System.IO;
using Plugin.SEM.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SEM.Infrastructure.Tests
{
    public class ConversionsTests
    {
        [Fact]
        public void SpotSizeAndBeamCurrentConvertBothWays()
        {
            Assert.Equal(4E-10, Conversions.ConvertSpotSizeToBeamCurrent(10), 1E-22);
            Assert.Equal(8.0, Conversions.ConvertBeamCurrentToSpotSize(1E-10), 9);
            Assert.Equal(3.5, Conversions.ConvertBeamCurrentToSpotSize(Conversions.ConvertSpotSizeToBeamCurrent(3.5)), 9);
        }

        [Fact]
        public void FormatCurrentSwitchesToNanoAmperesAbove99PicoAmperes()
        {
            Assert.Equal(string.Format("{0:0.00} pA", 99.0), Conversions.FormatCurrent(99E-12));
            // The expected text is built with string.Format, so the decimal separator follows the
            // current culture just as it does in FormatCurrent's output.
            Assert.Equal(string.Format("{0:0.00} nA", 0.1), Conversions.FormatCurrent(100E-12));
        }

        [Fact]
        public void ShowTablePrintsBothDirectionsAndWaitsForInput()
        {
            var output = new StringWriter();
            var standardOutput = Console.Out;
            Console.SetOut(output);
            // One line of input lets ShowTable's wait for input return, so the test does not
            // block.
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                Conversions.ShowTable(new string[0]);
            }
            finally
            {
                Console.SetOut(standardOutput);
            }

            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(22, lines.Length);
            Assert.Equal(string.Format("{0:0.0}   {1} ", 10.0, Conversions.FormatCurrent(4E-10)), lines[9]);
            // The row for spot size 10 and its current appears the same way in both halves of the
            // table.
            Assert.Equal(lines[9], lines[21]);
        }
    }
}
