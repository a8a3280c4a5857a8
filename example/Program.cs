/*
 * Runs the storage library once against the stub host and prints where each result went. It sets
 * up logging into a Logs folder inside the given project folder, then builds a one-tile layer and
 * the DataStorage around it. It stores an 8 by 6 colour gradient as a final tile and as a
 * reference tile, and reads the reference tile back. Last, it prints one spot-size conversion.
 * Messages from Logs.Jobs reach the host log only through the adapter's Report handler, so the
 * handler is attached before the first message. The program returns 1 when it does not get exactly
 * one argument, and 0 otherwise.
 */
using System;
using System.Drawing;
using System.IO;
using Maps.Common.Services.Logging;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Plugin.SEM.Infrastructure;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;
using Rendario.Imaging;

namespace Plugin.SEM.Infrastructure.Example
{
    /// <summary>
    /// A caller's use of the library, with the stand-ins in stubs/ doing the host's part.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe <project folder>: stores a tile and a reference tile in the project, logs to <project folder>/Logs");
                return 1;
            }

            // A relative argument is resolved against the current directory here, so every path
            // built from project below is absolute.
            var project = Path.GetFullPath(args[0]);
            var adapter = new MapsLoggingAdapter(new HostLog(Path.Combine(project, "Logs")));
            // An event handler only receives events raised after it is added, so this line must
            // come before the first Logs.Jobs call.
            Logs.Jobs.NewLoggingMessageArrived += adapter.Report;
            Logs.Jobs.Info("Example started in {0}", project);

            // ConfigurationProvider reads CurrentProject from this same application object when it
            // builds layer folders, so the project has to be set before the storage is created.
            var application = new ApplicationService { CurrentProject = new ProjectInfo(project) };
            var layers = new LayersManagerService();
            var layer = new TileLayer { DisplayName = "Example tiles", Columns = 1, Rows = 1 };
            // The layer goes into the manager because the tile below refers to it only by
            // TilesetGuid, and FindLayer looks it up in this list.
            layers.Layers.Add(layer);
            var storage = new DataStorage(new DataStorageSettings(application, new ConfigurationProvider(application), layers, new TileFileNamer()));

            var bitmap = new Bitmap(8, 6);
            for (var x = 0; x < bitmap.Width; x++)
            {
                for (var y = 0; y < bitmap.Height; y++)
                {
                    // Each channel stays within 0 to 255, which Color.FromArgb requires or it
                    // throws: the largest pixel, (7, 5), gives red 210, green 200 and blue 100. A
                    // wider or taller bitmap would push red or green past 255.
                    bitmap.SetPixel(x, y, Color.FromArgb(30 * x, 40 * y, 100));
                }
            }
            var image = new AdornedImage(bitmap);
            // Every index is zero, which means the first cut, the first energy and tile (0, 0) of
            // the single-tile grid.
            var tile = new TileInfo { CutIndex = 0, EnergyInfo = new EnergyInfo { EnergyIndex = 0 }, TileIndex = new Pair<int>(0, 0), TilesetGuid = layer.Guid };

            var finalPath = storage.StoreFinalTileImage(image, tile, 0);
            Logs.Jobs.Info("Stored final tile {0}", finalPath);
            Console.WriteLine("Final tile:      " + finalPath);
            var referencePath = storage.StoreReferenceTileImage(image, tile);
            Logs.Jobs.Info("Stored reference tile {0}", referencePath);
            Console.WriteLine("Reference tile:  " + referencePath);

            // The same TileInfo that stored the reference tile is used to find it again.
            var reloaded = storage.TryLoadReferenceTileImage(tile);
            Logs.Jobs.Info("Reloaded reference tile, {0} x {1} pixels", reloaded.Bitmap.Width, reloaded.Bitmap.Height);
            Console.WriteLine("Read back:       {0} x {1} pixels", reloaded.Bitmap.Width, reloaded.Bitmap.Height);

            var current = Conversions.ConvertSpotSizeToBeamCurrent(5);
            Logs.Jobs.Info("Spot size 5 gives {0}", Conversions.FormatCurrent(current));
            Console.WriteLine("Spot size 5:     " + Conversions.FormatCurrent(current));
            Console.WriteLine("Job log:         " + Path.Combine(project, "Logs", LogFiles.Jobs));
            return 0;
        }
    }
}
