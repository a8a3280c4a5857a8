/*
 * Builds the folder paths and file names under which the plugin keeps per-tileset data, and
 * deletes some of those folders. Static format strings turn 0-based cut, energy, channel and tile
 * indices into file names. Instance methods first resolve a tile layer through the layers manager,
 * by display name or Guid. They then pick a storage root (plugin data or layer data) from the
 * subdirectory and version, pick the VS1 or VS2 folder-name table, and combine the result with the
 * project location. That location is read from the optional project info if one was given,
 * otherwise from the application's current project, on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.SEM.Datastructures.Enums;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;
using Plugin.SEM.Interfaces.Enums;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;

namespace Plugin.SEM.Infrastructure
{
    /// <summary>
    /// Plugin has 2 types of storages: PluginData and LayersData.
    /// PluginData storage keep initial data of a tileset and plugin intermediate data.
    /// LayersData storage keeps MapX layers data
    /// Full path to directory in storage consists of storage base path, tileset directory name,
    /// and directory name. Sub path is needed for some kind of base path.
    /// Information kept in storages as follows:
    /// 1) 3D images series are stored as a series of 2D images of the same size.
    /// Each file corresponds to a fov in 3DSemTile XY grid. These files are stored
    /// "cuts" folders. We call these files "3d-images". Each cut has own folder ("cut_XX").
    /// 2) "Final images" series are stored as a matrix of 2D images, where each image
    /// corresponds to fov in 3DSemTile XY grid. All files of the final images matrix
    /// are placed in one folder. We call these files "final-images".
    /// So dimensions of the full down-sampled matrix will be "cut X energy X channel X X Y".
    /// </summary>
    public class DataStorageSettings
    {
        #region Old plugin layer name format
        /// <summary>
        /// Folder names for the VS2 layout. LayerRoot and VsCutInfo map to an empty name, so
        /// Path.Combine returns the base folder itself. The indexer throws KeyNotFoundException for
        /// any TilesetSubDirs value missing from this table.
        /// </summary>
        private static readonly Dictionary<TilesetSubDirs, string> subDirNamesVS2 = new Dictionary<TilesetSubDirs, string>()
        {
            {TilesetSubDirs.LayerRoot, "" },
            {TilesetSubDirs.Acquired, "Acquired" },
            {TilesetSubDirs.VsMini, "Acquired\\mini" },
            {TilesetSubDirs.TmpDeprecated, "LiveTracking" },
            { TilesetSubDirs.VsCutInfo, "" },
            {TilesetSubDirs.Registered, "Registered" },
            {TilesetSubDirs.Deconvolved, "Deconvolved" },
            {TilesetSubDirs.Processed, "Processed" },
            {TilesetSubDirs.BaseOrigin, "Stabilization" },
            {TilesetSubDirs.ToBeDeprecated3, "Overview" },
            {TilesetSubDirs.BaseAligned, "Align" },
            {TilesetSubDirs.AligningPoints, "TestAfterAligning" },
            {TilesetSubDirs.Debris, "Debris" }
        };

        /// <summary>
        /// Folder names used for both VS1 and Amira. They differ from VS2 only in two places:
        /// LayerRoot maps to "Acquired" and Processed maps to "Stitched".
        /// </summary>
        private static readonly Dictionary<TilesetSubDirs, string> subDirNamesVS1 = new Dictionary<TilesetSubDirs, string>()
        {
            {TilesetSubDirs.LayerRoot, "Acquired" },
            {TilesetSubDirs.Acquired, "Acquired" },
            {TilesetSubDirs.VsMini, "Acquired\\mini" },
            {TilesetSubDirs.TmpDeprecated, "LiveTracking" },
            { TilesetSubDirs.VsCutInfo, "" },
            {TilesetSubDirs.Registered, "Registered" },
            {TilesetSubDirs.Deconvolved, "Deconvolved" },
            {TilesetSubDirs.Processed, "Stitched" },
            {TilesetSubDirs.BaseOrigin, "Stabilization" },
            {TilesetSubDirs.ToBeDeprecated3, "Overview" },
            {TilesetSubDirs.BaseAligned, "Align" },
            {TilesetSubDirs.AligningPoints, "TestAfterAligning" },
            {TilesetSubDirs.Debris, "Debris" }
        };
        /// <summary>
        /// The string form of this Guid names the plugin-data folder for Amira layouts. VS1 uses
        /// Vs1PluginName instead; see GetPluginDataStoragePathVS1.
        /// </summary>
        private static Guid Vs1PluginGuid = new Guid("96fa2bdf-b937-4a38-93c2-1b7edb1eeb22");
        private static readonly string Vs1PluginName = "VS";
        #endregion

        /// <summary>
        /// Selects the base folder for a subdirectory. PluginData resolves through
        /// GetTilesetPluginDataDirPath, and LayersData resolves through the configuration
        /// provider's data folder for the layer.
        /// </summary>
        private enum Storages
        {
            /// <summary>
            /// Chosen for every subdirectory except LayerRoot and VsCutInfo under versions other
            /// than VS1 and Amira.
            /// </summary>
            PluginData,
            LayersData
        }

        /// <summary>
        /// Only GetSnapshotPath uses this. Snapshots sit directly under the plugin storage root,
        /// not inside a tileset folder.
        /// </summary>
        private const string FolderNameSnapshots = "Snapshots";
        public const string InfoFileExtension = ".info";

        /// <summary>
        /// Format determines how tile pseudo images and info files are stored
        /// </summary>
        public static string GetReferenceImageFilename(int iCut, int tileY, int tileX, string extension = ".tif")
        {
            // The indices come in 0-based and appear 1-based in the name, with Y written before X.
            // Example: iCut 0, tileY 2, tileX 4 with ".tif" gives "reference_y003_x005_s0001.tif".
            return string.Format(ReferenceTileImageNameFormat, tileX + 1, tileY + 1, iCut + 1, extension);
        }

        public static string GetTilePluginInfoForCore(int cutIndex, int energyIndex)
        {
            // Example: cutIndex 2, energyIndex 1 gives "s0003_e02". GetTileImagePath passes this
            // text as tile meta info for LayersData names.
            return string.Format(TilePluginInfoForCoreFormat, cutIndex + 1, energyIndex + 1);
        }

        public static string GetAligningImageFilename(string prefix, double hfw, int energyIndex,
            string extension = ".jpg")
        {
            // The hfw value is rounded to a whole number by the F0 format. Example: prefix "p",
            // hfw 12.6, energyIndex 0 gives "align_p_13um_e01.jpg".
            return string.Format(AligningImageNameFormatWithHfw, prefix, energyIndex + 1, hfw, extension);
        }

        public static string GetAligningImageFilename(string prefix, int energyIndex, string postfix = ""
            , string extension = ".jpg")
        {
            // A null or empty postfix gives a name with no trailing underscore. Example: prefix
            // "p", energyIndex 1 gives "align_p_e02.jpg", and with postfix "x" it gives
            // "align_p_e02_x.jpg".
            if (string.IsNullOrEmpty(postfix))
            {
                return string.Format(AligningImageNameFormat, prefix, energyIndex + 1, extension);
            }
            else
            {
                return string.Format(AligningImageNameFormatWithPostfix, prefix, energyIndex + 1, postfix, extension);
            }
        }

        public static string GetAligningFinalImageFilename(double energy
            , string extension = ".jpg")
        {
            // This method takes an energy value, not an index, rounded by F0. Example: 1500.4
            // gives "align_finaltest_1500eV.jpg".
            return string.Format(AligningFinalImageNameFormat, energy, extension);
        }

        /// <summary>
        /// Format determines how the final images are stored
        /// </summary>
        public static string GetFinalImageFilename(int iCut, int energyIndex, int iChannel, int tileY, int tileX, string extension = ".tif", VsVersion vsVersion = VsVersion.VS2)
        {
            // VS1 and Amira names keep the raw 0-based indices in six-digit fields, X first, and
            // leave out the channel. Example: tileX 1, tileY 2, cut 3, energy 0 gives
            // "000001_000002_000003_000000.tif".
            if (vsVersion==VsVersion.VS1 || vsVersion==VsVersion.Amira)
            {
                return string.Format(FinalTileImageNameFormat_VS1, tileX, tileY, iCut, energyIndex, extension);
            }
            else
            {
                // VS2 names make X, Y, cut and energy 1-based but keep the channel as given.
                // Example: tileX 1, tileY 2, cut 3, channel 0, energy 0 gives
                // "Tile_y003_x002_c0_s0004_e01.tif".
                return string.Format(FinalTileImageNameFormat, tileX + 1, tileY + 1, iCut + 1, iChannel, energyIndex + 1, extension);
            }
        }

        public static string GetInfoFileFilename(int tileY, int tileX, int iCut)
        {
            // Info file names keep 0-based indices, with Y first. Example: tileY 2, tileX 1, cut 0
            // gives "002_001_0000.info".
            return String.Format(InfoFileNameFormat, tileX, tileY, iCut);
        }

        /// <summary>
        /// Returns the candidate image paths for one tile and subdirectory. The list is empty when
        /// no tile layer has this display name, or when the subdirectory is not one of those
        /// handled below.
        /// </summary>
        public List<string> GetImagePath(string tilesetName, TilesetSubDirs dir, int cutIndex, int energyIndex, int numberOfEnergies, int channel, int tileX, int tileY)
        {
            var list = new List<string>();
            var tileLayer = GetTileLayer(tilesetName);
            if (tileLayer == null) return list;
            // The TileInfo carries the layer Guid for overloads that resolve the layer again by
            // Guid, so one call can look the tileset up more than once.
            EnergyInfo energyInfo = new EnergyInfo { EnergyIndex = energyIndex };
            TileInfo tileInfo = new TileInfo
            {
                CutIndex = cutIndex,
                EnergyInfo = energyInfo,
                TileIndex = new Pair<int>(tileX, tileY),
                TilesetGuid = tileLayer.Guid
            };

            switch (dir)
            {
                // These cases go through GetTileImagePath with the default VS2 layout, so
                // VsCutInfo yields an info file path and Acquired yields a final-image path.
                case TilesetSubDirs.Acquired:
                case TilesetSubDirs.VsCutInfo:
                    list.Add(GetTileImagePath(tilesetName, dir, cutIndex, energyIndex, numberOfEnergies, channel, tileX, tileY));
                    break;
                case TilesetSubDirs.VsMini:
                    list.Add(GetFinalTileImageMiniPath(tileInfo, channel));
                    break;
                // BaseOrigin always lives in plugin data. It yields two paths, a reference image
                // and a testing image, both with ".jpg". Only the testing name contains the
                // energy.
                case TilesetSubDirs.BaseOrigin:
                    var subDirPath = GetTilesetSubDirPath(tileInfo, dir);

                    string imgName = GetReferenceImageFilename(cutIndex, tileY, tileX, Ext.ReferenceImage);
                    list.Add(Path.Combine(subDirPath,imgName));

                    imgName = GetTestingTileImageFilename(tileX, tileY, cutIndex, energyIndex);
                    list.Add(Path.Combine(subDirPath,imgName));
                    break;
                // Yields three overview paths tagged "a", "b" and "c", in that order, all with the
                // reference-image extension.
                case TilesetSubDirs.ToBeDeprecated3:
                    var pathPlaneTemp = GetTilesetSubDirPath(tilesetName, TilesetSubDirs.ToBeDeprecated3);

                    string imgNameTemp = GetOverviewImageFilename(cutIndex, energyIndex, "a", Ext.ReferenceImage);
                    list.Add(Path.Combine(pathPlaneTemp, imgNameTemp));
                    imgNameTemp = GetOverviewImageFilename(cutIndex, energyIndex, "b", Ext.ReferenceImage);
                    list.Add(Path.Combine(pathPlaneTemp, imgNameTemp));
                    imgNameTemp = GetOverviewImageFilename(cutIndex, energyIndex, "c", Ext.ReferenceImage);
                    list.Add(Path.Combine(pathPlaneTemp, imgNameTemp));
                    break;
                // Every other subdirectory adds nothing, so the caller gets an empty list.
                default:
                    break;
            }

            return list;
        }

        public static string GetOverviewImageFilename(int iCut, int energyIndex, string tag = "c", string extension = ".tif")
        {
            // Example: cut 0, energy 0, tag "a", ".jpg" gives "overview_s0001_e01_a.jpg".
            return string.Format(OverviewImageNameFormat, iCut + 1, energyIndex + 1, tag, extension);
        }

        public static string GetSnapshotFilename(int iCut)
        {
            // The cut index is written as given, without the +1 used by the other names. Example:
            // iCut 0 gives "snapshot_s0000.tif".
            return string.Format(SnapshotImageNameFormat, iCut, Ext.FinalImage);
        }

        /// <summary>
        /// Only LayerRoot and VsCutInfo, under a version other than VS1 and Amira, map to
        /// LayersData. Every other combination, including enum values not listed, maps to
        /// PluginData.
        /// </summary>
        private static Storages GetStorage(TilesetSubDirs subDir, VsVersion vsVersion)
        {
            switch (subDir)
            {
                case TilesetSubDirs.LayerRoot:
                case TilesetSubDirs.VsCutInfo:
                    if (vsVersion==VsVersion.Amira || vsVersion==VsVersion.VS1)
                    {
                        return Storages.PluginData;
                    }
                    return Storages.LayersData;
                case TilesetSubDirs.Acquired:
                case TilesetSubDirs.VsMini:
                case TilesetSubDirs.TmpDeprecated:
                case TilesetSubDirs.Registered:
                case TilesetSubDirs.Deconvolved:
                case TilesetSubDirs.Processed:
                case TilesetSubDirs.BaseOrigin:
                case TilesetSubDirs.ToBeDeprecated3:
                case TilesetSubDirs.BaseAligned:
                case TilesetSubDirs.AligningPoints:
                case TilesetSubDirs.Debris:
                default:
                    return Storages.PluginData;
            }
        }

        public static string GetTestingTileImageFilename(int x, int y, int iCut, int energyIndex)
        {
            // Example: x 0, y 0, cut 0, energy 0 gives "test_y001_x001_s0001_e01.jpg".
            return string.Format(TestingTileImageNameFormat, x + 1, y + 1, iCut+1, energyIndex+1,  Ext.TestingImage);
        }


        public static readonly string FileCsvAligning = "aligning.csv";

        /// <summary>
        /// Gets Storage context
        /// </summary>
        private readonly IApplicationService application;
        /// <summary>
        /// Gets Configuration provider for the plugin
        /// </summary>
        private readonly IConfigurationProvider configurationProvider;
        /// <summary>
        /// Gets IProjectInfo for this object
        /// </summary>
        private readonly IProjectInfo projectInfo;

        /// <summary>
        /// Resolves layers by Guid (FindLayer) or, through GetTileLayer, by display name. It is
        /// used by every instance path method except the VS1 root path.
        /// </summary>
        private readonly ILayersManagerService layersManagerService;
        /// <summary>
        /// Builds tile file names for the LayersData storage in GetTileImagePath.
        /// </summary>
        private readonly IImageNameGenerator imageDataService;

        /// <summary>
        /// Gets File system for PluginData storage type
        /// </summary>
        public string PluginDataStoragePath
        {
            get
            {
                // This is recomputed on every access, so the path follows whichever project is
                // current.
                string fsLocation = GetProjectFileSystemLocation();
                string path = configurationProvider.GetPluginProjectFolder(fsLocation,
                    PluginGuidHolder.Guid);
                // The provider's folder contains the plugin Guid as text. Every occurrence of it
                // is replaced with the short name, so the folder on disk is named by ShortName.
                return path.Replace(PluginGuidHolder.Guid.ToString(), PluginGuidHolder.ShortName);
            }
        }

        public string GetPluginDataStoragePathVS1(VsVersion vsVersion)
        {
            // When no project location is available, fsLocation is null and Path.Combine throws
            // ArgumentNullException.
            string fsLocation = GetProjectFileSystemLocation();
            // The Guid text is the folder name for Amira and any version other than VS1. Only VS1
            // switches to the short name "VS".
            string pluginName = Vs1PluginGuid.ToString();
            if (vsVersion == VsVersion.VS1)
            {
                pluginName = Vs1PluginName;
            }
            return Path.Combine(fsLocation, "PluginData", pluginName);
        }

        public string LayersDataStoragePath
        {
            // Resolves to "<project>\LayersData". Path.Combine throws ArgumentNullException when
            // no project location is available.
            get { return Path.Combine(GetProjectFileSystemLocation(), "LayersData"); }
        }

        /// <summary>
        /// Gets Full plugin name
        /// </summary>
        public string PluginName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the DataStorageSettings class
        /// </summary>
        /// <param name="application">Storage context</param>
        public DataStorageSettings(IApplicationService application,
            IConfigurationProvider configurationProvider,
            ILayersManagerService layersManagerService,
            IImageNameGenerator imageDataService,
            IProjectInfo projectInfo = null)
        {
            this.application = application;
            this.configurationProvider = configurationProvider;
            // May be null. In that case GetProjectFileSystemLocation falls back to the
            // application's current project on each call.
            this.projectInfo = projectInfo;
            this.layersManagerService = layersManagerService;
            this.imageDataService = imageDataService;

            PluginName = PluginGuidHolder.ShortName;
        }

        public string GetTilesetPluginDataDirPath(ITileLayer tileLayer, VsVersion vsVersion = VsVersion.VS2)
        {
            // VS1 and Amira key the tileset folder by layer Guid. VS2 keys it by display name, so
            // renaming a layer changes its VS2 path; GetTilesetPluginDataDirPathOldDisplayName
            // builds the path from an earlier name.
            if (vsVersion == VsVersion.Amira || vsVersion == VsVersion.VS1)
            {
                return Path.Combine(GetPluginDataStoragePathVS1(vsVersion), tileLayer.Guid.ToString());
            }
            return Path.Combine(PluginDataStoragePath, tileLayer.DisplayName);
        }

        public string GetTilesetPluginDataDirPathOldDisplayName(string oldDisplayName)
        {
            return Path.Combine(PluginDataStoragePath, oldDisplayName);
        }

        public string GetTilesetPluginDataDirPath(string tilesetName)
        {
            // Uses the VS2 layout. The display name must match a tile layer, because the overload
            // below dereferences the layer.
            var tile = GetTileLayer(tilesetName);
            return GetTilesetPluginDataDirPath(tile);
        }

        public string GetTilesetSubDirPath(string tilesetName, TilesetSubDirs subDir, VsVersion vsVersion = VsVersion.VS2)
        {
            var tile = GetTileLayer(tilesetName);
            return GetTilesetSubDirPath(tile, subDir, vsVersion);
        }

        public string GetTilesetSubDirPath(Guid tileLayerGuid, TilesetSubDirs subDir, VsVersion vsVersion = VsVersion.VS2)
        {
            // The "as" cast makes a missing layer, or a layer that is not a tile layer, arrive as
            // null. The ITileLayer overload then returns a null path.
            var tile = layersManagerService.FindLayer(tileLayerGuid) as ITileLayer;
            return GetTilesetSubDirPath(tile, subDir, vsVersion);
        }

        public string GetTilesetSubDirPath(TileInfo tileInfo, TilesetSubDirs subDir, VsVersion vsVersion = VsVersion.VS2)
        {
            var tile = layersManagerService.FindLayer(tileInfo.TilesetGuid) as ITileLayer;
            return GetTilesetSubDirPath(tile, subDir, vsVersion);
        }

        public string GetTilesetSubDirPath(PlaneInfo planeInfo, TilesetSubDirs subDir, VsVersion vsVersion = VsVersion.VS2)
        {
            var tile = layersManagerService.FindLayer(planeInfo.TilesetGuid) as ITileLayer;
            return GetTilesetSubDirPath(tile, subDir, vsVersion);
        }

        public string GetTilesetSubDirPath(ITileLayer tileLayer, TilesetSubDirs subDir, VsVersion vsVersion = VsVersion.VS2)
        {
            // A null path is the signal for an unresolved layer. MakePathRelative turns it into an
            // empty string, and Directory.Exists reports false for it.
            if (tileLayer == null)
            {
                return null;
            }

            Storages storage = GetStorage(subDir, vsVersion);

            string tilesetSubdir;
            // Picks the name table for the version. Any version other than VS1 and Amira uses the
            // VS2 names.
            var dirNames = subDirNamesVS2;
            if (vsVersion == VsVersion.Amira || vsVersion == VsVersion.VS1)
            {
                dirNames = subDirNamesVS1;
            }
            switch (storage)
            {
                case Storages.LayersData:
                    // Example: LayerRoot under VS2 maps to an empty name, so the result is the
                    // layer's data folder itself.
                    tilesetSubdir = Path.Combine(configurationProvider.GetTileLayerDataFolder(tileLayer), dirNames[subDir]);
                    break;
                case Storages.PluginData:
                default:
                    // Example: Processed under VS2 gives "<plugin
                    // storage>\<DisplayName>\Processed". Under VS1 it gives
                    // "<project>\PluginData\VS\<layer Guid>\Stitched".
                    tilesetSubdir = Path.Combine(GetTilesetPluginDataDirPath(tileLayer, vsVersion), dirNames[subDir]);
                    break;
            }

            return tilesetSubdir;
        }

        public string GetTileImagePath(string tilesetName, TilesetSubDirs subDir,
            int cutIndex, int energyIndex, int numberOfEnergies, int channel, int tileXIndex, int tileYIndex, VsVersion vsVersion = VsVersion.VS2)
        {
            var tileLayer = GetTileLayer(tilesetName);
            return GetTileImagePath(tileLayer, subDir, cutIndex, energyIndex, numberOfEnergies, channel
                , tileXIndex, tileYIndex, vsVersion);
        }

        public string GetTileImagePath(ITileLayer tileLayer, TilesetSubDirs subDir,
            int cutIndex, int energyIndex, int numberOfEnergies, int channel, int tileXIndex, int tileYIndex, VsVersion vsVersion)
        {
            // When the layer is not found this is null, and the final Path.Combine throws
            // ArgumentNullException. The layer must therefore resolve.
            var subDirPath = GetTilesetSubDirPath(tileLayer, subDir, vsVersion);

            string imgName;
            // Cut info always uses the info file name, whatever the storage. Under VS2 it lands in
            // the layer data folder, and under VS1 and Amira in the tileset's plugin-data folder.
            if (subDir == TilesetSubDirs.VsCutInfo)
            {
                imgName = GetInfoFileFilename(tileYIndex, tileXIndex, cutIndex);
            }
            else
            {
                var storage = GetStorage(subDir, vsVersion);
                switch (storage)
                {
                    case Storages.LayersData:
                        {
                            var tileMetaInfo = GetTilePluginInfoForCore(cutIndex, energyIndex);

                            // Flattens cut and energy into one plane index. Example: cut 2 with 3
                            // energies and energy 1 gives z = 7, with meta "s0003_e02" and
                            // extension ".tif".
                            var z = cutIndex * numberOfEnergies + energyIndex;
                            imgName = imageDataService.GetTileFilename(tileYIndex, tileXIndex, z, channel, 0, tileMetaInfo, Ext.FinalImage);
                        }
                        break;
                    case Storages.PluginData:
                    default:
                        {
                            // The file name follows the version, so VS1 and Amira get the
                            // six-field name without a channel.
                            imgName = GetFinalImageFilename(cutIndex, energyIndex, channel, tileYIndex, tileXIndex, Ext.FinalImage, vsVersion);
                        }
                        break;
                }
            }

            return Path.Combine(subDirPath, imgName);
        }

        /// <summary>
        /// Gets path of image "final mini" for tile of 3DSEM
        /// </summary>
        /// <param name="tileInfo">Tile information (cut, energy and tile index)</param>
        /// <param name="channelIndex">Index of channel</param>
        /// <returns>Image path</returns>
        public string GetFinalTileImageMiniPath(TileInfo tileInfo, int channelIndex)
        {
            // Resolves with the default VS2 layout, giving the nested "Acquired\mini" folder of
            // plugin data.
            var subDirPath = GetTilesetSubDirPath(tileInfo, TilesetSubDirs.VsMini);

            // Uses the same pattern as the VS2 final image, but with the mini extension. Example:
            // tile (0,0), cut 0, channel 1, energy 0 gives "Tile_y001_x001_c1_s0001_e01.jpg".
            var imgName = string.Format(
                DataStorageSettings.FinalTileImageNameFormatMini,
                tileInfo.TileIndex.X + 1,
                tileInfo.TileIndex.Y + 1,
                tileInfo.CutIndex + 1,
                channelIndex,
                tileInfo.EnergyInfo.EnergyIndex + 1,
                Ext.FinalImageMini);
            return Path.Combine(subDirPath, imgName);
        }

        public string GetTilesetAligningDataPath(Guid tileLayerGuid, AligningType aligntype, int physicalPlane = -1, int energyindex = -1)
        {
            string dataPath;
            var tileLayer = layersManagerService.FindLayer(tileLayerGuid) as ITileLayer;
            // With a resolved layer the base is the tileset's VS2 "Align" folder. Otherwise it
            // falls back to a shared "common\align" folder under plugin storage.
            if (tileLayer != null)
            {
                dataPath = GetTilesetSubDirPath(tileLayer, TilesetSubDirs.BaseAligned, VsVersion.VS2);
            }
            else
            {
                dataPath = Path.Combine(PluginDataStoragePath, "common", "align");
            }

            // Each single aligning type gets a one-letter subfolder. VSAll, SatAll and any
            // unlisted value stay at the base folder.
            switch (aligntype)
            {
                case AligningType.VSAlign:
                    dataPath = Path.Combine(dataPath, "A");
                    break;
                case AligningType.VSRealign:
                    dataPath = Path.Combine(dataPath, "B");
                    break;
                case AligningType.SatLive:
                    dataPath = Path.Combine(dataPath, "L");
                    break;
                case AligningType.SatOffline:
                    dataPath = Path.Combine(dataPath, "O");
                    break;
                case AligningType.SatShrink:
                    dataPath = Path.Combine(dataPath, "S");
                    break;
                case AligningType.VSAll:
                case AligningType.SatAll:
                default:
                    break;
            }

            // A negative value means "no plane folder". Example: plane 12 adds "0012".
            if (physicalPlane >= 0)
            {
                dataPath = Path.Combine(dataPath, string.Format("{0:0000}", physicalPlane));
            }

            if (energyindex >= 0)
            {
                // The energy index is written 0-based. Example: VSRealign, plane 12, energy 0 ends
                // in "Align\B\0012\en_00".
                dataPath = Path.Combine(dataPath, string.Format("en_{0:00}", energyindex));
            }

            return dataPath;
        }

        /// <summary>
        /// Groups the file-name formats and fixed names used for debris images and their data.
        /// </summary>
        public static class Debris
        {
            /// <summary>
            /// The default extension for debris images, passed as the extension argument of the
            /// formats below.
            /// </summary>
            public static readonly string DefaultImageExtForDebris = ".jpg";

            /// <summary>
            /// Gets image name format: [image_index][image_ext]
            /// </summary>
            public static readonly string TestDebrisImageNameFormat = "{0:0000}{1}";

            /// <summary>
            /// Gets recognized image name format: debris[recImgIndex]_[imgIndex][imgExt]
            /// </summary>
            public static readonly string RecognizedDebrisImageFileFormat = "debris-{0:0000}-{1}{2}";

            /// <summary>
            /// Gets formatted file name of last clear image
            /// </summary>
            public static readonly string LastClearImageFilename = "last_clear_image.jpg";

            /// <summary>
            /// Gets formatted file name of last clear image info file
            /// </summary>
            public static readonly string LastClearImageInfo = "last_clear_image.info";

            /// <summary>
            /// Example: arguments 2 and "a" give "map-0002-a.jpg". The blob format below follows
            /// the same pattern.
            /// </summary>
            public static readonly string ViewSimilarityMapImageFileFormat = "map-{0:0000}-{1}.jpg";
            public static readonly string ViewBlobsImageFileFormat = "blob-{0:0000}-{1}.jpg";

            /// <summary>
            ///  File name of CSV for debris info in the project directory
            /// </summary>
            public static readonly string DebrisCsvFilename = "debris.csv";

        }

        public string GetDebrisDirPath(Guid layerGuid)
        {
            // FindLayer is not cast or null-checked here, so the Guid must match an existing layer
            // of any kind. The path always follows the VS2 display-name layout.
            var layer = layersManagerService.FindLayer(layerGuid);
            return Path.Combine(PluginDataStoragePath, layer.DisplayName, subDirNamesVS2[TilesetSubDirs.Debris]
                );
        }

        public string GetSnapshotPath()
        {
            // A single folder per project, shared by all tilesets.
            return Path.Combine(PluginDataStoragePath, DataStorageSettings.FolderNameSnapshots);
        }

        /// <summary>
        /// Get the projects relative path for a tileset dir. (Not Stabilized/Processed)
        /// </summary>
        public string GetTilesetRelativePath(ITileLayer t, TilesetSubDirs subDir)
        {
            // Uses the VS2 layout by default, and an unresolved layer gives an empty string.
            var absolutePath = GetTilesetSubDirPath(t, subDir);
            return MakePathRelative(absolutePath);
        }

        /// <summary>
        /// Make an absolute path to a plugin directory relative to the active project.
        /// </summary>
        public string MakePathRelative(string absolutePath)
        {
            // A null path, which comes from an unresolved layer, maps to an empty string. Example:
            // with location "D:\proj", the path "D:\proj\LayersData\a" becomes "LayersData\a".
            if (absolutePath == null)
            {
                return string.Empty;
            }
            // absolutePath must start with the project's location followed by one separator. A
            // shorter string makes Remove throw ArgumentOutOfRangeException. A supplied projectInfo
            // is used, as for the absolute paths.
            return absolutePath.Remove(0, GetProjectFileSystemLocation().Length + 1);//+1 for '\'
        }

        private string GetProjectFileSystemLocation()
        {
            string fsLocation = null;
            // A supplied projectInfo takes priority over the application's current project.
            if (projectInfo == null)
            {
                if (application.CurrentProject == null)
                {
                    // With no project open, callers receive null. Every Path.Combine built on it
                    // then throws ArgumentNullException.
                    return null;
                }
                fsLocation = application.CurrentProject.FileSystemLocation;
            }
            else
            {
                fsLocation = projectInfo.FileSystemLocation;
            }
            return fsLocation;
        }

        public void RemoveAlignmentPluginData(ITileLayer tileLayer)
        {
            // Targets the tileset's "TestAfterAligning" folder in the VS2 layout. An unresolved
            // layer gives null, for which Directory.Exists reports false, so nothing is deleted.
            var tilesetPluginPath = GetTilesetSubDirPath(tileLayer, TilesetSubDirs.AligningPoints);

            if (Directory.Exists(tilesetPluginPath))
            {
                Directory.Delete(tilesetPluginPath, true);
            }
        }

        /// <summary>
        /// Removes plugin data for a tileset
        /// </summary>
        /// <param name="tileLayer"></param>
        public void RemoveAllTilesetPluginData(ITileLayer tileLayer)
        {
            // Uses the VS2 display-name folder and deletes it recursively, including every
            // subfolder and file.
            var tilesetPluginPath = GetTilesetPluginDataDirPath(tileLayer);

            if (Directory.Exists(tilesetPluginPath))
            {
                Directory.Delete(tilesetPluginPath, true);
            }
        }

        public void RemoveAllTilesetPluginDataNotUsedByAmira(ITileLayer tileLayer)
        {
            var tilesetPluginPath = GetTilesetPluginDataDirPath(tileLayer);

            if (Directory.Exists(tilesetPluginPath))
            {
                // These two folder names, "Processed" and "LiveTracking", are kept. The name
                // comparison below is ordinal and case-sensitive.
                var pathProcessed = subDirNamesVS2[TilesetSubDirs.Processed];
                var pathLiveTracking = subDirNamesVS2[TilesetSubDirs.TmpDeprecated];
                // Stays true only if no kept folder was found. That decides whether the tileset
                // folder itself can be removed.
                var deletedAll = true;
                foreach (var dir in Directory.GetDirectories(tilesetPluginPath))
                {
                    var name = Path.GetFileName(dir);
                    if (name != pathProcessed && name != pathLiveTracking)
                    {
                        Directory.Delete(dir, true);
                    }
                    else
                    {
                        deletedAll = false;
                    }
                }
                // Top-level files are always deleted, even when kept subfolders remain.
                var files = Directory.GetFiles(tilesetPluginPath);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
                // The tileset folder is removed only when every subfolder was deleted. Otherwise
                // it remains, holding just the kept folders.
                if (deletedAll)
                {
                    Directory.Delete(tilesetPluginPath, true);
                }
            }
        }

        private ITileLayer GetTileLayer(string tilesetName)
        {
            // Matches the display name exactly and case-sensitively. With duplicate names the
            // first layer in GetAllLayers order wins, and null is returned when none matches.
            return layersManagerService.GetAllLayers().OfType<ITileLayer>()
                .FirstOrDefault(t => t.DisplayName == tilesetName);
        }

        /// <summary>
        /// Arguments are X, Y, cut, channel, energy, extension. Y is written before X in the name.
        /// </summary>
        private const string FinalTileImageNameFormat = "Tile_y{1:000}_x{0:000}_c{3:0}_s{2:0000}_e{4:00}{5}";
        private const string FinalTileImageNameFormat_VS1 = "{0:000000}_{1:000000}_{2:000000}_{3:000000}{4}";
        /// <summary>
        /// This is the same pattern as the final format; only the extension passed by the caller
        /// differs.
        /// </summary>
        private const string FinalTileImageNameFormatMini = "Tile_y{1:000}_x{0:000}_c{3:0}_s{2:0000}_e{4:00}{5}";

        /// <summary>
        /// Arguments are X, Y, cut, written as Y_X_cut with a fixed ".info" extension.
        /// </summary>
        private const string InfoFileNameFormat = "{1:000}_{0:000}_{2:0000}.info";

        /// <summary>
        /// Combined with z in GetTileImagePath, this identifies cut and energy in LayersData names.
        /// </summary>
        private const string TilePluginInfoForCoreFormat = "s{0:0000}_e{1:00}";
        private const string ReferenceTileImageNameFormat = "reference_y{1:000}_x{0:000}_s{2:0000}{3}";
        private const string TestingTileImageNameFormat = "test_y{1:000}_x{0:000}_s{2:0000}_e{3:00}{4}";
        private const string OverviewImageNameFormat = "overview_s{0:0000}_e{1:00}_{2}{3}";
        private const string SnapshotImageNameFormat = "snapshot_s{0:0000}{1}";

        private const string AligningFinalImageNameFormat = "align_finaltest_{0:F0}eV{1}";
        private const string AligningImageNameFormat = "align_{0}_e{1:00}{2}";
        private const string AligningImageNameFormatWithPostfix = "align_{0}_e{1:00}_{2}{3}";
        private const string AligningImageNameFormatWithHfw = "align_{0}_{2:F0}um_e{1:00}{3}";

        private const string DebrisImageNameFormat = "s{0:0000}{3}";

        /// <summary>
        /// Extensions used by the name builders. Final images use ".tif" and all the others use
        /// ".jpg".
        /// </summary>
        public static class Ext
        {
            public static readonly string TestingImage = ".jpg";
            public static readonly string ReferenceImage = ".jpg";

            public static readonly string FinalImage = ".tif";
            public static readonly string FinalImageMini = ".jpg";
            public static readonly string Debris = ".jpg";
        }
    }
}
