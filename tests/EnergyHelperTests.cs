/*
 * Checks EnergyHelper's choice of the reference energy level, the order in which energies are
 * processed, and the slice and cut counts taken from a tile layer. ChooseReference builds settings
 * from the KiloVolts levels, with a reference index and the levels marked as used, runs the
 * reference choice against a template with its own reference, and returns the changed settings.
 * Used reads back which levels end up switched on.
 */
using System.Linq;
using Maps.Plugins.Interfaces;
using Plugin.SEM.Interfaces;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public class EnergyHelperTests
    {
        private static readonly double[] KiloVolts = { 1, 2, 3, 4 };

        /// <summary>
        /// Runs SetReferenceEnergyIndex with the template's reference at the given index of
        /// KiloVolts (-1: none) and returns the settings afterwards.
        /// </summary>
        private static FakeMeaSettings ChooseReference(int templateReference, int settingsReference, params int[] used)
        {
            // The settings reference and the used levels are given as indices into KiloVolts; -1
            // means no reference.
            var settings = new FakeMeaSettings(KiloVolts, settingsReference, used);
            var template = new TileSetTemplate
            {
                PluginParametersObject = new FakeAcquisition { MeaSettings = new FakeMeaSettings(KiloVolts, templateReference) }
            };
            EnergyHelper.SetReferenceEnergyIndex(template, settings);
            return settings;
        }

        private static int[] Used(FakeMeaSettings settings)
        {
            return Enumerable.Range(0, settings.Levels.Count).Where(i => settings.Levels[i].IsUsed).ToArray();
        }

        [Fact]
        public void ReferenceMovesToTheFirstUsedLevelAtOrAboveTheTemplateReference()
        {
            // Template reference 1 is not used, and of the used levels 0, 2 and 3 the first one at
            // or above 1 is 2.
            Assert.Equal(2, ChooseReference(1, 1, 0, 2, 3).ReferenceEnergyIndex);
        }

        [Fact]
        public void ReferenceChoiceBranches()
        {
            // No used level lies at or above template reference 3. The settings' own reference 1
            // is kept when it is used (levels 1 and 2), and 2 is chosen when only levels 0 and 2
            // are used.
            Assert.Equal(1, ChooseReference(3, 1, 1, 2).ReferenceEnergyIndex);
            Assert.Equal(2, ChooseReference(3, 1, 0, 2).ReferenceEnergyIndex);

            // With no level used, the template's reference level 2 is switched on and becomes the
            // reference.
            var noneUsed = ChooseReference(2, 0);
            Assert.Equal(new[] { 2 }, Used(noneUsed));
            Assert.Equal(2, noneUsed.ReferenceEnergyIndex);

            // Without a template reference, an unused settings reference 1 moves up to used level
            // 2. An unused reference 3 falls back to level 1 when only levels 0 and 1 are used.
            Assert.Equal(2, ChooseReference(-1, 1, 0, 2, 3).ReferenceEnergyIndex);
            Assert.Equal(1, ChooseReference(-1, 3, 0, 1).ReferenceEnergyIndex);

            // With no template reference and nothing used, the settings reference 1 is switched
            // on. With no reference at all, level 0 is switched on instead.
            var noTemplateNoneUsed = ChooseReference(-1, 1);
            Assert.Equal(new[] { 1 }, Used(noTemplateNoneUsed));
            Assert.Equal(1, noTemplateNoneUsed.ReferenceEnergyIndex);
            Assert.Equal(new[] { 0 }, Used(ChooseReference(-1, -1)));
            Assert.Equal(1, ChooseReference(-1, -1, 1, 3).ReferenceEnergyIndex);
        }

        [Fact]
        public void EnergiesAreOrderedFromTheReferenceDownThenUp()
        {
            // Five levels with reference 2: first the reference, then down to 0, then up from 3 to
            // 4.
            Assert.Equal(new[] { 2, 1, 0, 3, 4 }, EnergyHelper.CreateCorrectEnergyPermutation(5, 2));
        }

        [Fact]
        public void SlicesAndCutsAreCountedInWholeCuts()
        {
            var acquisition = new FakeAcquisition { MeaSettings = new FakeMeaSettings(KiloVolts, 0, 0, 1, 2), IsSelectedForAcquisition = true };
            var layer = new TileLayer();
            foreach (var slice in new[] { 3, 5, 9 })
            {
                // Only the keys of PlaneInfos matter here, so slices 3, 5 and 9 are added with
                // null values.
                layer.PlaneInfos[slice] = null;
            }
            var job = new FakeJobSettings { NumberOfSlicesToPerform = 4, CurrentSliceInSBFIJob = 1 };

            // With three used levels, slices 3 and 9 fall in cuts 1 and 3 (3/3 and 9/3). The
            // acquired count of 9 matches three whole cuts of three slices.
            Assert.Equal(9, EnergyHelper.GetNumberOfAcquiredSlices(layer, acquisition));
            // The planned count adds 4 slices to perform times 3 used levels. Once the job flag is
            // set, only 3 more cuts are added, matching one fewer than the 4 to perform with
            // current slice 1.
            Assert.Equal(9 + 4 * 3, EnergyHelper.GetNumberOfAcquiredAndPlannedSlices(layer, acquisition, job));
            // PublicStates is shared static state, so the flag is reset in finally to keep it from
            // leaking into other tests.
            PublicStates.S.SBFIJob_IsRunning.V = true;
            try
            {
                Assert.Equal(9 + 3 * 3, EnergyHelper.GetNumberOfAcquiredAndPlannedSlices(layer, acquisition, job));
            }
            finally
            {
                PublicStates.S.SBFIJob_IsRunning.V = false;
            }
            acquisition.IsSelectedForAcquisition = false;
            // An acquisition that is not selected adds nothing planned, so only the acquired 9
            // remain.
            Assert.Equal(9, EnergyHelper.GetNumberOfAcquiredAndPlannedSlices(layer, acquisition, job));

            EnergyHelper.GetAcquiredSlicesRange(layer, acquisition, out var firstSlice, out var lastSlice);
            EnergyHelper.GetAcquiredCutsRange(layer, acquisition, out var firstCut, out var lastCut);
            Assert.Equal(new[] { 3, 9, 1, 3 }, new[] { firstSlice, lastSlice, firstCut, lastCut });

            var empty = new TileLayer();
            // A layer with no slices gives a count of 0 and a range of 0 to 0.
            Assert.Equal(0, EnergyHelper.GetNumberOfAcquiredSlices(empty, acquisition));
            EnergyHelper.GetAcquiredSlicesRange(empty, acquisition, out firstSlice, out lastSlice);
            Assert.Equal(new[] { 0, 0 }, new[] { firstSlice, lastSlice });
        }

        [Fact]
        public void OpticalSlicesAreTheUsedDepthsInNanometres()
        {
            var acquisition = new FakeAcquisition { MeaSettings = new FakeMeaSettings(KiloVolts, 0, 1, 3) };

            // Used levels 1 and 3 (2 and 4 kV) are expected as 20 and 40 nm. Rounding to nine
            // decimals removes floating-point noise before the exact comparison.
            Assert.Equal(new[] { 20.0, 40.0 }, EnergyHelper.CreateOpticalSlicesList(acquisition).Select(d => System.Math.Round(d, 9)));
        }
    }
}
