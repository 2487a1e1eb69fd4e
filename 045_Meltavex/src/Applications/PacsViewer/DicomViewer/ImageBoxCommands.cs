namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Command codes an image box reads in PerformOperation (ImageBoxCommand.Command).
    /// The numbers given are the ones callers pass bare: 0 zoom none, 1 format chooser,
    /// 2 window level (two bools), 3 cross-localize (one image, null for none), 4 reload,
    /// 10 sync with a series, 12 zoom to fit, 13 zoom to fill. No caller documents the
    /// number of the other commands; they follow after the documented ones.
    /// </summary>
    public enum ImageBoxCommands : uint
    {
        ZoomImagesOriginal = 0,
        ChooseItemLayout = 1,
        SetImageWindowLevel = 2,
        CrossLocalize = 3,
        ReloadImages = 4,
        SyncSeries = 10,
        ZoomImagesTiled = 12,
        ZoomImagesFill = 13,
        SelectActiveChild,
        SelectFromLastSelectedChild,
        ChangeItemLayout,
        ShowContextMenu,
        SubtractReference,
        ToggleActiveSelected,
        SendOrBurn,
        // CommandProcessor's selection commands send these names, TiledImageBox reads the ones above.
        SelectImage = SelectActiveChild,
        SelectToggleImage = ToggleActiveSelected,
        SelectFromLastSelectedImage = SelectFromLastSelectedChild
    }
}
