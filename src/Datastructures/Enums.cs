namespace Plugin.SEM.Datastructures.Enums
{
    /// <summary>
    /// The subfolders of a tileset; DataStorageSettings maps each to its folder name per version.
    /// </summary>
    public enum TilesetSubDirs
    {
        LayerRoot,
        Acquired,
        VsMini,
        TmpDeprecated,
        VsCutInfo,
        Registered,
        Deconvolved,
        Processed,
        BaseOrigin,
        ToBeDeprecated3,
        BaseAligned,
        AligningPoints,
        Debris
    }

    /// <summary>
    /// The folder layout a tileset was stored with.
    /// </summary>
    public enum VsVersion
    {
        VS1,
        VS2,
        Amira
    }
}
