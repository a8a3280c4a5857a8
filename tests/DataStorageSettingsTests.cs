/*
 * Pins the folder and file names that DataStorageSettings produces for one layer named Tiles A in
 * each stored layout. It also pins what the removal methods delete and what they keep. The VS2
 * layout keeps its data under PluginData/SEM/<layer name> and places layer-root tiles under
 * LayersData/<layer name>. VS1 and Amira keep everything under a plug-in folder named by the
 * layer's Guid. The removal tests create real folders and then check the disk afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.SEM.Datastructures.Enums;
using Plugin.SEM.Interfaces.Enums;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets its
    /// own StorageHost.
    /// </summary>
    public sealed class DataStorageSettingsTests : IDisposable
    {
        private readonly StorageHost host = new StorageHost();

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Builds a path below the host project's PluginData folder, for example PluginData("SEM",
        /// "Tiles A") gives &lt;project&gt;/PluginData/SEM/Tiles A.
        /// </summary>
        private string PluginData(params string[] parts)
        {
            return Path.Combine(Path.Combine(host.Project, "PluginData"), Path.Combine(parts));
        }

        [Fact]
        public void Vs2TilesetIsNamedByTheLayerAndSplitsPluginDataFromLayersData()
        {
            var settings = host.Settings;
            var layersData = Path.Combine(host.Project, "LayersData", "Tiles A");

            Assert.Equal(PluginData("SEM"), settings.PluginDataStoragePath);
            Assert.Equal(PluginData("SEM", "Tiles A"), settings.GetTilesetPluginDataDirPath("Tiles A"));
            Assert.Equal(PluginData("SEM", "Tiles A", "Processed"), settings.GetTilesetSubDirPath(host.Layer.Guid, TilesetSubDirs.Processed));
            Assert.Equal(layersData, settings.GetTilesetSubDirPath(host.Layer, TilesetSubDirs.LayerRoot));
            // The same arguments, 2, 1, 3, 1, 4, 5, give three different names depending on the
            // subfolder. Acquired gives Tile_y006_x005_c1_s0003_e02.tif inside the tileset folder.
            Assert.Equal(PluginData("SEM", "Tiles A", "Acquired", "Tile_y006_x005_c1_s0003_e02.tif"),
                settings.GetTileImagePath("Tiles A", TilesetSubDirs.Acquired, 2, 1, 3, 1, 4, 5));
            // LayerRoot sends the tile to the layer's data folder, with a name in the pattern of
            // TileFileNamer that carries s0003_e02 as its plug-in part.
            Assert.Equal(Path.Combine(layersData, "tile_r005_c004_z0007_ch1_t0_s0003_e02.tif"),
                settings.GetTileImagePath("Tiles A", TilesetSubDirs.LayerRoot, 2, 1, 3, 1, 4, 5));
            // VsCutInfo gives a .info file in the LayersData folder, not a tile image.
            Assert.Equal(Path.Combine(layersData, "005_004_0002.info"),
                settings.GetTileImagePath("Tiles A", TilesetSubDirs.VsCutInfo, 2, 1, 3, 1, 4, 5));
        }

        [Theory]
        [InlineData(VsVersion.VS1, "VS")]
        [InlineData(VsVersion.Amira, "96fa2bdf-b937-4a38-93c2-1b7edb1eeb22")]
        public void Vs1AndAmiraTilesetsAreNamedByGuidAndStayInPluginData(VsVersion version, string pluginFolder)
        {
            var settings = host.Settings;
            // For VS1 and Amira the tileset folder is named by the layer's Guid, not by the
            // layer's name.
            var tileset = PluginData(pluginFolder, host.Layer.Guid.ToString());

            Assert.Equal(tileset, settings.GetTilesetPluginDataDirPath(host.Layer, version));
            // Processed maps to a folder named Stitched in these layouts.
            Assert.Equal(Path.Combine(tileset, "Stitched"), settings.GetTilesetSubDirPath(host.Layer, TilesetSubDirs.Processed, version));
            // Here LayerRoot gives a tile inside the tileset's Acquired folder, named by four
            // zero-padded numbers.
            Assert.Equal(Path.Combine(tileset, "Acquired", "000004_000005_000002_000001.tif"),
                settings.GetTileImagePath(host.Layer, TilesetSubDirs.LayerRoot, 2, 1, 3, 1, 4, 5, version));
            Assert.Equal(Path.Combine(tileset, "005_004_0002.info"),
                settings.GetTileImagePath(host.Layer, TilesetSubDirs.VsCutInfo, 2, 1, 3, 1, 4, 5, version));
        }

        [Theory]
        [InlineData(AligningType.VSAlign, "A")]
        [InlineData(AligningType.VSRealign, "B")]
        [InlineData(AligningType.SatLive, "L")]
        [InlineData(AligningType.SatOffline, "O")]
        [InlineData(AligningType.SatShrink, "S")]
        [InlineData(AligningType.VSAll, "")]
        public void AligningDataPathAddsTheTypeLetterPlaneAndEnergy(AligningType type, string letter)
        {
            var align = PluginData("SEM", "Tiles A", "Align");

            // VSAll has the letter "", which Path.Combine skips, so its path has no type folder.
            // For example, plane 7 and energy 3 give Align/0007/en_03.
            Assert.Equal(Path.Combine(align, letter, "0007", "en_03"), host.Settings.GetTilesetAligningDataPath(host.Layer.Guid, type, 7, 3));
            // A Guid that belongs to no layer, passed without a plane or an energy, gives the
            // shared common/align folder followed by the type letter.
            Assert.Equal(Path.Combine(PluginData("SEM", "common", "align"), letter), host.Settings.GetTilesetAligningDataPath(Guid.NewGuid(), type));
        }

        [Fact]
        public void DebrisSnapshotsAndRelativePathsAndAMissingTileset()
        {
            var settings = host.Settings;

            Assert.Equal(PluginData("SEM", "Tiles A", "Debris"), settings.GetDebrisDirPath(host.Layer.Guid));
            Assert.Equal(PluginData("SEM", "Snapshots"), settings.GetSnapshotPath());
            Assert.Equal(Path.Combine("PluginData", "SEM", "Tiles A", "Acquired"), settings.GetTilesetRelativePath(host.Layer, TilesetSubDirs.Acquired));
            // An unknown tileset name gives null rather than a path.
            Assert.Null(settings.GetTilesetSubDirPath("Missing", TilesetSubDirs.Acquired));
            // A null layer gives an empty relative path.
            Assert.Equal("", settings.GetTilesetRelativePath(null, TilesetSubDirs.Acquired));
        }

        [Fact]
        public void RemovingDataDeletesTheAligningPointsOrTheWholeTileset()
        {
            var settings = host.Settings;
            var aligningPoints = settings.GetTilesetSubDirPath(host.Layer, TilesetSubDirs.AligningPoints);
            var acquired = settings.GetTilesetSubDirPath(host.Layer, TilesetSubDirs.Acquired);
            Directory.CreateDirectory(Path.Combine(aligningPoints, "0001"));
            Directory.CreateDirectory(acquired);

            settings.RemoveAlignmentPluginData(host.Layer);
            Assert.False(Directory.Exists(aligningPoints));
            Assert.True(Directory.Exists(acquired));

            settings.RemoveAllTilesetPluginData(host.Layer);
            Assert.False(Directory.Exists(settings.GetTilesetPluginDataDirPath(host.Layer)));
            // This runs after the whole tileset folder is gone; the test passes only if the call
            // then does not throw.
            settings.RemoveAlignmentPluginData(host.Layer);
        }

        [Fact]
        public void RemovingDataNotUsedByAmiraKeepsProcessedAndLiveTracking()
        {
            var settings = host.Settings;
            var tileset = settings.GetTilesetPluginDataDirPath(host.Layer);
            // Four subfolders and one loose file are created, so the test can check which of them
            // survive.
            foreach (var dir in new[] { TilesetSubDirs.Processed, TilesetSubDirs.TmpDeprecated, TilesetSubDirs.Acquired, TilesetSubDirs.BaseOrigin })
            {
                Directory.CreateDirectory(settings.GetTilesetSubDirPath(host.Layer, dir));
            }
            File.WriteAllText(Path.Combine(tileset, "notes.txt"), "x");

            settings.RemoveAllTilesetPluginDataNotUsedByAmira(host.Layer);
            // Afterwards only Processed and LiveTracking remain, and every file directly in the
            // tileset folder is gone.
            Assert.Equal(new[] { "LiveTracking", "Processed" }, Directory.GetDirectories(tileset).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Empty(Directory.GetFiles(tileset));

            Directory.Delete(Path.Combine(tileset, "Processed"));
            Directory.Delete(Path.Combine(tileset, "LiveTracking"));
            Directory.CreateDirectory(Path.Combine(tileset, "Registered"));
            // When none of the kept folders exist, the tileset folder itself is deleted as well.
            settings.RemoveAllTilesetPluginDataNotUsedByAmira(host.Layer);
            Assert.False(Directory.Exists(tileset));
        }
    }
}
