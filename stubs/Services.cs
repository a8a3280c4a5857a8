// Stand-in for the host application's services, which cannot be had here: the current project,
// the layer list, the folder configuration, the tile file namer and the viewer's overlay objects,
// each as a plain class that works on what it is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rendario.Applications.Perseus.Base.Types;

namespace Maps.Plugins.Interfaces.Services
{
    public interface IApplicationService
    {
        IProjectInfo CurrentProject { get; }
    }

    public interface IConfigurationProvider
    {
        string GetPluginProjectFolder(string projectLocation, Guid pluginGuid);

        string GetTileLayerDataFolder(ITileLayer tileLayer);
    }

    public interface ILayersManagerService
    {
        ILayer FindLayer(Guid guid);

        IEnumerable<ILayer> GetAllLayers();
    }

    public interface IImageNameGenerator
    {
        string GetTileFilename(int row, int column, int z, int channel, int timeIndex, string pluginInfo, string extension);
    }

    public interface IViewerObjectsService
    {
        IEllipseViewerObject CreateEllipseOnTop(ILayer parentLayer);

        void DestroyEllipse(IEllipseViewerObject ellipse);

        ILabelViewerObject CreateLabelOnTop(ILayer parentLayer);

        void DestroyLabel(ILabelViewerObject label);
    }

    public interface IEllipseViewerObject
    {
        Position Position { get; set; }

        Pen Pen { get; set; }

        int ScreenWidth { get; set; }

        int ScreenHeight { get; set; }

        bool Visible { get; set; }

        bool StickWithParent { get; set; }
    }

    public interface ILabelViewerObject
    {
        Position Position { get; set; }

        Point ScreenDisplacement { get; set; }

        Font Font { get; set; }

        Brush Brush { get; set; }

        string Text { get; set; }

        bool Visible { get; set; }

        bool StickWithParent { get; set; }
    }

    public class ApplicationService : IApplicationService
    {
        public IProjectInfo CurrentProject { get; set; }
    }

    /// <summary>
    /// Plug-in folders are &lt;project&gt;\PluginData\&lt;plug-in Guid&gt;; a tile layer's data folder
    /// is &lt;current project&gt;\LayersData\&lt;layer name&gt;.
    /// </summary>
    public class ConfigurationProvider : IConfigurationProvider
    {
        private readonly IApplicationService application;

        public ConfigurationProvider(IApplicationService application)
        {
            this.application = application;
        }

        public string GetPluginProjectFolder(string projectLocation, Guid pluginGuid)
        {
            return Path.Combine(projectLocation, "PluginData", pluginGuid.ToString());
        }

        public string GetTileLayerDataFolder(ITileLayer tileLayer)
        {
            return Path.Combine(application.CurrentProject.FileSystemLocation, "LayersData", tileLayer.DisplayName);
        }
    }

    public class LayersManagerService : ILayersManagerService
    {
        public List<ILayer> Layers { get; } = new List<ILayer>();

        public ILayer FindLayer(Guid guid)
        {
            return Layers.FirstOrDefault(layer => layer.Guid == guid);
        }

        public IEnumerable<ILayer> GetAllLayers()
        {
            return Layers;
        }
    }

    public class TileFileNamer : IImageNameGenerator
    {
        public string GetTileFilename(int row, int column, int z, int channel, int timeIndex, string pluginInfo, string extension)
        {
            return $"tile_r{row:000}_c{column:000}_z{z:0000}_ch{channel}_t{timeIndex}_{pluginInfo}{extension}";
        }
    }

    /// <summary>
    /// Keeps the overlay objects that are shown, in the order they were created.
    /// </summary>
    public class ViewerObjectsService : IViewerObjectsService
    {
        public List<IEllipseViewerObject> Ellipses { get; } = new List<IEllipseViewerObject>();

        public List<ILabelViewerObject> Labels { get; } = new List<ILabelViewerObject>();

        public IEllipseViewerObject CreateEllipseOnTop(ILayer parentLayer)
        {
            var ellipse = new EllipseViewerObject();
            Ellipses.Add(ellipse);
            return ellipse;
        }

        public void DestroyEllipse(IEllipseViewerObject ellipse)
        {
            Ellipses.Remove(ellipse);
        }

        public ILabelViewerObject CreateLabelOnTop(ILayer parentLayer)
        {
            var label = new LabelViewerObject();
            Labels.Add(label);
            return label;
        }

        public void DestroyLabel(ILabelViewerObject label)
        {
            Labels.Remove(label);
        }
    }

    public class EllipseViewerObject : IEllipseViewerObject
    {
        public Position Position { get; set; }

        public Pen Pen { get; set; }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        public bool Visible { get; set; }

        public bool StickWithParent { get; set; }
    }

    public class LabelViewerObject : ILabelViewerObject
    {
        public Position Position { get; set; }

        public Point ScreenDisplacement { get; set; }

        public Font Font { get; set; }

        public Brush Brush { get; set; }

        public string Text { get; set; }

        public bool Visible { get; set; }

        public bool StickWithParent { get; set; }
    }
}
