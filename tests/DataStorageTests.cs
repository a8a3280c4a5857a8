/*
 * Tests DataStorage, built over the settings of a StorageHost, by storing one generated image
 * through each Store method. Each test checks the returned path against the settings' path
 * builders and compares the pixels it reads back. xUnit builds a new instance for every test, so
 * each test gets a fresh host and storage, and Dispose releases the host afterwards. The tests
 * cover which sub-directory each kind of image goes to, how an offset picks the cut to load, that
 * a missing file loads as null, and that a write that keeps failing throws.
 */
using System;
using System.IO;
using Common.SimpleImageProcessing;
using Plugin.SEM.Datastructures.Enums;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public sealed class DataStorageTests : IDisposable
    {
        private readonly StorageHost host = new StorageHost();
        private readonly DataStorage storage;

        public DataStorageTests()
        {
            // The storage takes only the host's settings, so every path it writes can be predicted
            // from those same settings in the asserts.
            storage = new DataStorage(host.Settings);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void StoredImagesAreWrittenAndReadBack()
        {
            var image = StorageHost.MakeImage();
            var tile = host.Tile;

            var finalPath = storage.StoreFinalTileImage(image, tile, 1);
            var referencePath = storage.StoreReferenceTileImage(image, tile);

            // The final tile image goes to the Processed sub-directory, built from the same name
            // and indices that the other asserts use for the host's tile.
            Assert.Equal(host.Settings.GetTileImagePath("Tiles A", TilesetSubDirs.Processed, 2, 1, 3, 1, 4, 5), finalPath);
            // The final image must come back with no pixel difference (tolerance 0), while the
            // reference loads below allow a tolerance of 8.
            StorageHost.AssertSamePixels(image, ImageIO.Load(finalPath), 0);
            StorageHost.AssertSamePixels(image, storage.TryLoadReferenceTileImage(tile), 8);
        }

        [Fact]
        public void EveryStoreWritesWhereTheSettingsSay()
        {
            var image = StorageHost.MakeImage();
            var tile = host.Tile;
            var settings = host.Settings;

            // GetImagePath returns an array of candidate paths, so the single returned path is
            // wrapped in an array to compare equal to it.
            Assert.Equal(settings.GetImagePath("Tiles A", TilesetSubDirs.VsMini, 2, 1, 3, 1, 4, 5), new[] { storage.StoreFinalTileImageMini(image, tile, 1) });
            // Reference and testing tile images share the BaseOrigin path, so both calls must
            // return that same single path.
            Assert.Equal(settings.GetImagePath("Tiles A", TilesetSubDirs.BaseOrigin, 2, 1, 3, 1, 4, 5),
                new[] { storage.StoreReferenceTileImage(image, tile), storage.StoreTestingTileImage(image, tile) });
            // All three overview kinds resolve to the ToBeDeprecated3 path, one entry per call, in
            // the call order shown.
            Assert.Equal(settings.GetImagePath("Tiles A", TilesetSubDirs.ToBeDeprecated3, 2, 1, 3, 1, 4, 5),
                new[] { storage.StoreTestingOverviewImage(image, tile), storage.StoreSecondOverviewImage(image, tile), storage.StoreReferenceOverviewImage(image, tile) });
            var snapshot = storage.StoreSnapshotImage(image, 2);
            // The snapshot index is zero-padded to four digits in the file name, so 2 becomes
            // "snapshot_s0002.tif".
            Assert.Equal(Path.Combine(settings.GetSnapshotPath(), "snapshot_s0002.tif"), snapshot);
            // Checking existence on disk shows the overview stores really wrote files and did not
            // only compute paths.
            foreach (var path in settings.GetImagePath("Tiles A", TilesetSubDirs.ToBeDeprecated3, 2, 1, 3, 1, 4, 5))
            {
                Assert.True(File.Exists(path), path);
            }
            Assert.True(File.Exists(snapshot));

            var align = settings.GetTilesetSubDirPath("Tiles A", TilesetSubDirs.BaseAligned);
            // Aligning images go to the BaseAligned folder of the tileset. A numeric last argument
            // adds a rounded micrometre part (12.6 gives "13um"), and a string argument is
            // appended as a suffix.
            Assert.Equal(Path.Combine(align, "align_p_13um_e02.jpg"), storage.StoreAligningImage(image, "p", "Tiles A", 1, 12.6));
            Assert.Equal(Path.Combine(align, "align_p_e02_post.jpg"), storage.StoreAligningImage(image, "p", "Tiles A", 1, "post"));
            Assert.Equal(Path.Combine(align, "align_p_e02.jpg"), storage.StoreAligningImage(image, "p", "Tiles A", 1));
            // Each load must use the same number or suffix as its store to find that file.
            StorageHost.AssertSamePixels(image, storage.LoadAligningImage("p", "Tiles A", 1, 12.6), 8);
            StorageHost.AssertSamePixels(image, storage.LoadAligningImage("p", "Tiles A", 1, "post"), 8);
            StorageHost.AssertSamePixels(image, storage.LoadAligningImage("p", "Tiles A", 1), 8);
        }

        [Fact]
        public void LoadingWithAnOffsetReadsAnotherCutAndAMissingFileGivesNull()
        {
            var image = StorageHost.MakeImage();
            var tile = host.Tile;
            storage.StoreReferenceTileImage(image, tile);
            storage.StoreReferenceOverviewImage(image, tile);

            // At the tile's starting cut, an offset of -1 points to a cut with no stored file, so
            // the load returns null rather than throwing.
            Assert.Null(storage.TryLoadReferenceTileImage(tile, -1));
            // With no offset, the overview load acts like an offset of -1 here: it finds nothing
            // now but finds the image once CutIndex is 3. An explicit 0 finds the image at once.
            Assert.Null(storage.TryLoadReferenceOverviewImage(tile));
            StorageHost.AssertSamePixels(image, storage.TryLoadReferenceOverviewImage(tile, 0), 8);
            tile.CutIndex = 3;
            StorageHost.AssertSamePixels(image, storage.TryLoadReferenceTileImage(tile, -1), 8);
            StorageHost.AssertSamePixels(image, storage.TryLoadReferenceOverviewImage(tile), 8);
            // Aligning files that were never stored load as null, both with and without a depth.
            Assert.Null(storage.LoadAligningImage("q", "Tiles A", 1));
            Assert.Null(storage.LoadAligningImage("q", "Tiles A", 1, 5.0));
        }

        [Fact]
        public void AWriteThatFailsOnEveryTryThrowsInsteadOfGivingThePath()
        {
            // A directory created at the exact target file path makes every write attempt fail.
            Directory.CreateDirectory(host.Settings.GetImagePath("Tiles A", TilesetSubDirs.BaseOrigin, 2, 1, 3, 1, 4, 5)[0]);

            // When every attempt fails, the store must throw an IOException rather than return a
            // path to a file that does not exist.
            Assert.Throws<IOException>(() => storage.StoreReferenceTileImage(StorageHost.MakeImage(), host.Tile));
        }
    }
}
