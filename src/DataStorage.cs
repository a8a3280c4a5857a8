/*
 * Stores and loads scan images: final, mini and reference tiles, overview images, snapshots and
 * aligning images. Each public method asks the shared DataStorageSettings for a directory and
 * builds a filename, mostly with static DataStorageSettings helpers. It then hands both to
 * SaveImage or LoadImage. Those two combine the path and retry failing file access with a fixed
 * pause, logging each failure. The class keeps no state besides the settings, so calls can come in
 * any order.
 */
using Plugin.SEM.Datastructures.Enums;
using System;
using System.Threading;
using Common.SimpleImageProcessing;
using Plugin.SEM.Interfaces.DataStructures;
using Maps.LoggingService;
using Rendario.Imaging;
using System.IO;

namespace Plugin.SEM.Infrastructure
{
    public class DataStorage
    {
        /// <summary>
        /// Up to 30 attempts with a 1000 ms pause after each failure. A file that never succeeds
        /// blocks for about 30 seconds before the exception escapes.
        /// </summary>
        private static readonly int IoRetries = 30;
        private static readonly int IoSleep   = 1000; // [ms]

        /// <summary>
        /// Supplies the directory paths and the final tile mini filename; the other filenames come
        /// from static DataStorageSettings methods.
        /// </summary>
        private readonly DataStorageSettings dataStorageSettings;

        public DataStorage(DataStorageSettings dataStorageSettings)
        {
            this.dataStorageSettings = dataStorageSettings;
        }

        public string StoreFinalTileImage(AdornedImage image, TileInfo tileInfo, int channelIndex)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tileInfo, TilesetSubDirs.Processed, VsVersion.VS2);
            // The filename takes the tile row (Y) before the column (X), after cut, energy and
            // channel.
            var filename = DataStorageSettings.GetFinalImageFilename(tileInfo.CutIndex, tileInfo.EnergyInfo.EnergyIndex,
                channelIndex, tileInfo.TileIndex.Y, tileInfo.TileIndex.X, DataStorageSettings.Ext.FinalImage, VsVersion.VS2);
            return SaveImage(image, dir, filename);
        }

        public string StoreFinalTileImageMini(AdornedImage image, TileInfo tileInfo, int channelIndex)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tileInfo, TilesetSubDirs.VsMini, VsVersion.VS2);
            // Unlike the other store methods, the filename here comes from an instance method of
            // the settings.
            var filename = dataStorageSettings.GetFinalTileImageMiniPath(tileInfo, channelIndex);
            return SaveImage(image, dir, filename);
        }

        public string StoreReferenceTileImage(AdornedImage image, TileInfo tileInfo)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tileInfo, TilesetSubDirs.BaseOrigin, VsVersion.VS2);
            // The reference filename is built from the cut index and the tile row and column only;
            // no energy index or channel is passed.
            var filename = DataStorageSettings.GetReferenceImageFilename(tileInfo.CutIndex, tileInfo.TileIndex.Y, tileInfo.TileIndex.X, DataStorageSettings.Ext.ReferenceImage);
            return SaveImage(image, dir, filename);
        }

        public string StoreTestingOverviewImage(AdornedImage image, PlaneInfo tilesetInfo)
        {
            // The tags "a", "b" and "c" keep the three overview kinds apart for the same cut and
            // energy. "c" is the tag TryLoadReferenceOverviewImage reads back.
            return StoreOverviewImage(image, tilesetInfo, "a");
        }

        public string StoreSecondOverviewImage(AdornedImage image, PlaneInfo tilesetInfo)
        {
            return StoreOverviewImage(image, tilesetInfo, "b");
        }

        public string StoreReferenceOverviewImage(AdornedImage image, PlaneInfo tilesetInfo)
        {
            return StoreOverviewImage(image, tilesetInfo, "c");
        }

        private string StoreOverviewImage(AdornedImage image, PlaneInfo tilesetInfo, string tag)
        {
            var dir = dataStorageSettings.GetTilesetSubDirPath(tilesetInfo, TilesetSubDirs.ToBeDeprecated3, VsVersion.VS2);
            // All three overview kinds use the ReferenceImage extension.
            var filename = DataStorageSettings.GetOverviewImageFilename(tilesetInfo.CutIndex, 
                tilesetInfo.EnergyInfo.EnergyIndex, tag, DataStorageSettings.Ext.ReferenceImage);

            return SaveImage(image, dir, filename);
        }

        public string StoreTestingTileImage(AdornedImage image, TileInfo tileInfo)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tileInfo, TilesetSubDirs.BaseOrigin, VsVersion.VS2);
            // This helper takes X before Y, the reverse of the other tile filename helpers.
            var filename = DataStorageSettings.GetTestingTileImageFilename(tileInfo.TileIndex.X, tileInfo.TileIndex.Y, tileInfo.CutIndex, tileInfo.EnergyInfo.EnergyIndex);
            return SaveImage(image, dir, filename);
        }

        public string StoreSnapshotImage(AdornedImage image, int cutIndex)
        {
            var dir      = dataStorageSettings.GetSnapshotPath();
            var filename = DataStorageSettings.GetSnapshotFilename(cutIndex);
            return SaveImage(image, dir, filename);
        }

        public string StoreAligningImage(AdornedImage image, string prefix, string tilesetName, int energyIndex, double hfw)
        {
            var dir = dataStorageSettings.GetTilesetSubDirPath(tilesetName, TilesetSubDirs.BaseAligned, VsVersion.VS2);
            var filename =
                DataStorageSettings.GetAligningImageFilename(prefix, hfw, energyIndex, DataStorageSettings.Ext.TestingImage);
            return SaveImage(image, dir, filename);
        }
        public string StoreAligningImage(AdornedImage image, string prefix, string tilesetName, int energyIndex, string postfix = "")
        {
            var dir = dataStorageSettings.GetTilesetSubDirPath(tilesetName, TilesetSubDirs.BaseAligned, VsVersion.VS2);
            string filename;
            // Null and "" both pass null to the helper, so they produce the same filename.
            if(string.IsNullOrEmpty(postfix))
            {
                filename = DataStorageSettings.GetAligningImageFilename(prefix, energyIndex, null, DataStorageSettings.Ext.TestingImage);
            }
            else
            {
                filename = DataStorageSettings.GetAligningImageFilename(prefix, energyIndex, postfix, DataStorageSettings.Ext.TestingImage);
            }
            return SaveImage(image, dir, filename);
        }

        /// <summary>
        /// A false result from ImageIO.Save is retried like an exception; once all retries fail,
        /// the last exception is thrown instead of the path being returned.
        /// </summary>
        private static string SaveImage(AdornedImage image, string dir, string filename)
        {
            var path = Path.Combine(dir, filename);

            for (var i = 0; i < IoRetries; i++)
            {
                try
                {
                    // The directory is checked on every attempt, so one that vanishes between
                    // attempts is created again.
                    if (!Directory.Exists(dir)) DirUtils.CreateDirectoryRecursively(dir);
                    if (ImageIO.Save(image, path)) break;
                    // Turning a false result into an exception sends it through the same logging
                    // and retry path.
                    throw new IOException($"ImageIO.Save returned false for {path}");
                }
                catch (Exception e)
                {
                    Log.Warning(typeof(DataStorage),
                       $"Unable to write file {path}, retrying ({i}). \n Exception: {e}");
                    Thread.Sleep(IoSleep);
                    // The pause happens even on the last attempt. With i running 0 to 29, a
                    // failure at i = 29 rethrows the original exception.
                    if (i == IoRetries - 1) throw;
                }
            }
            // Reached only through the break, because a failure on the last attempt has already
            // thrown.
            return path;
        }

        public AdornedImage TryLoadReferenceTileImage(TileInfo tileInfo, int offset = 0)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tileInfo, TilesetSubDirs.BaseOrigin, VsVersion.VS2);
            // The offset shifts the cut index. For example, cut 5 with offset -1 looks for the
            // reference stored for cut 4.
            var filename = DataStorageSettings.GetReferenceImageFilename(tileInfo.CutIndex + offset, tileInfo.TileIndex.Y, tileInfo.TileIndex.X, DataStorageSettings.Ext.ReferenceImage);
            // A missing file gives null instead of an exception.
            if (File.Exists(Path.Combine(dir, filename))) return LoadImage(dir, filename);
            return null;
        }

        public AdornedImage TryLoadReferenceOverviewImage(PlaneInfo tilesetInfo, int offset = -1)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tilesetInfo, TilesetSubDirs.ToBeDeprecated3, VsVersion.VS2);
            // The default offset of -1 reads the previous cut's "c" overview. For cut 3, that is
            // the one stored for cut 2.
            var filename = DataStorageSettings.GetOverviewImageFilename(tilesetInfo.CutIndex + offset, tilesetInfo.EnergyInfo.EnergyIndex, "c", DataStorageSettings.Ext.ReferenceImage);
            if (File.Exists(Path.Combine(dir, filename))) return LoadImage(dir, filename);
            return null;
        }
        public AdornedImage LoadAligningImage(string prefix, string tilesetName, int energyIndex, double hfw)
        {
            var dir      = dataStorageSettings.GetTilesetSubDirPath(tilesetName, TilesetSubDirs.BaseAligned, VsVersion.VS2);
            // There is no existence check here; LoadImage returns null for a missing file.
            var filename = DataStorageSettings.GetAligningImageFilename(prefix, hfw, energyIndex, DataStorageSettings.Ext.TestingImage);
            return LoadImage(dir, filename);
        }
        public AdornedImage LoadAligningImage(string prefix, string tilesetName, int energyIndex, string postfix = "")
        {
            var dir = dataStorageSettings.GetTilesetSubDirPath(tilesetName, TilesetSubDirs.BaseAligned, VsVersion.VS2);
            string filename;
            if (string.IsNullOrEmpty(postfix))
            {
                filename = DataStorageSettings.GetAligningImageFilename(prefix, energyIndex, null, DataStorageSettings.Ext.TestingImage);
            }
            else
            {
                filename = DataStorageSettings.GetAligningImageFilename(prefix, energyIndex, postfix, DataStorageSettings.Ext.TestingImage);
            }
            return LoadImage(dir, filename);
        }

        private static AdornedImage LoadImage(string dir, string filename)
        {
            var path = Path.Combine(dir, filename);
            for (var i = 0; i < IoRetries; i++)
            {
                try
                {
                    // A missing file returns null at once without retrying; only exceptions thrown
                    // while checking or loading are retried.
                    return File.Exists(path) ? ImageIO.Load(path) : null;
                }
                catch (Exception e)
                {
                    Log.Warning(typeof(DataStorage),
                        $"Unable to open file {path}, retrying ({i}). \n Exception: {e}");
                    Thread.Sleep(IoSleep);
                    if (i == IoRetries - 1) throw;
                }
            }
            // Not reached: every iteration either returns or, on the final attempt, rethrows.
            return null;
        }
    }
}
