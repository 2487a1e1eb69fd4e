/*
 * Builds the sculpting menu commands for a drawing container. One opens the sculpting window,
 * bound to a new view model over the container's scene. The other removes the scene's highlights
 * that are both enabled and blue, then asks for a redraw. Both commands are limited to the ThreeD
 * licensed feature, and each call returns a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Sculpting
{
    public static class Menu
    {
        public static IEnumerable<IMeltavexCommand> GetAllCommands()
        {
            List<IMeltavexCommand> result = new List<IMeltavexCommand>();

            result.Add(new DrawingContainerCommand("SculptingTool", new[] { Strings.MenuItemSculpting })
            {
                LicenseRestrictions = LicensedFeature.ThreeD,
                Fusion = false,
                Quality = CodeQuality.Release,
                Execute = drawingContainer =>
                {
                    // The view model lives exactly as long as the window, because it is disposed
                    // when the window closes, which disposes its undo/redo manager.
                    var window = new ThreeDSculpting();
                    var vm = new SculptingViewModel(drawingContainer.Scene, Strings.ThreeDSculpting);
                    window.DataContext = vm;
                    window.Closed += (s, e) => { vm.Dispose(); };
                    drawingContainer.TrackDialog(window, DialogPositioning.None);
                }
            });

            result.Add(new DrawingContainerCommand("ResetSculpting", new[] { Strings.ResetSculpting })
            {
                // The reset command shows as disabled when no highlight is both enabled and blue,
                // for example right after a reset has run.
                LicenseRestrictions = LicensedFeature.ThreeD,
                Fusion = false,
                GetAppearance = drawingContainer => drawingContainer.Scene.Highlights.Count(h => h.Enabled && h.Color == HighlightColor.Blue) <= 0 ? CommandAppearance.Disabled : CommandAppearance.None,
                Execute = drawingContainer =>
                {
                    // ToArray takes a snapshot, so removing from Highlights does not change the
                    // sequence being enumerated; disabled or non-blue highlights are kept.
                    foreach (var highlight in drawingContainer.Scene.Highlights.Where(h => h.Enabled && h.Color == HighlightColor.Blue).ToArray())
                    {
                        drawingContainer.Scene.Highlights.Remove(highlight);
                    }
                    // One change signal after all removals asks for a redraw from the image stage,
                    // rather than one per removed highlight.
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            return result;
        }
    }
}
