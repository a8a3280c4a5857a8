/*
 * Sets up a test project in a new temporary folder and registers one tile layer with a layers
 * service. It then builds DataStorageSettings from the application, configuration, layers and
 * file-namer objects. Tile gives a fixed tile address on that layer, MakeImage and
 * AssertSamePixels make and compare small gray images for tests that write and read files, and
 * Dispose removes the folder.
 */
using System;
using System.Drawing;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;
using Rendario.Imaging;

namespace Plugin.SEM.Infrastructure.Tests
{
    /// <summary>
    /// A project in a temporary folder with one tile layer, "Tiles A", as the host would hand them in.
    /// </summary>
    public sealed class StorageHost : IDisposable
    {
        public readonly TempFolder Folder = new TempFolder();
        public readonly TileLayer Layer = new TileLayer { DisplayName = "Tiles A" };
        public readonly DataStorageSettings Settings;

        public StorageHost()
        {
            // Field initializers run before this body, so Folder.Path already exists when the
            // project is created on it.
            var application = new ApplicationService { CurrentProject = new ProjectInfo(Folder.Path) };
            var layers = new LayersManagerService();
            layers.Layers.Add(Layer);
            Settings = new DataStorageSettings(application, new ConfigurationProvider(application), layers, new TileFileNamer());
        }

        public string Project => Folder.Path;

        /// <summary>
        /// Cut 2, energy 1, tile x 4, y 5 of the layer.
        /// </summary>
        public TileInfo Tile => new TileInfo
        {
            CutIndex = 2,
            EnergyInfo = new EnergyInfo { EnergyIndex = 1 },
            TileIndex = new Pair<int>(4, 5),
            TilesetGuid = Layer.Guid
        };

        /// <summary>
        /// A small gray gradient, so that JPEG keeps it within a few levels.
        /// </summary>
        public static AdornedImage MakeImage(int width = 4, int height = 3)
        {
            var bitmap = new Bitmap(width, height);
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    // Level rises 40 per column and 20 per row; the default 4x3 image peaks at
                    // 40*3+20*2=160, and larger sizes must keep this within 0 to 255 or FromArgb
                    // throws.
                    var level = 40 * x + 20 * y;
                    bitmap.SetPixel(x, y, Color.FromArgb(level, level, level));
                }
            }
            return new AdornedImage(bitmap);
        }

        public static void AssertSamePixels(AdornedImage expected, AdornedImage actual, int tolerance)
        {
            // The sizes are checked first, so GetPixel below stays inside both bitmaps.
            Xunit.Assert.Equal(expected.Bitmap.Size, actual.Bitmap.Size);
            for (var x = 0; x < expected.Bitmap.Width; x++)
            {
                for (var y = 0; y < expected.Bitmap.Height; y++)
                {
                    // Only green is compared because each pixel is gray with R=G=B; the difference
                    // must lie within plus or minus tolerance.
                    Xunit.Assert.InRange(actual.Bitmap.GetPixel(x, y).G - expected.Bitmap.GetPixel(x, y).G, -tolerance, tolerance);
                }
            }
        }

        public void Dispose()
        {
            // Deletes the folder recursively, with everything written under the project.
            Folder.Dispose();
        }
    }
}
