/*
 * Tests the extension methods that fill TilesetParameters from a tile layer and an acquisition,
 * turn a reduced area into a Rect, and build an EnergyStackInfo from measurement settings.
 * Acquisition returns a new fake for each test, so the frame count changed in it never carries
 * over between tests.
 */
using System.Windows;
using Maps.Plugins.Interfaces;
using Plugin.SEM.Infrastructure.Extensions;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Plugin.SEM.MEA.Datastructures;
using Rendario.Applications.Perseus.Plugin.SEM.MEAProcessing;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public class ExtensionsTests
    {
        /// <summary>
        /// Shared by all tests and only read, so no test can change it for another.
        /// </summary>
        private static readonly TileLayer Layer = new TileLayer
        {
            DisplayName = "Tiles A",
            HorizontalOverlap = 0.1,
            VerticalOverlap = 0.2,
            Columns = 3,
            Rows = 2,
            TileHfw = new Length(5E-5),
            TilePixelWidth = 1024,
            TilePixelHeight = 768,
            PixelFormat = new PixelFormat(16)
        };

        private static FakeAcquisition Acquisition()
        {
            // Levels 0, 2 and 3 are used with reference 2. Level 3's frame count is set to 0 to
            // show how a zero count is filled in.
            var settings = new FakeMeaSettings(new double[] { 1, 2, 3, 4 }, 2, 0, 2, 3) { ApplyAlignments = true, ReferenceNumberOfFrames = 6, UseNumberOfFrames = true };
            settings.Levels[3].NumberOfFrames = 0;
            return new FakeAcquisition
            {
                MeaSettings = settings,
                ReducedAreaParameters = new FakeReducedArea { Left = 10, Top = 20, Right = 110, Bottom = 70 },
                LineIntegration = 2,
                ScanInterlacing = 3,
                DriftCorrected = true,
                DwellTime = 1E-6
            };
        }

        [Fact]
        public void TilesetParametersAreFilledFromTheTileLayerAndTheUsedEnergies()
        {
            var parameters = new TilesetParameters();

            parameters.FromTileLayer(Layer, Acquisition());

            // Guid, name, overlaps and grid size come straight from the layer.
            // UseInitialCorrection is expected true for these settings.
            Assert.Equal(new object[] { Layer.Guid, "Tiles A", 0.1, 0.2, true, 3, 2 },
                new object[] { parameters.Guid, parameters.Name, parameters.OverlapX, parameters.OverlapY, parameters.UseInitialCorrection, parameters.Nx, parameters.Ny });
            var scan = parameters.ScanSetForSingleTile;
            // The reduced area converts from edges to a size: Right 110 minus Left 10 gives width
            // 100, and Bottom 70 minus Top 20 gives height 50. The bit depth 16 comes from the
            // layer's PixelFormat.
            Assert.Equal(new object[] { 5E-5, 0.0, 1024, 768, new Rect(10, 20, 100, 50), 2, 3, true, 6, true, 1E-6, 16 },
                new object[] { scan.Hfw, scan.HfwAcceptedDelta, scan.ResolutionX, scan.ResolutionY, scan.ReducedArea, scan.LineIntegration, scan.ScanInterlacing,
                    scan.DriftCorrected, scan.ReferenceNumberOfFrames, scan.UseNumberOfFrames, scan.DwellTime, scan.BitDepth });
            // Only the used levels 0, 2 and 3 give frame counts. Level 3's zero appears as 6, the
            // same as ReferenceNumberOfFrames.
            Assert.Equal(new[] { 1, 3, 6 }, scan.NumberOfFrames);
        }

        [Fact]
        public void AllEnergyLevelsAreTakenWhenNotOnlyTheSelectedOnes()
        {
            var parameters = new TilesetParameters();

            parameters.FromTileLayer(Layer, Acquisition(), onlySelectedEnergyLevels: false);

            // With all levels taken, level 1's count of 2 appears as well, and the zero of level 3
            // is still shown as 6.
            Assert.Equal(new[] { 1, 2, 3, 6 }, parameters.ScanSetForSingleTile.NumberOfFrames);
        }

        [Fact]
        public void ReducedAreaIsARectangleOnlyWhenUsed()
        {
            // A null area, or one not in use, gives null rather than an empty rectangle.
            Assert.Null(((FakeReducedArea)null).ToRect());
            Assert.Null(new FakeReducedArea { IsUsed = false, Right = 5, Bottom = 5 }.ToRect());
            // Edges 1, 2, 4, 6 give width 4 - 1 = 3 and height 6 - 2 = 4.
            Assert.Equal(new Rect(1, 2, 3, 4), new FakeReducedArea { Left = 1, Top = 2, Right = 4, Bottom = 6 }.ToRect());
        }

        [Fact]
        public void EnergyStackIsOrderedOutwardFromTheReference()
        {
            var info = new EnergyStackInfo();

            info.FromMeaSettings(new FakeMeaSettings(new double[] { 1, 2, 3, 4, 5 }, 2, 0, 1, 2, 3, 4));

            Assert.Equal(5, info.Ne);
            Assert.Equal(2, info.RefEnergyIndex);
            // The same outward order as CreateCorrectEnergyPermutation gives for 5 levels with
            // reference 2.
            Assert.Equal(new[] { 2, 1, 0, 3, 4 }, info.OrderedEnergyPositions);
        }
    }
}
