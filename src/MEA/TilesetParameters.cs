/*
 * Holds the layout of a multi-energy tileset in plain settable properties: the grid of Nx by Ny
 * tiles, the overlaps and one AqSetting for a single tile. Nothing here checks or derives any
 * value.
 */
using System;
using Plugin.SEM.Interfaces.DataStructures;

namespace Rendario.Applications.Perseus.Plugin.SEM.MEA.Datastructures
{
    /// <summary>
    /// Grid, overlaps and scan settings of a multi-energy tileset.
    /// </summary>
    public class TilesetParameters
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public double OverlapX { get; set; }

        public double OverlapY { get; set; }

        public bool UseInitialCorrection { get; set; }

        public int Nx { get; set; }

        public int Ny { get; set; }

        public AqSetting ScanSetForSingleTile { get; set; }
    }
}
