using System;
using System.Windows;

namespace Plugin.SEM.Interfaces.DataStructures
{
    public class EnergyInfo
    {
        public int EnergyIndex { get; set; }
    }

    /// <summary>
    /// One plane of a tileset: a cut at one energy.
    /// </summary>
    public class PlaneInfo
    {
        public int CutIndex { get; set; }

        public EnergyInfo EnergyInfo { get; set; }

        public Guid TilesetGuid { get; set; }
    }

    public class TileInfo : PlaneInfo
    {
        public Pair<int> TileIndex { get; set; }
    }

    /// <summary>
    /// A stage position in the XY plane, in metres.
    /// </summary>
    public struct StageXYPosition
    {
        public StageXYPosition(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// The scan settings of one tile.
    /// </summary>
    public class AqSetting
    {
        public double Hfw { get; set; }

        public double HfwAcceptedDelta { get; set; }

        public int ResolutionX { get; set; }

        public int ResolutionY { get; set; }

        public Rect? ReducedArea { get; set; }

        public int LineIntegration { get; set; }

        public int ScanInterlacing { get; set; }

        public bool DriftCorrected { get; set; }

        public int ReferenceNumberOfFrames { get; set; }

        public bool UseNumberOfFrames { get; set; }

        /// <summary>
        /// The frame count of each energy level, by energy position.
        /// </summary>
        public int[] NumberOfFrames { get; set; }

        public double DwellTime { get; set; }

        public int BitDepth { get; set; }

        public static AqSetting CreateAndFillMissing(double hfw, double hfwAcceptedDelta, int resolutionX, int resolutionY, int numberOfEnergyLevels)
        {
            return new AqSetting
            {
                Hfw = hfw,
                HfwAcceptedDelta = hfwAcceptedDelta,
                ResolutionX = resolutionX,
                ResolutionY = resolutionY,
                NumberOfFrames = new int[numberOfEnergyLevels]
            };
        }

        /// <summary>
        /// Derives only what is still unset: a frame count left at 0 takes ReferenceNumberOfFrames.
        /// </summary>
        public void FillMissingParametersSmartly()
        {
            for (var i = 0; i < NumberOfFrames.Length; i++)
            {
                if (NumberOfFrames[i] == 0)
                {
                    NumberOfFrames[i] = ReferenceNumberOfFrames;
                }
            }
        }
    }
}
