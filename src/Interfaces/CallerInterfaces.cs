/*
 * These are the interfaces through which the calling plug-in hands in its acquisition,
 * multi-energy and job settings. Nearly every member is a getter. The exceptions are
 * ISemMeaSettingsCheckable, which can also set the reference energy index and the use flag of each
 * energy, and ISemAcquisitionParameters, which narrows MeaSettings to that settable type. Energy
 * levels come in two views, all levels and the used ones, and each view has its own count and its
 * own reference index. An index taken from one view is therefore not valid in the other.
 */
using System.Collections.Generic;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Common.Quantities;

namespace Plugin.SEM.Interfaces
{
    // Settings that the plug-in calling this library hands in.

    public interface ISemMeaEnergyLevel
    {
        Voltage BeamHighVoltage { get; }

        /// <summary>
        /// Depth of the optical slice, in metres.
        /// </summary>
        Quantity Depth { get; }

        int NumberOfFrames { get; }
    }

    public interface ISemMeaSettingsCheckableNoExtDep
    {
        bool ApplyAlignments { get; }

        IEnumerable<ISemMeaEnergyLevel> EnergyLevels { get; }

        IEnumerable<ISemMeaEnergyLevel> UsedEnergyLevels { get; }

        int NumberOfEnergyLevels { get; }

        int NumberOfUsedEnergyLevels { get; }

        /// <summary>
        /// Index of the reference energy among the used levels.
        /// </summary>
        int UsedEnergiesReferenceEnergyIndex { get; }

        int ReferenceNumberOfFrames { get; }

        bool UseNumberOfFrames { get; }
    }

    public interface ISemMeaSettingsCheckable : ISemMeaSettingsCheckableNoExtDep
    {
        ISemMeaEnergyLevel ReferenceEnergyLevel { get; }

        /// <summary>
        /// Index of the reference energy among all levels.
        /// </summary>
        int ReferenceEnergyIndex { get; set; }

        void SetMeaEnergyUseFlag(int energyIndex, bool isUsed);
    }

    public interface IVsAcquisitionParameters
    {
        bool DriftCorrected { get; }
    }

    public interface IReducedAreaLoc
    {
        double Left { get; }

        double Top { get; }

        double Right { get; }

        double Bottom { get; }
    }

    public interface IReducedAreaParameters
    {
        bool IsUsed { get; }

        IReducedAreaLoc Location { get; }
    }

    public interface ISemAcquisitionParametersNoExtDep
    {
        ISemMeaSettingsCheckableNoExtDep MeaSettings { get; }

        IReducedAreaParameters ReducedAreaParameters { get; }

        uint LineIntegration { get; }

        uint ScanInterlacing { get; }

        IVsAcquisitionParameters VsAcquisitionParameters { get; }

        double DwellTime { get; }

        bool IsSelectedForAcquisition { get; }
    }

    public interface ISemAcquisitionParameters : ISemAcquisitionParametersNoExtDep
    {
        /// <summary>
        /// The new modifier hides the base MeaSettings instead of overriding it, so a reference
        /// typed as the base interface reads the base property. A class that implements both
        /// members must implement at least one of them explicitly, because they differ only in
        /// return type.
        /// </summary>
        new ISemMeaSettingsCheckable MeaSettings { get; }
    }

    public interface IVsJobSettings
    {
        int CurrentSliceInSBFIJob { get; }

        int? NumberOfSlicesToPerform { get; }
    }

    public interface IFocusInterpolationData
    {
        Position? StageLocation1 { get; }

        Position? StageLocation2 { get; }

        Position? StageLocation3 { get; }
    }
}
