using System.Collections.Generic;
using Plugin.SEM.Interfaces;
using System;
using System.Linq;
using Maps.Plugins.Interfaces;

namespace Plugin.SEM.Infrastructure
{
  //VS INT-3421
  public static class EnergyHelper
  {
    /// <summary>
    /// In case default energy is not one of the used energies -
    /// Set it to the one that is closest to it
    /// </summary>
    /// <param name="template"></param>
    /// <param name="semMeaSettings"></param>
    public static void SetReferenceEnergyIndex(ITileSetTemplate template, ISemMeaSettingsCheckable semMeaSettings)
    {
      // Nothing changes when the current reference energy is already among the used ones.
      if (semMeaSettings.UsedEnergyLevels.Contains(semMeaSettings.ReferenceEnergyLevel))
        return; // Default energy will be taken by SBF anyway

      var templateReferenceEnergy = ((ISemAcquisitionParameters)template.PluginParametersObject).MeaSettings.ReferenceEnergyLevel;
      ISemMeaEnergyLevel newReferenceEnergy = null;

      if (templateReferenceEnergy != null) //Default energy in template
      {
        //1. Look for the closest energy that is above the defualt energy
        //2. If not exist, look for closest below it. 

        //Look for smallest energy that is above default energy
        newReferenceEnergy = semMeaSettings.UsedEnergyLevels.FirstOrDefault(x => x.BeamHighVoltage.RawValue >= templateReferenceEnergy.BeamHighVoltage.RawValue);

        if (newReferenceEnergy == null) //In such case nothing was found
        {
          // When no level is in use, the level closest to the template reference is switched on,
          // so that Last() below has an element to return.
          if (semMeaSettings.NumberOfUsedEnergyLevels == 0) //Make sure there are at least 1 energy to choose from
          {
            //Now we know there are no energies above it. Take the closest one:
            var closestEnergy = semMeaSettings.EnergyLevels.OrderBy(n => Math.Abs(
                n.BeamHighVoltage.RawValue - templateReferenceEnergy.BeamHighVoltage.RawValue))
                .First();

            var closestEnergyIndex = semMeaSettings.EnergyLevels.ToList().IndexOf(closestEnergy);

            semMeaSettings.SetMeaEnergyUseFlag(closestEnergyIndex, true);
          }

          // If there are not energies above it - Take the closest one that is bellow
          newReferenceEnergy = semMeaSettings.UsedEnergyLevels.Last();
        }
      }
      else //Default energy not in template (Custom protocol)
      {
        //If no reference energy defined, set first as default energy

        if (semMeaSettings.NumberOfUsedEnergyLevels == 0)
        {
          // With no levels in use, the reference level, or the first level if there is none, is
          // switched on and the index is left unchanged.
          var indexOfNewDefaultEnergy = semMeaSettings.EnergyLevels.ToList().IndexOf(semMeaSettings.ReferenceEnergyLevel ?? (semMeaSettings.EnergyLevels).First());
          semMeaSettings.SetMeaEnergyUseFlag(indexOfNewDefaultEnergy, true);
          return;
        }

        // Picks the nearest used level at or above the reference; failing that, the highest one
        // below it. E.g. reference 5 kV and used levels 3, 4, 7 kV: the result is 7 kV. With only
        // 3 and 4 kV used, the result is 4 kV.
        // With no reference level, the first level stands in for it, as in the branch above.
        var referenceEnergy = semMeaSettings.ReferenceEnergyLevel ?? semMeaSettings.EnergyLevels.First();
        newReferenceEnergy =
          semMeaSettings.UsedEnergyLevels.Where(v => v.BeamHighVoltage.RawValue >= referenceEnergy.BeamHighVoltage.RawValue)
              .OrderBy(v => v.BeamHighVoltage.RawValue)
              .Concat(semMeaSettings.UsedEnergyLevels.Where(v => v.BeamHighVoltage.RawValue < referenceEnergy.BeamHighVoltage.RawValue)
                  .OrderByDescending(v => v.BeamHighVoltage.RawValue)).First();
      }


      // IndexOf yields -1 if the chosen level is not in EnergyLevels.
      semMeaSettings.ReferenceEnergyIndex = semMeaSettings.EnergyLevels.ToList().IndexOf(newReferenceEnergy);
    }

    /// <summary>
    /// The order runs from the reference index down to 0, then upward. E.g. 5 energies with
    /// reference 2 give {2,1,0,3,4}.
    /// </summary>
    public static int[] CreateCorrectEnergyPermutation(int numberOfEnergies, int referenceEnergyIndex)
    {
      var wantedRotationOrder = new int[numberOfEnergies];

      int k = 0;
      for (int i = referenceEnergyIndex; i >= 0; i--)
        wantedRotationOrder[k++] = i;
      for (int i = referenceEnergyIndex + 1; i < numberOfEnergies; i++)
        wantedRotationOrder[k++] = i;
      return wantedRotationOrder;
    }

    public static int GetNumberOfAcquiredSlices(ITileLayer tileLayer, ISemAcquisitionParametersNoExtDep acq)
    {
      if (!tileLayer.PlaneInfos.Any())
        return 0;

      int result;

      int minimumSliceInaLayer = tileLayer.PlaneInfos.Keys.Min(x => x);
      int maximumSliceInaLayer = tileLayer.PlaneInfos.Keys.Max(x => x);

      var numberOfEnergiesForCut = acq.MeaSettings.NumberOfUsedEnergyLevels;
      if (numberOfEnergiesForCut == 0)
        numberOfEnergiesForCut = 1;

      // The slice span is rounded up to a whole number of cuts. E.g. slices 3..9 (7 slices) with 3
      // energies give 9. Gaps inside the range still count.
      result = ((maximumSliceInaLayer - minimumSliceInaLayer + 1) / numberOfEnergiesForCut) * numberOfEnergiesForCut;
      if ((maximumSliceInaLayer - minimumSliceInaLayer + 1) % numberOfEnergiesForCut > 0)
        result += numberOfEnergiesForCut; // Add round up

      return result;
    }

    public static int GetNumberOfAcquiredAndPlannedSlices(ITileLayer tileLayer, ISemAcquisitionParametersNoExtDep acq, IVsJobSettings vsJobSettings)
    {

      // When no job is running, all of NumberOfSlicesToPerform counts as still planned.
      int currentAcquiredSlice = PublicStates.S.SBFIJob_IsRunning.V ? vsJobSettings.CurrentSliceInSBFIJob : 0;

      int numberOfSlicesStillPlanned = 0;
      // Each planned cut is multiplied by the number of used energies. If that number is 0, no
      // planned slices are added.
      if (acq.IsSelectedForAcquisition)
        numberOfSlicesStillPlanned = ((vsJobSettings.NumberOfSlicesToPerform ?? 0) - currentAcquiredSlice) * acq.MeaSettings.NumberOfUsedEnergyLevels;

      return GetNumberOfAcquiredSlices(tileLayer, acq) + numberOfSlicesStillPlanned;
    }

    //Divide by number of energies (Only supports full cut)
    public static void GetAcquiredCutsRange(ITileLayer tileLayer, ISemAcquisitionParametersNoExtDep acq, out int firstAcquiredCutIndex, out int lastAcquiredCutIndex)
    {
      int firstAcquiredSliceIndex;
      int lastAcquiredSliceIndex;

      GetAcquiredSlicesRange(tileLayer, acq, out firstAcquiredSliceIndex, out lastAcquiredSliceIndex);

      // Integer division maps a slice index to its cut. E.g. slice 7 with 3 energies is cut 2.
      // This throws if no energy levels are in use.
      firstAcquiredCutIndex = firstAcquiredSliceIndex / acq.MeaSettings.NumberOfUsedEnergyLevels;
      lastAcquiredCutIndex = lastAcquiredSliceIndex / acq.MeaSettings.NumberOfUsedEnergyLevels;
    }

    public static void GetAcquiredSlicesRange(ITileLayer tileLayer, ISemAcquisitionParametersNoExtDep acq, out int firstAcquiredSliceIndex, out int lastAcquiredSliceIndex)
    {
      var slices = tileLayer.PlaneInfos.Keys.ToList();
      // An empty layer reports the range 0..0.
      firstAcquiredSliceIndex = slices.DefaultIfEmpty(0).Min();
      lastAcquiredSliceIndex = slices.DefaultIfEmpty(0).Max();
    }

    public static IEnumerable<double> CreateOpticalSlicesList(ISemAcquisitionParameters acq)
    {
      // Depth values are scaled by 1e9, so depths in metres become nanometres. This keeps
      // UsedEnergyLevels order.
      return acq.MeaSettings.UsedEnergyLevels.Select(x => x.Depth.RawValue * 1e9).ToList();
    }
  }
}
