/*
 * Fills a tileset parameter object from a tile layer and SEM acquisition settings, fills an energy
 * stack description from energy settings, and turns an optional reduced area into a rectangle.
 * FromTileLayer copies the grid geometry, builds the per-tile scan setting through AqSetting and
 * gets its reduced area from ToRect. FromMeaSettings derives the energy order with a local helper.
 * Each method changes the object passed as this and returns nothing.
 */
#region

using Maps.Plugins.Interfaces;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;
using System;
using System.Linq;
using System.Windows;

#endregion

namespace Plugin.SEM.Infrastructure.Extensions
{
  public static class Extensions
  {
    /// <summary>
    /// The onlySelectedEnergyLevels flag picks both the level count and the list the frame counts
    /// come from, so the two always match. The int casts truncate Columns and Rows.
    /// </summary>
    public static void FromTileLayer(this Rendario.Applications.Perseus.Plugin.SEM.MEA.Datastructures.TilesetParameters tp, ITileLayer tileLayer, ISemAcquisitionParametersNoExtDep sourceParams, bool onlySelectedEnergyLevels = true)
    {
      tp.Guid = tileLayer.Guid;
      tp.Name = tileLayer.DisplayName;
      tp.OverlapX = tileLayer.HorizontalOverlap;
      tp.OverlapY = tileLayer.VerticalOverlap;

      tp.UseInitialCorrection = sourceParams.MeaSettings.ApplyAlignments;
      tp.Nx = (int)tileLayer.Columns;
      tp.Ny = (int)tileLayer.Rows;

      var nle = onlySelectedEnergyLevels ? sourceParams.MeaSettings.NumberOfUsedEnergyLevels : sourceParams.MeaSettings.NumberOfEnergyLevels;

      var scanSet = AqSetting.CreateAndFillMissing(
          hfw: tileLayer.TileHfw.Meters,
          hfwAcceptedDelta: 0,
          resolutionX: tileLayer.TilePixelWidth,
          resolutionY: tileLayer.TilePixelHeight,
          numberOfEnergyLevels: nle);
      scanSet.ReducedArea = sourceParams.ReducedAreaParameters.ToRect();
      scanSet.LineIntegration = (int)sourceParams.LineIntegration;
      scanSet.ScanInterlacing = (int)sourceParams.ScanInterlacing;
      scanSet.DriftCorrected = sourceParams.VsAcquisitionParameters.DriftCorrected;

      scanSet.ReferenceNumberOfFrames = sourceParams.MeaSettings.ReferenceNumberOfFrames;
      scanSet.UseNumberOfFrames = sourceParams.MeaSettings.UseNumberOfFrames;

      // Writes one frame count per level, so NumberOfFrames must already hold at least nle
      // entries. ElementAt walks the sequence by position on each pass.
      if (onlySelectedEnergyLevels)
      {
        for (var i = 0; i < sourceParams.MeaSettings.NumberOfUsedEnergyLevels; i++)
          scanSet.NumberOfFrames[i] = sourceParams.MeaSettings.UsedEnergyLevels.ElementAt(i).NumberOfFrames;
      }
      else
      {
        for (var i = 0; i < sourceParams.MeaSettings.NumberOfEnergyLevels; i++)
          scanSet.NumberOfFrames[i] = sourceParams.MeaSettings.EnergyLevels.ElementAt(i).NumberOfFrames;
      }

      scanSet.DwellTime = sourceParams.DwellTime;
      scanSet.BitDepth = tileLayer.PixelFormat.BitsPerPixel;
      tp.ScanSetForSingleTile = scanSet;
      tp.ScanSetForSingleTile.FillMissingParametersSmartly();
    }

    /// <summary>
    /// Returns null when no area is given or it is switched off. Otherwise it builds the rectangle
    /// from the corners: Left 10, Top 20, Right 110, Bottom 70 give a 100 by 50 rectangle at (10,
    /// 20).
    /// </summary>
    public static Rect? ToRect(this IReducedAreaParameters reducedArea)
    {
      if (reducedArea is null || !reducedArea.IsUsed)
      {
        return null;
      }

      var loc = reducedArea.Location;
      return new Rect(new Point(loc.Left, loc.Top), new Point(loc.Right, loc.Bottom));
    }

    public static void FromMeaSettings(this Rendario.Applications.Perseus.Plugin.SEM.MEAProcessing.EnergyStackInfo info, ISemMeaSettingsCheckableNoExtDep semMeaSettings)
    {
      // Returns an empty array if the level count or the reference index is negative. Slots below
      // the reference hold their distance to it, the reference slot keeps the default 0, and slots
      // above hold their own index. Five levels with reference 2 give [2, 1, 0, 3, 4].
      int[] GetOrderedEnergies(ISemMeaSettingsCheckableNoExtDep settings)
      {
        var numberOfEnergyLevels = settings.NumberOfUsedEnergyLevels;

        if (numberOfEnergyLevels < 0 || settings.UsedEnergiesReferenceEnergyIndex < 0)
          return new int[0];

        var arr = new int[numberOfEnergyLevels];

        for (var i = 0; i < settings.UsedEnergiesReferenceEnergyIndex; i++)
          arr[i] = settings.UsedEnergiesReferenceEnergyIndex - i;

        for (var i = settings.UsedEnergiesReferenceEnergyIndex + 1; i < numberOfEnergyLevels; i++)
          arr[i] = i;

        return arr;
      }
      info.Ne = semMeaSettings.NumberOfUsedEnergyLevels;
      info.RefEnergyIndex = semMeaSettings.UsedEnergiesReferenceEnergyIndex;
      info.OrderedEnergyPositions = GetOrderedEnergies(semMeaSettings);
    }
  }
}
