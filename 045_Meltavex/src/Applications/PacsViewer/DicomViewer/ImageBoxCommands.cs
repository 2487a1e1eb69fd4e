namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Command codes an image box reads in PerformOperation (ImageBoxCommand.Command).
    /// The numbers given are the ones callers pass bare: 0 zoom none, 1 format chooser,
    /// 2 window level (two bools), 3 cross-localize (one image, null for none), 4 reload,
    /// 5 select the active image, 7 image layout, 10 sync with a series, 12 zoom to fit,
    /// 13 zoom to fill; the others have the numbers of PacsViewer's Commands of the same jobs.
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
        SelectActiveChild = 5,
        SelectFromLastSelectedChild,
        ChangeItemLayout,
        ShowContextMenu,
        SubtractReference,
        ToggleActiveSelected = 11,
        SendOrBurn = 14,
        // CommandProcessor's selection commands send these names, TiledImageBox reads the ones above.
        SelectImage = SelectActiveChild,
        SelectToggleImage = ToggleActiveSelected,
        SelectFromLastSelectedImage = SelectFromLastSelectedChild
    }
}
