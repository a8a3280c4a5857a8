/*
 * Fakes of the settings interfaces for tests, holding values in memory. FakeMeaSettings turns each
 * kilovolt value into a FakeEnergyLevel and marks the given indexes as used. Its used-level views
 * filter Levels again on every read, so later flag changes show up at once. FakeAcquisition hands
 * out one FakeMeaSettings through both MeaSettings views and returns itself as its VS parameters;
 * FakeReducedArea returns itself as its location.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.SEM.Interfaces;
using Rendario.Common.Quantities;

namespace Plugin.SEM.Infrastructure.Tests
{
    // Small fakes of the settings that the plug-in calling this library hands in.

    public class FakeEnergyLevel : ISemMeaEnergyLevel
    {
        /// <summary>
        /// All three values come from the one number. For 5 kV: 5000 V, depth 5E-8 and 5 frames.
        /// The cast truncates, so 2.5 kV gives 2 frames.
        /// </summary>
        public FakeEnergyLevel(double kiloVolts)
        {
            BeamHighVoltage = new Voltage(kiloVolts * 1000);
            Depth = new Quantity(kiloVolts * 1E-8);
            NumberOfFrames = (int)kiloVolts;
        }

        public Voltage BeamHighVoltage { get; }

        public Quantity Depth { get; }

        public int NumberOfFrames { get; set; }

        public bool IsUsed { get; set; }
    }

    /// <summary>
    /// Energy levels of the given kilovolts; the reference level is the one at ReferenceEnergyIndex.
    /// </summary>
    public class FakeMeaSettings : ISemMeaSettingsCheckable
    {
        /// <summary>
        /// Each usedLevels entry indexes Levels, so an index outside the list throws; a repeated
        /// index just sets the flag again. The reference index is stored unchecked and is only used
        /// when ReferenceEnergyLevel is read.
        /// </summary>
        public FakeMeaSettings(double[] kiloVolts, int referenceEnergyIndex, params int[] usedLevels)
        {
            Levels = kiloVolts.Select(kv => new FakeEnergyLevel(kv)).ToList();
            ReferenceEnergyIndex = referenceEnergyIndex;
            foreach (var index in usedLevels)
            {
                Levels[index].IsUsed = true;
            }
        }

        public List<FakeEnergyLevel> Levels { get; }

        public IEnumerable<ISemMeaEnergyLevel> EnergyLevels => Levels;

        public IEnumerable<ISemMeaEnergyLevel> UsedEnergyLevels => Levels.Where(level => level.IsUsed);

        public int NumberOfEnergyLevels => Levels.Count;

        public int NumberOfUsedEnergyLevels => UsedEnergyLevels.Count();

        /// <summary>
        /// Position of the reference level among the used levels only. For kiloVolts {5, 10, 15},
        /// reference 2 and used 0 and 2, the used list is [5, 15] and this gives 1. It gives -1
        /// when the reference level is not used or the reference is null.
        /// </summary>
        public int UsedEnergiesReferenceEnergyIndex => UsedEnergyLevels.ToList().IndexOf(ReferenceEnergyLevel);

        /// <summary>
        /// A negative index means no reference level; an index past the end throws here.
        /// </summary>
        public ISemMeaEnergyLevel ReferenceEnergyLevel => ReferenceEnergyIndex < 0 ? null : Levels[ReferenceEnergyIndex];

        public int ReferenceEnergyIndex { get; set; }

        public bool ApplyAlignments { get; set; }

        public int ReferenceNumberOfFrames { get; set; }

        public bool UseNumberOfFrames { get; set; }

        public void SetMeaEnergyUseFlag(int energyIndex, bool isUsed)
        {
            Levels[energyIndex].IsUsed = isUsed;
        }
    }

    public class FakeAcquisition : ISemAcquisitionParameters, IVsAcquisitionParameters
    {
        public FakeMeaSettings MeaSettings { get; set; }

        /// <summary>
        /// Both interface views return the same MeaSettings object, so they are null until it is
        /// set.
        /// </summary>
        ISemMeaSettingsCheckable ISemAcquisitionParameters.MeaSettings => MeaSettings;

        ISemMeaSettingsCheckableNoExtDep ISemAcquisitionParametersNoExtDep.MeaSettings => MeaSettings;

        public IReducedAreaParameters ReducedAreaParameters { get; set; }

        public uint LineIntegration { get; set; }

        public uint ScanInterlacing { get; set; }

        /// <summary>
        /// Returning this means VS parameters and the acquisition's own properties are the same
        /// storage.
        /// </summary>
        public IVsAcquisitionParameters VsAcquisitionParameters => this;

        public bool DriftCorrected { get; set; }

        public double DwellTime { get; set; }

        public bool IsSelectedForAcquisition { get; set; }
    }

    public class FakeReducedArea : IReducedAreaParameters, IReducedAreaLoc
    {
        /// <summary>
        /// Starts true, so a new area counts as used unless a test clears it.
        /// </summary>
        public bool IsUsed { get; set; } = true;

        public IReducedAreaLoc Location => this;

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public class FakeJobSettings : IVsJobSettings
    {
        public int CurrentSliceInSBFIJob { get; set; }

        public int? NumberOfSlicesToPerform { get; set; }
    }
}
