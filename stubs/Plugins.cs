// Stand-in for the host application's plug-in interfaces, which cannot be had here: layers, tile
// layers, tile-set templates and projects, with plain classes that hold what they are given.
using System;
using System.Collections.Generic;
using Rendario.Applications.Perseus.Base.Types;

namespace Maps.Plugins.Interfaces
{
    public interface ILayer
    {
        Guid Guid { get; }

        string DisplayName { get; }
    }

    public interface ITileLayer : ILayer
    {
        double HorizontalOverlap { get; }

        double VerticalOverlap { get; }

        uint Columns { get; }

        uint Rows { get; }

        Length TileHfw { get; }

        int TilePixelWidth { get; }

        int TilePixelHeight { get; }

        PixelFormat PixelFormat { get; }

        /// <summary>
        /// The acquired planes, keyed by slice index.
        /// </summary>
        IDictionary<int, object> PlaneInfos { get; }
    }

    public interface ITileSetTemplate
    {
        object PluginParametersObject { get; }
    }

    public interface IProjectInfo
    {
        string FileSystemLocation { get; }
    }

    public class PixelFormat
    {
        public PixelFormat(int bitsPerPixel)
        {
            BitsPerPixel = bitsPerPixel;
        }

        public int BitsPerPixel { get; }
    }

    public class TileLayer : ITileLayer
    {
        public Guid Guid { get; set; } = Guid.NewGuid();

        public string DisplayName { get; set; }

        public double HorizontalOverlap { get; set; }

        public double VerticalOverlap { get; set; }

        public uint Columns { get; set; }

        public uint Rows { get; set; }

        public Length TileHfw { get; set; }

        public int TilePixelWidth { get; set; }

        public int TilePixelHeight { get; set; }

        public PixelFormat PixelFormat { get; set; } = new PixelFormat(8);

        public IDictionary<int, object> PlaneInfos { get; set; } = new Dictionary<int, object>();
    }

    public class TileSetTemplate : ITileSetTemplate
    {
        public object PluginParametersObject { get; set; }
    }

    public class ProjectInfo : IProjectInfo
    {
        public ProjectInfo(string fileSystemLocation)
        {
            FileSystemLocation = fileSystemLocation;
        }

        public string FileSystemLocation { get; }
    }
}
