/*
 * Builds the program's catalogue of static menu commands, most of them DrawingContainerCommand
 * objects that pair an identifier and menu path strings with an Execute lambda and, where state
 * matters, a GetAppearance lambda returning CommandAppearance flags such as Checked, Hidden or
 * Disabled. GetAllStaticCommands appends commands in source order and pulls in sets from other
 * classes at fixed points. It calls GetStaticColorCommands three times to get one colour-map menu
 * for the main volume and one for each of two fusion layers. The lambdas take the container as a
 * parameter and change state on it, mostly firing a ChangeSignal afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;
using Meltavex.PACS.Graphics.Drawing.Modules.AtlasCreator;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.PACS.Graphics.Drawing.Modules.Colorize;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views;
using Meltavex.PACS.Graphics.Drawing.Modules.Rendering;
using Meltavex.PACS.Graphics.Drawing.Modules.Sculpting;
using Meltavex.PACS.Graphics.Drawing.Sessions;
using Meltavex.PACS.Graphics.Drawing.Settings;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Has no fields. The lambdas built here receive the container as a parameter instead of
    /// capturing one, so one command object can be run against whichever DrawingContainer3D or
    /// LayoutPanel the caller passes in.
    /// </summary>
    public static class StaticCommands
    {
        /// <summary>
        /// Each call builds a new list of new command objects and returns it as IEnumerable. The
        /// position of each Add below decides where that command sits in the returned sequence, and
        /// imported sets are spliced in at their call sites.
        /// </summary>
        static public IEnumerable<IMeltavexCommand> GetAllStaticCommands()
        {
            List<IMeltavexCommand> commands = new List<IMeltavexCommand>();
            // Layout panel, fusion layout and switchable container commands come first, ahead of
            // everything defined in this method.
            commands.AddRange(LayoutPanel.GetCommands());
            commands.AddRange(LayoutPanelFusion.GetFusionCommands());
            commands.AddRange(SwitchableContainer.GetCommands());

            // Holds the command most recently built. The DrawType loop further down depends on
            // this, because it adds a bare command first and then attaches GetAppearance and
            // Execute through this variable.
            DrawingContainerCommand cmd;


            // Toggles the cross-localize plane overlay. The check mark comes from the same
            // AnnotationSettings flag that Execute flips, so the menu state needs no separate
            // bookkeeping.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemCrossLocalizePlanes", Strings.MenuItemCrossLocalizePlanes)
            {
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.CrossLocalizeVisible ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.Scene.AnnotationSettings.CrossLocalizeVisible = !drawingContainer.Scene.AnnotationSettings.CrossLocalizeVisible;
                    // Fired after the flag changes, with the container as the first argument, so
                    // that listeners on the scene see the new setting.
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });

            // Turns the PointCrossLocalize left-click mode on or off. LeftClickMode holds one
            // value, so turning this on replaces any other mode. Turning it off sets None, not the
            // earlier mode. Example: mode X, click, PointCrossLocalize, click again, None rather
            // than X.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemPointCrossLocalize", Strings.MenuItemPointCrossLocalize)
            {
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The mode is compared before it is written. That makes a single command act
                    // as a toggle instead of needing separate on and off entries.
                    if (drawingContainer.Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize)
                    {
                        drawingContainer.Scene.AnnotationSettings.LeftClickMode = LeftClickMode.None;
                    }
                    else
                    {
                        drawingContainer.Scene.AnnotationSettings.LeftClickMode = LeftClickMode.PointCrossLocalize;
                    }
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });

            // Toggles the clipping-plane overlay. Fusion and LicenseRestrictions are plain
            // property values for whoever shows the command; neither lambda reads them.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemClippingPlanes", Strings.MenuItemClippingPlanes)
            {
                Fusion = false,
                LicenseRestrictions = LicensedFeature.ThreeD,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.ClippingPlaneVisible ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.Scene.AnnotationSettings.ClippingPlaneVisible = !drawingContainer.Scene.AnnotationSettings.ClippingPlaneVisible;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });


            // Captures one image of the container, then plays the capture animation.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemCaptureImage", Strings.MenuItemCaptureImage)
            {
                Group = "CAPTURE",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The user's current layer mask is saved and replaced with Image, Annotation
                    // and Tool for the capture, so other layers, such as the Demographic bit that
                    // MenuItemLabels toggles, are left out of the captured image.
                    var saveDrawTypes = drawingContainer.Scene.AnnotationSettings.DrawTypes;
                    drawingContainer.Scene.AnnotationSettings.DrawTypes = DrawType.Image | DrawType.Annotation | DrawType.Tool;
                    drawingContainer.CaptureSingleImage(false, false, "");
                    drawingContainer.ShowCaptureAnimation();
                    // Must stay after CaptureSingleImage. If it ran earlier, the capture would use
                    // the user's own layer mask instead of the forced one.
                    drawingContainer.Scene.AnnotationSettings.DrawTypes = saveDrawTypes;
                }
            });

            // Opens the capture-series window as a modeless dialog.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemCaptureSeries", Strings.MenuItemCaptureSeries)
            {
                Group = "CAPTURE",
                GetAppearance = (dc) => {
                    // The command is hidden in the CurvedMPR and CrossCurve fixed views and shown
                    // unchanged in every other view.
                    return ((dc.FixedView != FixedView.CurvedMPR) && (dc.FixedView != FixedView.CrossCurve))
                        ? CommandAppearance.None
                        : CommandAppearance.Hidden;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    Modules.CaptureSeries captureSeries = new Modules.CaptureSeries(drawingContainer, drawingContainer.GraphicsProvider);
                    // CalculateChanges runs before the window is tracked and shown, so its results
                    // are ready before the window first appears.
                    captureSeries.CalculateChanges();
                    drawingContainer.TrackDialog(captureSeries, DialogPositioning.None);
                    // The window is a WPF window shown from a Windows Forms host. This interop
                    // call lets it receive keyboard input while modeless.
                    ElementHost.EnableModelessKeyboardInterop(captureSeries);
                    captureSeries.Show();
                }
            });


            // A LayoutPanelCommand, so Execute receives the LayoutPanel instead of a drawing
            // container. It opens the sessions manager for the whole panel.
            commands.Add(new LayoutPanelCommand("MANAGE_SESSIONS", Strings.Annotation, Strings.Sessions)
            {
                Group = "SESSIONS",
                Quality = CodeQuality.Release,
                Execute = (LayoutPanel layoutPanel) =>
                {
                    SessionsView sessionView = new Sessions.SessionsView();
                    sessionView.DataContext = new SessionsViewModel(layoutPanel);
                    // Registered with the panel's dialog tracker before ShowDialog. ShowDialog
                    // blocks until the modal window closes, so registering afterwards would come
                    // too late.
                    layoutPanel.DialogTracker.AddDialog(sessionView, DialogPositioning.None, null);
                    sessionView.ShowDialog();
                }
            });

            // Starts a length measurement. Like the other MEASURE items, the new model goes into
            // the active session's children, not directly into Scene.Children.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemMeasureLine", Strings.Annotation, Strings.MenuItemMeasureLine)
            {
                Group = "MEASURE",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var measure = new LineModel();
                    measure.DisplayLength = true;
                    drawingContainer.Scene.ActiveSession.Children.Add(measure);
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("MenuItemSphereVOI", Strings.Annotation, Strings.MenuItemSphereVOI)
            {
                Group="MEASURE",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // A sphere with DisplayVOI set. The identity transform places it directly in
                    // its parent's space, with no planar reference transform.
                    var item = new Sphere()
                    {
                        DisplayVOI = true,
                        ToParentTransform = Matrix.Identity
                    };
                    drawingContainer.Scene.ActiveSession.Children.Add(item);
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("MenuItemVolumeMeasurement", Strings.Annotation, Strings.MenuItemVolumeMeasurement)
            {
                Group = "MEASURE",
                Execute = (DrawingContainer3D drawingContainer) =>
                {                   
                    // Freehand volume measurement, also placed in the active session with an
                    // identity transform.
                    var item = new FreehandVolume();
                    item.ToParentTransform = Matrix.Identity;
                    drawingContainer.Scene.ActiveSession.Children.Add(item);     
                }
            });
            
            // From here on, most annotation commands follow the same pattern: create the model,
            // set its transform, add it to a parent, then subscribe the scene's
            // AnnotationSelected_EventHandler so that clicking the annotation selects it.
            commands.Add(cmd = new DrawingContainerCommand("AnnotationArrow", Strings.Annotation, Strings.Arrow)
            {
                Quality = CodeQuality.Release,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new Arrow();
                    annotation.ToParentTransform = Matrix.Identity;
                    drawingContainer.Scene.ActiveSession.Children.Add(annotation);
                    // Subscribed after the Add. This and the plain Line annotation are the
                    // annotation commands here that both go into ActiveSession and receive the
                    // click-selection handler.
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                }
            });
            // A plain line with no transform assigned, so it keeps whatever ToParentTransform the
            // LineModel constructor gives it.
            commands.Add(cmd = new DrawingContainerCommand("AnnotationLine", Strings.Annotation, Strings.Line)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new LineModel();
                    drawingContainer.Scene.ActiveSession.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });
            commands.Add(cmd = new DrawingContainerCommand("AnnotationThickLine", Strings.Annotation, Strings.ThickLine)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new ThickLineModel(false);  // This needs to live at the scene level, since the scene's modifier controls the mouse pointer identifier.
                    drawingContainer.Scene.Children.Add(annotation);
                    // KeepOnScreenContainer is given the container that issued the command. The
                    // thick line is tied to that view, not to whichever view is active later.
                    annotation.KeepOnScreenContainer = drawingContainer;
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });
            commands.Add(cmd = new DrawingContainerCommand("AnnotationCalcAngle", Strings.Annotation, Strings.CalculateAngle)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new AngleModel();  // This needs to live at the scene level, since the scene's modifier controls the mouse pointer identifier.
                    // GetPlanarReferenceTransform is used by the planar annotations: angle, arc,
                    // circle, ellipse, rectangle, polygon, freehand, closed curve and snap-edge
                    // freehand. The volume-space items instead get Matrix.Identity.
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationArc", Strings.Annotation, Strings.Arc)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new ArcModel();  // This needs to live at the scene level, since the scene's modifier controls the mouse pointer identifier.
                    // Arc uses the same planar transform and scene-level parent as the angle
                    // annotation just above.
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationCircle", Strings.Annotation, Strings.Circle)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // Circle, ellipse and rectangle below differ only in the model type they
                    // create.
                    var annotation = new CircleModel();
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationEllipse", Strings.Annotation, Strings.Ellipse)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new EllipseModel();
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationRectangle", Strings.Annotation, Strings.Rectangle)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new RectangleModel2D();
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationSphere", Strings.Annotation, Strings.Sphere)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // This debug-quality sphere matches the MEASURE sphere, but without
                    // DisplayVOI.
                    var annotation = new Sphere();
                    annotation.ToParentTransform = Matrix.Identity;
                    drawingContainer.Scene.ActiveSession.Children.Add(annotation);
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationPloygon", Strings.Annotation, Strings.Polygon)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The polygon uses the 2D model with the planar reference transform.
                    var annotation = new PolygonModel2D();
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationFreehand", Strings.Annotation, Strings.Freehand)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The freehand outline also uses the planar reference transform.
                    var annotation = new FreehandModel();
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationCurve", Strings.Annotation, Strings.Curve)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // Unlike the other planar curves, the open curve uses Matrix.Identity rather
                    // than the planar transform, and it is coloured cyan.
                    var annotation = new FreehandPath();
                    annotation.ToParentTransform = Matrix.Identity;
                    annotation.Color = PixelValue.Cyan;
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationCurveLoop", Strings.Annotation, Strings.CurveLoop)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new Spline2DModel();
                    // Setting Closed on the spline turns the curve into a loop. The last point
                    // joins the first, which is what separates this command from the open curve
                    // above.
                    annotation.Spline.Closed = true;
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    annotation.Color = PixelValue.Cyan;
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    
                }
            });

            
            // Snap-to-edge freehand. The model is added to the scene and wired for click selection
            // before InitSnapEdge runs.
            commands.Add(cmd = new DrawingContainerCommand("AnnotatoinSnapEdgeFree", Strings.Annotation, Strings.SnapEdgeFreehand)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new IntelligentFreehand(false);
                    annotation.ToParentTransform = drawingContainer.GetPlanarReferenceTransform();
                    annotation.Color = PixelValue.Cyan;
                    drawingContainer.Scene.Children.Add(annotation);
                    annotation.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    try
                    {
                        // If InitSnapEdge throws, for any reason, the catch undoes the add. The
                        // model is marked finished and removed from its parent, so no
                        // half-initialised annotation stays in the scene.
                        annotation.InitSnapEdge(drawingContainer);
                    }
                    catch (Exception)
                    {
                        annotation.ModelFinished = true;
                        annotation.RemoveFromParent();
                    }
                }
            });
            
            commands.Add(cmd = new DrawingContainerCommand("AnnotationSnapEdgeVolume", Strings.Annotation, Strings.SnapEdgeVolume)
            {
                Quality = CodeQuality.Beta,
 
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // DrawMode is set in the initialiser, so the volume measure begins drawing as
                    // soon as it joins the scene. It gets no click-selection handler.
                    var annotation = new IntelligentVolumeMeasure() { DrawMode = true };
                    annotation.ToParentTransform = Matrix.Identity;
                    drawingContainer.Scene.Children.Add(annotation);
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("MenuItemAnnotationSphereContrastEnhanced", Strings.Annotation, Strings.MenuItemAnnotationSphereContrastEnhanced)
            {
                Quality = CodeQuality.Beta,
                                
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // Added at scene level with an identity transform and no selection handler.
                    var sphere = new Sphere_DCEMRI();
                    sphere.ToParentTransform = Matrix.Identity;                    
                    drawingContainer.Scene.Children.Add(sphere);
                   
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("AnnotationExtendableCurve", Strings.Annotation, Strings.ExtendableCurve)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The extendable curve joins the scene before its colour, transform and
                    // textures are set, so LoadTextures runs once the model already has a parent.
                    var curveExt = new FreeHandExtendable();
                    drawingContainer.Scene.Children.Add(curveExt);
                    curveExt.Color = PixelValue.Magenta;
                    curveExt.ToParentTransform = Matrix.Identity;
                    curveExt.LoadTextures();
                    curveExt.AnnotationSelectedByClick += drawingContainer.Scene.AnnotationSelected_EventHandler;
                    // The Removing handler captures both the model and the issuing container. On
                    // removal it restores that container's mouse bindings first and then disposes
                    // the model. Keep that order, since Dispose comes last.
                    curveExt.Removing += (object sender, EventArgs args) =>
                        {
                            curveExt.RestoreMouseBindings(drawingContainer);
                            curveExt.Dispose();
                        };
                   
                }
            });

            // Threshold is added to the scene with no transform, no selection handler, and no
            // local variable kept as cmd.
            commands.Add(new DrawingContainerCommand("AnnotationThreshold", Strings.Annotation, Strings.Threshold)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var annotation = new Threshold();  
                    drawingContainer.Scene.Children.Add(annotation);
                    
                }
            });

            // Sculpting commands are spliced in at this point in the sequence.
            commands.AddRange(Modules.Sculpting.Menu.GetAllCommands());

            // Opens the highlight editor as a modeless window.
            commands.Add(cmd = new DrawingContainerCommand("HighlightEditor", Strings.EditHighlights)
            {
                LicenseRestrictions = Drawing.LicensedFeature.ThreeD,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    HighlightView highlightView = new HighlightView();
                    // The view model gets the scene and uses the container's ActiveLayer as its
                    // default presentation. That ties the editor to the layer active when it
                    // opened.
                    HighlightViewModel vm = new HighlightViewModel() { Scene = drawingContainer.Scene, DefaultPresentationId = drawingContainer.ActiveLayer };
                    highlightView.DataContext = vm;
                    // The view model is disposed when the window closes, so a new editor built by
                    // the next Execute starts with a fresh view model.
                    highlightView.Closed += (s, e) => {vm.Dispose(); };
                    drawingContainer.TrackDialog(highlightView, DialogPositioning.None);
                    highlightView.Show();
                }
            });


            // Finds vessels, or reopens the tools of a finder that already exists.
            commands.Add(cmd = new DrawingContainerCommand("FindVessels", Strings.FindVessels)
            {
                LicenseRestrictions = LicensedFeature.Vessels,
                Fusion = false,
                Execute = (DrawingContainer3D drawingContainer) =>
                {

                    // The search for existing finders runs before the modality check. Its result
                    // is only used after the check passes.
                    var vesselFinders = drawingContainer.Scene.GetAllDecendantsOfType<VesselFinder>();

                    var img = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>();
                    // Modality comes from the first Image3DModel found in the scene and is
                    // upper-cased before comparison, so "ct" and "Ct" both pass. Any other value
                    // shows the message and stops the command.
                    if (img[0].PixelRegion.PixelInfo.Modality.ToUpper() != "CT")
                    {
                        MessageBox.Show("This functionality works for CT Scans ONLY");
                        return;
                    }

                    // With no finder yet, one is created, bound to the current series, added to
                    // the active session, signalled and shown. Otherwise the first existing
                    // finder's tools are shown again, so repeated clicks do not stack finders.
                    if (vesselFinders.Count() == 0)
                    {
                        var vf = new VesselFinder();
                        vf.SeriesGuid = drawingContainer.Scene.CurrentSeriesID;
                        vf.ToParentTransform = Matrix.Identity;
                        drawingContainer.Scene.ActiveSession.Children.Add(vf);

                        // The new finder's own ChangeSignal is fired, not the scene's, before its
                        // tools appear.
                        vf.ChangeSignal.Fire(drawingContainer, false);
                        vf.ShowTools(drawingContainer.ParentForm, drawingContainer, drawingContainer);
                    }
                    else
                    {
                        vesselFinders.First().ShowTools(drawingContainer.ParentForm, drawingContainer, drawingContainer);
                    }
                }
            });


            // Shows analysis for the first VesselPerimeter in the scene, after the same CT-only
            // check used by FindVessels.
            commands.Add(cmd = new DrawingContainerCommand("AnalyzeVessels", Strings.AnalyzeVessels)
            {
                LicenseRestrictions = LicensedFeature.Vessels,
                Fusion = false,
                Execute = (DrawingContainer3D drawingContainer) =>
                {

                    var annotation = drawingContainer.Scene.GetAllDecendantsOfType<VesselPerimeter>();

                    var img = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>();
                    if (img[0].PixelRegion.PixelInfo.Modality.ToUpper() != "CT")
                    {
                        MessageBox.Show("This functionality works for CT Scans ONLY");
                        return;
                    }

                    // When the scene has no VesselPerimeter, the command returns without a
                    // message.
                    if (annotation.Count() != 0)
                        annotation.First().ShowAnalysis(drawingContainer.ParentForm, drawingContainer, drawingContainer);
                }
            });

            // Starts colon finding once per scene. GetFirstDecendantOfType gives null when none
            // exists, and only then is a finder created and run.
            commands.Add(cmd = new DrawingContainerCommand("FindColon", Strings.FindColon)
            {
                LicenseRestrictions = LicensedFeature.Endoscopic,
                Fusion = false,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var colonFound = drawingContainer.Scene.GetFirstDecendantOfType<ColonFinderModel>();
                    var img = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>();
                    if (img[0].PixelRegion.PixelInfo.Modality.ToUpper() != "CT")
                    {
                        MessageBox.Show("This functionality works for CT Scans ONLY");
                        return;
                    }
                    // If a ColonFinderModel already exists, the command does nothing after the CT
                    // check. It neither shows nor reruns the existing finder.
                    if (colonFound == null)
                    {
                        colonFound = new ColonFinderModel();
                        colonFound.SeriesGuid = drawingContainer.Scene.CurrentSeriesID;
                        colonFound.ToParentTransform = Matrix.Identity;
                        drawingContainer.Scene.ActiveSession.Children.Add(colonFound);
                        // RunFinderAsync is started and the command returns without waiting for
                        // it.
                        colonFound.RunFinderAsync(drawingContainer);
                    }
                }
            });

            // Toggles training mode. No ChangeSignal is fired, but CreateNeuralNet below reads
            // this flag to decide whether it is visible.
            commands.Add(cmd = new DrawingContainerCommand("TrainingMode", Strings.MenuItemDebugging, Strings.TrainingMode)
            {
                Quality = CodeQuality.Beta,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.TrainingMode ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.Scene.AnnotationSettings.TrainingMode = !drawingContainer.Scene.AnnotationSettings.TrainingMode;
                }
            });

            // Hidden unless training mode is on. Execute checks the flag again, so running the
            // command outside training mode does nothing.
            commands.Add(cmd = new DrawingContainerCommand("CreateNeuralNet", Strings.MenuItemDebugging, Strings.CreateNeuralNet)
            {
                Quality = CodeQuality.Beta,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.TrainingMode ? CommandAppearance.None : CommandAppearance.Hidden;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    if (drawingContainer.Scene.AnnotationSettings.TrainingMode)
                    {
                        // The neural-net window is shown without TrackDialog, so it is not
                        // registered with the container.
                        var netWindow = new Machine_Learning();
                        netWindow.Show();
                    }
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("RegionGrowing", Strings.MenuItemDebugging, Strings.RegionGrowing)
            {
                Quality = CodeQuality.Beta,
                Fusion = false,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The region-growing model is bound to the current series and added to the
                    // scene before its dialog opens against this container.
                    var thres = new ThresholdRegionGrowing(drawingContainer.Scene.CurrentSeriesID);
                    drawingContainer.Scene.Children.Add(thres);
                    thres.ShowDialog(drawingContainer);
                }
            });

            // Bookmarks the current endoscopic position along the camera's curve, with a cropped
            // thumbnail.
            commands.Add(cmd = new DrawingContainerCommand("BookmarkPolyp", Strings.Annotation, Strings.BookmarkPolyp)
            {
                LicenseRestrictions = Drawing.LicensedFeature.Endoscopic,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    CommandAppearance rval = CommandAppearance.None;
                    // GroupPerspective.HasFlag(view) is true when every bit of the current view is
                    // inside GroupPerspective. A view with bits outside the group hides the
                    // command.
                    if(!FixedView.GroupPerspective.HasFlag(  drawingContainer.FixedView ))
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // Outside an endoscopic camera the cast gives null and the command does
                    // nothing.
                    CameraEndoscopic cam = drawingContainer.Camera as CameraEndoscopic;
                    if (cam != null)
                    {
                        var thumbdlg = new ThumbnailDialog(40, true);
                        // The view is rendered with the Image and Tool layers only. It is saved to
                        // memory as a BMP and read back as a new Bitmap, which the dialog then
                        // crops.
                        Bitmap bm = drawingContainer.RenderToBitmap(DrawType.Image | DrawType.Tool);
                        MemoryStream ms = new MemoryStream();
                        bm.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        thumbdlg.SetCroppableImage(new Bitmap(ms));

                        // Distance is divided by 10 before the "cm" label, so it is treated as
                        // millimetres. Example: 123.4 becomes 12.34 and is shown as "12.3 cm". The
                        // user can edit this text before confirming.
                        thumbdlg.description_textBox.Text = string.Format("{0:0.0} cm", cam.ComputeDistanceToCurveOrigin() / 10f);

                        drawingContainer.TrackDialog(thumbdlg, DialogPositioning.None);
                        // Tracked before the modal ShowDialog. The bookmark is created only when
                        // the user confirms with OK.
                        if (thumbdlg.ShowDialog() == DialogResult.OK)
                        {
                            // Built from the camera's spline, the recomputed distance, the cropped
                            // thumbnail, the camera transform at this moment and the possibly
                            // edited description. It is then added to the camera's bookmark list.
                            var marker = new Bookmark(cam.SplineCurve, cam.ComputeDistanceToCurveOrigin(),
                                thumbdlg.GetThumbnail(), drawingContainer.Camera.ToParentTransform,
                                thumbdlg.description_textBox.Text);
                            cam.BookMarks.Add(marker);
                        }
                    }


                }
            });

            // One command is made per EndoscopicDirection value. Its identifier is "EndoCam_" plus
            // the enum name, and its menu text is that same enum name.
            foreach (EndoscopicDirection edn in Enum.GetValues(typeof(EndoscopicDirection)))
            {
                // A per-iteration copy of the direction, so each command's lambdas compare against
                // and set their own value.
                var ed = edn;
                commands.Add(cmd = new DrawingContainerCommand("EndoCam_" + ed.ToString(), Strings.EndoscopicCamera, ed.ToString())
                {
                    LicenseRestrictions = Drawing.LicensedFeature.Endoscopic,
                    GetAppearance = (DrawingContainer3D drawingContainer) =>
                    {
                        CommandAppearance rval = CommandAppearance.None;
                        // Hidden unless the view is exactly Endoscopic. The Hidden and Checked
                        // flags are OR-ed together, so the active direction is still marked while
                        // the item is hidden.
                        if (drawingContainer.FixedView != FixedView.Endoscopic)
                        {
                            rval |= CommandAppearance.Hidden;
                        }
                        if (ed == drawingContainer.ViewSettings.EndoscopicDirection)
                        {
                            rval |= CommandAppearance.Checked;
                        }
                        return rval;
                    },
                    Execute = (DrawingContainer3D drawingContainer) =>
                    {
                        // Writes the direction into this container's ViewSettings, then signals
                        // the scene.
                        drawingContainer.ViewSettings.EndoscopicDirection = ed;
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                    }
                });
            }

            // Opens the multi-view endoscopic panorama.
            commands.Add(cmd = new DrawingContainerCommand("EndoscopicPanorama", Strings.EndoscopicPanorama)
            {
                LicenseRestrictions = Drawing.LicensedFeature.Endoscopic,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    CommandAppearance rval = CommandAppearance.None;
                    // This test hides the item only when the view shares no bit with
                    // GroupPerspective, which is looser than the HasFlag subset test in
                    // BookmarkPolyp. Example: with view bits A|B and group A, the bookmark is
                    // hidden but the panorama is shown.
                    if ((drawingContainer.FixedView & FixedView.GroupPerspective) == 0)
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var multiDialog = new EndoscopicMultiView();
                    drawingContainer.TrackDialog(multiDialog, DialogPositioning.None);
                    // The scene is assigned after tracking and before Show, so the window has its
                    // scene when it first appears.
                    multiDialog.Scene = drawingContainer.Scene;
                    multiDialog.Show();
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("MenuItemColorize", Strings.MenuItemColorize)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // The colorize dialog is tracked, given a view model built from the container,
                    // told to load its images and then shown. LoadImages runs after the view model
                    // is attached.
                    Colorize dlg = new Colorize();
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);

                    ColorizeViewModel vm = new ColorizeViewModel(drawingContainer);
                    dlg.DataContext = vm;
                    dlg.LoadImages();
                    dlg.Show();
                }
            });
            
            // Index 0 builds the main-volume colour commands. Indexes 1 and 2 build fusion-layer
            // copies whose identifiers end in "_F1" and "_F2".
            commands.AddRange(GetStaticColorCommands(0));
            commands.AddRange(GetStaticColorCommands(1));
            commands.AddRange(GetStaticColorCommands(2));
            
            // The four flip and rotate commands cast the camera to CameraModel and pass one
            // QuickCameraOp. None of them fires a ChangeSignal here.
            commands.Add(cmd = new DrawingContainerCommand("FlipVertical", Strings.MenuItemFlipRotate, Strings.MenuItemFlipVertical)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    (drawingContainer.Camera as CameraModel).FlipRotate(QuickCameraOp.FlipVertical);
                }
            });
            // Horizontal flip, via QuickCameraOp.FlipHorizontal.
            commands.Add(cmd = new DrawingContainerCommand("FlipHorizontal", Strings.MenuItemFlipRotate, Strings.MenuItemFlipHorizontal)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    (drawingContainer.Camera as CameraModel).FlipRotate(QuickCameraOp.FlipHorizontal);
                }
            });
            // Clockwise rotation, via QuickCameraOp.RotCW.
            commands.Add(cmd = new DrawingContainerCommand("RotateRight", Strings.MenuItemFlipRotate, Strings.MenuItemRotateRight)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    (drawingContainer.Camera as CameraModel).FlipRotate(QuickCameraOp.RotCW);
                }
            });
            // Counter-clockwise rotation, via QuickCameraOp.RotCCW.
            commands.Add(cmd = new DrawingContainerCommand("RotateLeft", Strings.MenuItemFlipRotate, Strings.MenuItemRotateLeft)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    (drawingContainer.Camera as CameraModel).FlipRotate(QuickCameraOp.RotCCW);
                }
            });
            
            // Opens the rendering dialog with a view model built from the container. The menu text
            // is the localised label with "..." appended.
            commands.Add(cmd = new DrawingContainerCommand("MentuItemRendering", Strings.MenuItemRendering + "...")
            {
                Group = "BLEND",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    RenderingViewModel rvm = new RenderingViewModel(drawingContainer);
                    Rendering ui = new Rendering( );
                    drawingContainer.TrackDialog(ui, DialogPositioning.None);
                    ui.DataContext = rvm;
                    ui.Show();
                }
            });
            // The BLEND commands act like radio items. Each writes one BlendingTechnique into the
            // volume settings for the current fixed view, and each is checked only when that value
            // matches, so at most one is checked at a time. Loopkup is the identifier joined to
            // the localised label.
            commands.Add(cmd = new DrawingContainerCommand("MenuItem_Max", Strings.MenuItemRendering, Strings.Max)
            {
                Loopkup = "MenuItem_Max" + Strings.Max,
                Group = "BLEND",
                Fusion = false,
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    // The settings looked up depend on FixedView, so switching views can change
                    // which blend item is checked.
                    VolumeSettings vs = drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView);
                    CommandAppearance rval = CommandAppearance.None;
                    if (vs.BlendingTechnique == BlendingTechnique.Max)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    try
                    {
                        // Any exception from setting the technique, RenderingTimeOK or firing is
                        // caught and ignored. A failure leaves whatever earlier steps already
                        // changed, with nothing shown to the user.
                        drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).BlendingTechnique = BlendingTechnique.Max;
                        drawingContainer.RenderingTimeOK();
                        // This Fire passes a draw stage and draw type, unlike the two-argument
                        // form used by the annotation toggles.
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    }
                    catch(Exception)
                    {
                        ;
                    }
                }
            });
            
            // Min blending, same structure as Max with BlendingTechnique.Min.
            commands.Add(cmd = new DrawingContainerCommand("MenuItem_Min", Strings.MenuItemRendering, Strings.MenuItemMin)
            {
                Loopkup = "MenuItem_Min" + Strings.MenuItemMin,
                Group = "BLEND",
                Fusion = false,
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    VolumeSettings vs2 = drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView);
                    CommandAppearance rval = CommandAppearance.None;
                    if (vs2.BlendingTechnique == BlendingTechnique.Min)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    try
                    {
                        drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).BlendingTechnique = BlendingTechnique.Min;
                        drawingContainer.RenderingTimeOK();
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    }
                    catch(Exception )
                    {
                        ;
                    }
                }
            });
            // Average blending, same structure as Max.
            commands.Add(cmd = new DrawingContainerCommand("MenuItem_Average", Strings.MenuItemRendering, Strings.MenuItemAverage)
            {
                Loopkup = "MenuItem_Average" + Strings.MenuItemAverage,
                Group = "BLEND",
                Fusion = false,
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    VolumeSettings vs = drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView);
                    CommandAppearance rval = CommandAppearance.None;
                    if (vs.BlendingTechnique == BlendingTechnique.Average)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    try
                    {
                        drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).BlendingTechnique = BlendingTechnique.Average;
                        drawingContainer.RenderingTimeOK();
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    }
                    catch(Exception )
                    {
                        ;
                    }
                }
            });
            // Add blending, same structure as Max.
            commands.Add(cmd = new DrawingContainerCommand("MenuItem_Add", Strings.MenuItemRendering, Strings.Add)
            {
                Loopkup = "MenuItem_Add" + Strings.Add,
                Group = "BLEND",
                Fusion = false,
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    VolumeSettings vs = drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView);
                    CommandAppearance rval = CommandAppearance.None;
                    if (vs.BlendingTechnique == BlendingTechnique.Add)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    try
                    {
                        drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).BlendingTechnique = BlendingTechnique.Add;
                        drawingContainer.RenderingTimeOK();
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    }
                    catch(Exception )
                    {
                        ;
                    }
                }
            });
            // VR is the one blend item that also carries license restrictions, here ThreeD and
            // Endoscopic combined. It is hidden when the view has bits outside GroupVolume.
            commands.Add(cmd = new DrawingContainerCommand("MenuItem_VR", Strings.MenuItemRendering, Strings.VR)
            {
                Loopkup = "MenuItem_VR" + Strings.VR,
                Group = "BLEND",
                Fusion = false,
                Quality = CodeQuality.Disabled,
                LicenseRestrictions = LicensedFeature.ThreeD | LicensedFeature.Endoscopic,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    VolumeSettings vs = drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView);
                    CommandAppearance rval = CommandAppearance.None;
                    if (!FixedView.GroupVolume.HasFlag(  drawingContainer.FixedView ))
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    // The check mark is OR-ed with Hidden, so the VR state is still reported while
                    // the item is hidden.
                    if (vs.BlendingTechnique == BlendingTechnique.VR)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    try
                    {
                        drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).BlendingTechnique = BlendingTechnique.VR;
                        drawingContainer.RenderingTimeOK();
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    }
                    catch (Exception)
                    {
                        ;
                    }
                }
            });
            
            // The LIGHT items write LightingTechnique into the container's ViewSettings, not the
            // scene's volume settings. A choice therefore applies to this container only, and each
            // item is hidden outside GroupVolume views.
            commands.Add(cmd = new DrawingContainerCommand("Lighting_Sample3", Strings.MenuItemRendering, Strings.MenuItemSample3)
            {
                Group = "LIGHT",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    ViewSettings vs = drawingContainer.ViewSettings;
                    CommandAppearance rval = CommandAppearance.None;
                    if (!FixedView.GroupVolume.HasFlag(  drawingContainer.FixedView ))
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    if (vs.LightingTechnique == LightingTechnique.Sample3)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.LightingTechnique = LightingTechnique.Sample3;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            // Sample6 lighting, same structure as Sample3.
            commands.Add(cmd = new DrawingContainerCommand("Lighting_Sample6", Strings.MenuItemRendering, Strings.MenuItemSample6)
            {
                Group = "LIGHT",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    ViewSettings vs = drawingContainer.ViewSettings;
                    CommandAppearance rval = CommandAppearance.None;
                    if (!FixedView.GroupVolume.HasFlag(  drawingContainer.FixedView ))
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    if (vs.LightingTechnique == LightingTechnique.Sample6)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.LightingTechnique = LightingTechnique.Sample6;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            // Sample24 lighting, same structure as Sample3.
            commands.Add(cmd = new DrawingContainerCommand("Lighting_Sample24", Strings.MenuItemRendering, Strings.MenuItemSample24)
            {
                Group = "LIGHT",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    ViewSettings vs = drawingContainer.ViewSettings;
                    CommandAppearance rval = CommandAppearance.None;
                    if (!FixedView.GroupVolume.HasFlag(  drawingContainer.FixedView ))
                    {
                        rval |= CommandAppearance.Hidden;
                    }
                    if (vs.LightingTechnique == LightingTechnique.Sample24)
                    {
                        rval |= CommandAppearance.Checked;
                    }
                    return rval;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.LightingTechnique = LightingTechnique.Sample24;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            // The FILTER items have no Hidden case, so they show in every view. Each one sets
            // FilteringTechnique on the container's ViewSettings and is checked when that value
            // matches.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_Nearest", Strings.MenuItemRendering, Strings.Nearest)
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.Nearest ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>                
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.Nearest;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            
            // Linear filtering, same structure as Nearest.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_Linear", Strings.MenuItemRendering,Strings.Linear)
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.Linear ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.Linear;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            
            // BSpline filtering, same structure as Nearest.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_BSpline", Strings.MenuItemRendering,Strings.Bspline)
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.BSpline ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.BSpline;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            
            // Bell filtering, same structure as Nearest.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_Bell", Strings.MenuItemRendering,Strings.Bell )
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.Bell ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.Bell;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            
            // Tent filtering, same structure as Nearest.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_Tent", Strings.MenuItemRendering,Strings.Tent)
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.Tent ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.Tent;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            // Parameterized filtering, same structure as Nearest.
            commands.Add(cmd = new DrawingContainerCommand("Interpolation_Parameterized", Strings.MenuItemRendering,Strings.Parameterized)
            {
                Group = "FILTER",
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.FilteringTechnique == FilteringTechnique.Parameterized ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ViewSettings.FilteringTechnique = FilteringTechnique.Parameterized;
                    drawingContainer.RenderingTimeOK();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            
            // Flips the static Debugging.ShouldCheckRenderingTime, which is one value for the
            // whole process and not per container. The item shows checked when the check is off.
            commands.Add(cmd = new DrawingContainerCommand("Rendering_ProQuality", Strings.MenuItemRendering,Strings.ProQualityRendering)
            {
                Quality = CodeQuality.Disabled,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return  !Debugging.ShouldCheckRenderingTime ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    Debugging.ShouldCheckRenderingTime = !Debugging.ShouldCheckRenderingTime;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });


            // Table removal, bone removal and muscle finding commands are spliced in here.
            commands.AddRange(RemoveTable.GetAllCommands());
            commands.AddRange(RemoveBone.GetAllCommands());

            commands.AddRange(FindMuscle.GetAllCommands());

            // Hidden for non-CT scenes via ModalityIsCT. Execute checks again and shows the
            // localised CT-only message instead of opening the dialog.
            commands.Add(cmd = new DrawingContainerCommand("PercentBodyFat", Strings.CalculateBodyFat)
            {
                Quality = CodeQuality.Beta,
                Fusion = false,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.Scene.ModalityIsCT ? CommandAppearance.None :  CommandAppearance.Hidden;
                },

                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    if (!drawingContainer.Scene.ModalityIsCT)
                    {
                        MessageBox.Show(Strings.Functionality_For_CT_Only);
                    }
                    else
                    {
                        var percentBodyFat = new PercentBodyFat(drawingContainer);
                        drawingContainer.TrackDialog(percentBodyFat, DialogPositioning.None);
                        percentBodyFat.Show();
                    }
                }
            });

                // Toggles the Demographic bit in the draw mask without touching other bits.
                // Example: Image|Demographic becomes Image, and Image becomes Image|Demographic.
                commands.Add(cmd = new DrawingContainerCommand("MenuItemLabels", Strings.MenuItemLabels)
                {
                    GetAppearance = (DrawingContainer3D drawingContainer) =>
                    {
                        return (drawingContainer.Scene.AnnotationSettings.DrawTypes & DrawType.Demographic) == DrawType.Demographic ? CommandAppearance.Checked : CommandAppearance.None;
                    },
                    Execute = (DrawingContainer3D drawingContainer) =>
                    {
                        if ((drawingContainer.Scene.AnnotationSettings.DrawTypes & DrawType.Demographic) == DrawType.Demographic)
                        {
                            drawingContainer.Scene.AnnotationSettings.DrawTypes &= ~DrawType.Demographic;

                        }
                        else
                        {
                            drawingContainer.Scene.AnnotationSettings.DrawTypes |= DrawType.Demographic;
                        }
                        drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                    }
                });


            // Resets the container and tells its SwitchableContainer parent, if it has one, before
            // signalling an image redraw.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemResetAll", Strings.MenuItemResetAll)
            {
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ResetAll();
                    if (drawingContainer.Parent != null)
                    {
                        // Parent can be a control of another type, so the as-cast guards the call.
                        // Any other parent gets no notification.
                        SwitchableContainer switchableParent = drawingContainer.Parent as SwitchableContainer;
                        if (switchableParent != null)
                        {
                            switchableParent.OnContainerResetAll();
                        }
                    }
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                    
                }
            });

            // Needs at least one Image3DGrid in the scene, since First() throws on none. The grid
            // is added as a child of the first one, scaled by its PixelRegion size and coloured
            // green.
            commands.Add(cmd = new DrawingContainerCommand("TranslationGrid", Strings.MenuItemDebugging, Strings.TranslationGrid)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var item = drawingContainer.Scene.GetAllDecendantsOfType<Image3DGrid>().First();
                    item.Children.Add(new TranslationGrid() { ToParentTransform = Matrix.Scaling(item.PixelRegion.Size), Color = PixelValue.Green });
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });
            // The RGBA and HSVA LUT editors differ only in EditorType and their names. Name is a
            // fixed English string, while Text comes from the localised strings.
            commands.Add(cmd = new DrawingContainerCommand("LutRgbEditor", Strings.MenuItemDebugging, Strings.LUTEditors, Strings.LUTRGBEditor)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new LutEditor(drawingContainer, LutEditor.EditorType.RGBAEditor);
                    dlg.Name = "RGBA Lut Editor";
                    dlg.Text = Strings.RGBALutEditor;
                    dlg.GraphicsProvider = drawingContainer.GraphicsProvider;
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();


                }
            });

            // HSVA editor, same setup as the RGBA editor above.
            commands.Add(cmd = new DrawingContainerCommand("LutHsvEditor", Strings.MenuItemDebugging, Strings.LUTEditors, Strings.LUTHSVEditor)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new LutEditor(drawingContainer, LutEditor.EditorType.HSVAEditor);
                    dlg.Name = "HSVA Lut Editor";
                    dlg.Text = Strings.HSVALutEditor;
                    dlg.GraphicsProvider = drawingContainer.GraphicsProvider;
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();

                }
            });

            // One debug toggle is made per DrawStage value. Each adds or removes that stage in the
            // container's DrawStages list, and no ChangeSignal is fired.
            foreach (DrawStage ds in Enum.GetValues(typeof(DrawStage)))
            {
                var drawStage = ds;
                commands.Add(cmd = new DrawingContainerCommand("DrawStage" + drawStage.ToString(), Strings.MenuItemDebugging, Strings.DrawStages, drawStage.ToString())
                {
                    Quality = CodeQuality.Debug,
                    GetAppearance = (DrawingContainer3D drawingContainer) =>
                    {
                        return drawingContainer.DrawStages.Contains(drawStage) ? CommandAppearance.Checked : CommandAppearance.None;
                    },
                    Execute = (DrawingContainer3D drawingContainer) =>
                    {
                        if (drawingContainer.DrawStages.Contains(drawStage))
                        {
                            drawingContainer.DrawStages.Remove(drawStage);
                        }
                        else
                        {
                            drawingContainer.DrawStages.Add(drawStage);
                            // The list is sorted after each add, so stages stay in ascending enum
                            // order whatever order they are toggled back on. Example: with stages
                            // A<B<C, the list [A, C] plus B becomes [A, C, B], then [A, B, C].
                            // Removal keeps the order, so it needs no sort.
                            drawingContainer.DrawStages.Sort();
                        }
                    }
                });
            }

            // One debug toggle is made per DrawType name returned by Enum.GetValues. Composite
            // names such as GroupAll get an item too. The command is added first and its lambdas
            // are attached afterwards through cmd.
            foreach (DrawType dt in Enum.GetValues(typeof(DrawType)))
            {
                var drawType = dt;
                commands.Add(cmd = new DrawingContainerCommand("DrawType" + drawType.ToString(), Strings.MenuItemDebugging, Strings.DrawTypes, drawType.ToString())
                {
                    Quality = CodeQuality.Debug
                });
                // None needs its own branch. Masking with zero always equals zero, and clearing
                // zero changes nothing, so the general bit test would show None checked and the
                // toggle would never act.
                if (drawType == DrawType.None)
                {
                    cmd.GetAppearance = (drawingContainer) =>
                    {
                        return drawingContainer.Scene.AnnotationSettings.DrawTypes == DrawType.None ? CommandAppearance.Checked : CommandAppearance.None;
                    };
                    cmd.Execute = (drawingContainer) =>
                    {
                        // None swaps between an empty mask and GroupAll. Any non-empty mask
                        // becomes None, and None becomes GroupAll, so the previous mask is not
                        // remembered.
                        drawingContainer.Scene.AnnotationSettings.DrawTypes = (drawingContainer.Scene.AnnotationSettings.DrawTypes == DrawType.None) ? DrawType.GroupAll : DrawType.None;
                    };
                }
                else
                {
                    cmd.GetAppearance = (drawingContainer) =>
                    {
                        // For composite values the item is checked only when all of its bits are
                        // set, and turning it off clears all of them. Example: a mask of Image
                        // alone leaves Image|Annotation unchecked, and toggling it sets both bits.
                        return (drawingContainer.Scene.AnnotationSettings.DrawTypes & drawType) == drawType ? CommandAppearance.Checked : CommandAppearance.None;
                    };
                    cmd.Execute = (drawingContainer) =>
                    {
                        if ((drawingContainer.Scene.AnnotationSettings.DrawTypes & drawType) == drawType)
                        {
                            drawingContainer.Scene.AnnotationSettings.DrawTypes &= ~drawType;
                        }
                        else
                        {
                            drawingContainer.Scene.AnnotationSettings.DrawTypes |= drawType;
                        }
                    };
                }
            }

            // Toggles surface caching on this container only. No signal is fired.
            commands.Add(cmd = new DrawingContainerCommand("SurfaceCaching", Strings.MenuItemDebugging,  Strings.MenuItemSufaceCaching)
            {
                Quality = CodeQuality.Beta,
                GetAppearance = (DrawingContainer3D drawingContainer) =>
                {
                    return drawingContainer.DoSurfaceCaching ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.DoSurfaceCaching = !drawingContainer.DoSurfaceCaching;
                }
            });


            // Opens the histogram dialog with the container's graphics provider and the container
            // itself.
            commands.Add(cmd = new DrawingContainerCommand("ShowHistogram", Strings.ShowHistogram)
            {
                Quality = CodeQuality.Release,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new HistogramDialog();
                    dlg.GraphicsProvider = drawingContainer.GraphicsProvider;
                    dlg.DrawingContainer = drawingContainer;
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();

                }
            });

            // The colour picker starts at the container's current BackColor. The new colour is
            // applied only on OK, and Cancel leaves it unchanged.
            commands.Add(cmd = new DrawingContainerCommand("BackgroundColor", Strings.MenuItemDebugging, Strings.BackgroundColor)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var colorDlg = new ColorDialog();
                    colorDlg.Color = drawingContainer.BackColor;
                    if (colorDlg.ShowDialog() == DialogResult.OK)
                    {
                        drawingContainer.BackColor = colorDlg.Color;
                    }
                }
            });

            // The three ZoomAmount items are greyed out, not hidden, unless the projection is
            // orthographic. Execute itself does not check the projection.
            commands.Add(cmd = new DrawingContainerCommand("ZoomToFit", Strings.MenuItemZoom, "Zoom To Fit")
            {   
                GetAppearance = (drawingContainer) => {
                    return drawingContainer.ViewSettings.ProjectionType == ProjectionType.Orthographic
                        ? CommandAppearance.None
						: CommandAppearance.Disabled;
                },
                Quality = CodeQuality.Release,
                Group = "ZoomAmount",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ZoomToFill();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            // Zooms to 100% after the same orthographic-only appearance check.
            commands.Add(cmd = new DrawingContainerCommand("ZoomTo100%", Strings.MenuItemZoom, "Zoom To 100%")
            {
                GetAppearance = (drawingContainer) =>
                {
                  return drawingContainer.ViewSettings.ProjectionType == ProjectionType.Orthographic
                    ? CommandAppearance.None
					: CommandAppearance.Disabled;
                },

                Quality = CodeQuality.Release,
                Group = "ZoomAmount",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.ZoomTo100();
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });

            // True size calls SetTrueMagnification with 1.0.
            commands.Add(cmd = new DrawingContainerCommand("ZoomTrueSize", Strings.MenuItemZoom, Strings.ZoomToTrueSize)
            {
                GetAppearance = (drawingContainer) =>
                {
                    return drawingContainer.ViewSettings.ProjectionType == ProjectionType.Orthographic
                        ? CommandAppearance.None
                        : CommandAppearance.Disabled;
                },

                Quality = CodeQuality.Release,
                Group = "ZoomAmount",
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    drawingContainer.SetTrueMagnification(1.0f);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false, DrawStage.Stage2_Image, DrawType.Image);
                }
            });
            
            // Opens the spiral dialog with the container's graphics provider.
            commands.Add(cmd = new DrawingContainerCommand("SpiralDialog", Strings.MenuItemDebugging, Strings.SpiralDialog)
            {
                Quality = CodeQuality.Debug,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new SpiralDialog(drawingContainer.GraphicsProvider);
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();
                }
            });
            
            // Edits the volume settings for the view current when the dialog opened. Each dialog
            // change marks the surface changed and refreshes the control directly, without a
            // ChangeSignal.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemEditVolumeSettings", Strings.MenuItemDebugging, Strings.MenuItemEditVolumeSettings)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new SettingsDialog(drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView));
                    dlg.DialogChanged += (object a, EventArgs b) =>
                        {
                            drawingContainer.SurfaceChanged = true;
                            drawingContainer.Refresh();
                        };
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();
                }
            });
            
            // Same generic settings dialog, bound to this container's ViewSettings.
            commands.Add(cmd = new DrawingContainerCommand("MenuItemEditViewSettings", Strings.MenuItemDebugging, Strings.MenuItemEditViewSettings)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new SettingsDialog(drawingContainer.ViewSettings);
                    dlg.DialogChanged += (object a, EventArgs b) =>
                    {
                        drawingContainer.SurfaceChanged = true;
                        drawingContainer.Refresh();
                    };
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();
                }
            });

            // Same generic settings dialog, bound to the scene's AnnotationSettings, which every
            // container on that scene shares.
            commands.Add(cmd = new DrawingContainerCommand("AnnotationSettings", Strings.MenuItemDebugging, Strings.EditAnnotationSettings)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    var dlg = new SettingsDialog( drawingContainer.Scene.AnnotationSettings);
                    dlg.DialogChanged += (object a, EventArgs b) =>
                    {
                        drawingContainer.SurfaceChanged = true;
                        drawingContainer.Refresh();
                    };
                    drawingContainer.TrackDialog(dlg, DialogPositioning.None);
                    dlg.Show();
                }
            });
                


            // The Window/Level items act as radio items over PreferredWLSource in the current
            // view's volume settings. Manual is Disabled quality, while Dicom and Histogram are
            // Release.
            commands.Add(cmd = new DrawingContainerCommand("WindowLevel_Manual", Strings.MenuItemWindowLevel, Strings.Manual)
            {
            Group = "Window/Level",
            Quality = CodeQuality.Disabled,
            GetAppearance = (drawingContainer) => {
                return drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource == WindowLevelSource.Manual
                    ? CommandAppearance.Checked
                    : CommandAppearance.None;
            },
                Execute = (drawingContainer) =>
                {
                    drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource = WindowLevelSource.Manual;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });
            // Dicom window/level source, same structure as Manual.
            commands.Add(cmd = new DrawingContainerCommand("WindowLevel_Dicom", Strings.MenuItemWindowLevel, Strings.Dicom)
            {
                Group = "Window/Level",
                Quality = CodeQuality.Release,
                GetAppearance = (drawingContainer) =>
                {
                    return drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource == WindowLevelSource.Dicom
                        ? CommandAppearance.Checked
                        : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource = WindowLevelSource.Dicom;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });
            // Histogram window/level source, same structure as Manual.
            commands.Add(cmd = new DrawingContainerCommand("WindowLevel_Histogram", Strings.MenuItemWindowLevel, Strings.Histogram)
            {
                Group = "Window/Level",
                Quality = CodeQuality.Release,
                GetAppearance = (drawingContainer) =>
                {
                    return drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource == WindowLevelSource.Histogram
                        ? CommandAppearance.Checked
                        : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    drawingContainer.Scene.GetCurrentVolumeSettings(drawingContainer.FixedView).PreferredWLSource = WindowLevelSource.Histogram;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });

            // Toggles smart window/level in the scene's annotation settings, so the setting is
            // shared by every container on that scene.
            commands.Add(cmd = new DrawingContainerCommand("SmartWL", Strings.MenuItemWindowLevel, Strings.UseSmartWL)
            {
                Group = "Smart Window/Level",
                Quality = CodeQuality.Beta,
                GetAppearance = (drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.ShouldUseSmartWL ? CommandAppearance.Checked : CommandAppearance.None;
                },

                Execute = (drawingContainer) =>
                {
                    drawingContainer.Scene.AnnotationSettings.ShouldUseSmartWL = !drawingContainer.Scene.AnnotationSettings.ShouldUseSmartWL;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });

            // With a camera that is not a CameraModel, the item shows unchecked and Execute does
            // nothing.
            commands.Add(cmd = new DrawingContainerCommand("OrbitalRotation", Strings.MenuItemDebugging, Strings.UseOrbitalRotation)
            {
                Quality = CodeQuality.Beta,
                GetAppearance = (drawingContainer) =>
                {
                    CameraModel camera = drawingContainer.Camera as CameraModel;
                    if (camera == null)
                        return CommandAppearance.None;
                    return camera.OrbitalMovement3D ? CommandAppearance.Checked : CommandAppearance.None;
                },

                Execute = (drawingContainer) =>
                {
                    CameraModel camera = drawingContainer.Camera as CameraModel;
                    if (camera != null)
                        camera.OrbitalMovement3D = !camera.OrbitalMovement3D;
                }
            });


            // Toggles smart zoom in the scene's annotation settings. It sits in a separate
            // ZoomOptions group from the ZoomAmount items.
            commands.Add(cmd = new DrawingContainerCommand("SmartZoom", Strings.MenuItemZoom, Strings.UseSmartZoom)
            {
                Quality = CodeQuality.Beta,
                Group="ZoomOptions",
                GetAppearance = (drawingContainer) =>
                {
                    return drawingContainer.Scene.AnnotationSettings.ShouldUseSmartZoom ? CommandAppearance.Checked : CommandAppearance.None;
                },

                Execute = (drawingContainer) =>
                {
                    drawingContainer.Scene.AnnotationSettings.ShouldUseSmartZoom = !drawingContainer.Scene.AnnotationSettings.ShouldUseSmartZoom;
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);
                }
            });

            // Opens the time-analysis window for this container.
            commands.Add(cmd = new DrawingContainerCommand("ToftsAnalysis", Strings.MenuItemDebugging, Strings.ToftsAnalysis)
            {
                Quality = CodeQuality.Beta,
                Execute = (drawingContainer) => {
                    var timeAnalysis = new ImageTimeAnalysis(drawingContainer);
                    drawingContainer.TrackDialog(timeAnalysis, DialogPositioning.None);
                    timeAnalysis.Show();
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("Thinning", Strings.MenuItemDebugging, Strings.Thinning)
            {
                Quality = CodeQuality.Debug,
                Execute = (drawingContainer) =>
                {
                    // Runs RemoveTable's thinning test against the container.
                    RemoveTable.SimpleThinningTest(drawingContainer);
                }
            });
            commands.Add(cmd = new DrawingContainerCommand("MouseFilterSettings", Strings.MenuItemDebugging, Strings.EditMousefilterSettings)
            {
                Quality = CodeQuality.Beta,
                Execute = (DrawingContainer3D drawingContainer) =>
                {
                    // Edits the static MouseFilter.MouseSettings. No DialogChanged handler is
                    // attached, so edits do not force a refresh here.
                    var mouseFilterSettings = new SettingsDialog(MouseFilter.MouseSettings);
                    drawingContainer.TrackDialog(mouseFilterSettings, DialogPositioning.None);
                    mouseFilterSettings.Show();
                }
            });

            // fMRI helper commands are spliced in here.
            commands.AddRange(FmriHelper.GetAllCommands());

            commands.Add(cmd = new DrawingContainerCommand("AtlasCreator", Strings.MenuItemDebugging, Strings.AtlasCreator)
            {
                Quality = CodeQuality.Beta,
                Execute = (drawingContainer) =>
                {
                    // The model is added to the scene before the window opens. Closing the window
                    // disposes the model.
                    var model = new AtlasCreatorDrawingModel();
                    drawingContainer.Scene.Children.Add(model);
                    var window = new AtlasCreatorView() { DataContext = model };
                    window.Closed += (s, e) => { model.Dispose(); };
                    drawingContainer.TrackDialog(window, DialogPositioning.None);
                    window.Show();
                }
            });

            commands.Add(cmd = new DrawingContainerCommand("Talairach", Strings.MenuItemDebugging, Strings.TalairachBrainAtlas)
            {
                Quality = CodeQuality.Beta,
                Execute = (drawingContainer) =>
                {
                    var model = new TalairachAtlasDrawingModel();
                    drawingContainer.Scene.Children.Add(model);
                    var window = new TalairachAtlasView() { DataContext = model };
                    // Initialize runs after the model is in the scene and bound to the window, but
                    // before the window is shown.
                    model.Initialize();
                    window.Closed += (s, e) => { model.Dispose(); };
                    drawingContainer.TrackDialog(window, DialogPositioning.None);
                    window.Show();
                }
            });


            // Builds the fMRI activation view from providers found in Scene.NamedResources by
            // fixed key. A missing entry is replaced by a new instance that exists only for this
            // call and is not stored back.
            commands.Add(cmd = new DrawingContainerCommand("fMriActivation", Strings.MenuItemDebugging, Strings.FMRIActivation)
            {
                Quality = CodeQuality.Beta,
                Execute = (drawingContainer) =>
                {
                    
                    IActivationProvider provider1 = null;
                    IActivationStatisticProvider provider2 = null;
                    IfMriTestProvider provider3 = null;


                    if (drawingContainer.Scene.NamedResources.ContainsKey("fMriActivationProvider"))
                    {
                        // A direct cast. A stored object of another type under this key would
                        // throw InvalidCastException.
                        provider1 = (IActivationProvider)drawingContainer.Scene.NamedResources["fMriActivationProvider"];
                    }
                    else
                    {
                        provider1 = new ActivationProvider();
                    }

                    if (drawingContainer.Scene.NamedResources.ContainsKey("fMriStatisticProvider"))
                    {
                        provider2 = (IActivationStatisticProvider)drawingContainer.Scene.NamedResources["fMriStatisticProvider"];
                    }
                    else
                    {
                        provider2 = new ActivationStatisticProvider();
                    }

                    if (drawingContainer.Scene.NamedResources.ContainsKey("fMriTestProvider"))
                    {
                        provider3 = (IfMriTestProvider)drawingContainer.Scene.NamedResources["fMriTestProvider"];
                    }
                    else
                    {
                        // The test provider takes the statistic provider first and the activation
                        // provider second. When a test provider is already stored, the other two
                        // reach the model only through that stored object.
                        provider3 = new fMriTestProvider(provider2, provider1);
                    }

					var model = new ActivationAtlasDrawingModel(provider3);
					drawingContainer.Scene.Children.Add(model);
					var window = new ActivationAtlasView() { DataContext = model };
                    model.Initialize();
                    window.Closed += (s, e) => { model.Dispose(); };
                    drawingContainer.TrackDialog(window, DialogPositioning.None);
                    // Topmost keeps the activation window above other windows while it is open.
                    window.Topmost = true;
                    window.Show();
                }
            });

            // The list is returned in insertion order.
            return commands;
        }

        /// <summary>
        /// Builds one colour-map menu. Index 0 targets the main volume's ColorMap and Inverted; any
        /// other index targets layer index through FusionColorMap and FusionInverted. The accessors
        /// are chosen once, so all command bodies below are shared.
        /// </summary>
        private static IEnumerable<IMeltavexCommand> GetStaticColorCommands(int i)
        {
            List<IMeltavexCommand> rval = new List<IMeltavexCommand>();
            DrawingContainerCommand cmd;

            bool isFusion;
            Func<DrawingContainer3D,  VolumeSettings> getVolumeSettings;
            Func<VolumeSettings, ColorMap> getColorMap;
            Func<VolumeSettings, bool> isInverted;
            Action<VolumeSettings, ColorMap> setColorMap;
            Action<VolumeSettings, bool> setInverted;
            String loopPrefix;
            String suffix;
            // Every colour command built here gets this Disabled quality.
            CodeQuality cq = CodeQuality.Disabled;
            if (0 == i)
            {
                loopPrefix = Strings.MenuItemColorize;
                suffix = "";
                isFusion = false;
                // The main volume uses the settings for the container's current fixed view.
                getVolumeSettings = (dc) => {
                    return dc.Scene.GetCurrentVolumeSettings(dc.FixedView);
                };
                isInverted = (VolumeSettings vs) => {
                    return vs.Inverted;
                };
                getColorMap = (VolumeSettings vs) => {
                    return vs.ColorMap;
                };
                setColorMap = (VolumeSettings vs, ColorMap cm) =>
                {
                    vs.ColorMap = cm;
                };
                setInverted = (VolumeSettings vs, bool b) =>
                {
                    vs.Inverted = b;
                };
            }
            else
            {
                // Fusion menus use an unlocalised "Colorize " plus the index as their path.
                // Example: i = 2 gives "Colorize 2", with identifiers ending in "_F2".
                loopPrefix = "Colorize " + i;
                suffix = "_F" + i;
                isFusion = true;
                getVolumeSettings = (dc) =>
                {
                    // Layer i reads ImageLoaders[i - 1] and gives null when there are too few
                    // loaders. Example: i = 2 needs Count > 1, then uses the PresentationId of
                    // ImageLoaders[1].
                    if (dc.Scene.ImageLoaders.Count > i - 1)
                    {
                        return dc.Scene.GetVolumeSettingsByGuidAndFixedView(dc.Scene.ImageLoaders[i - 1].PresentationId, dc.FixedView);
                    }
                    return null;
                };
                isInverted = (VolumeSettings vs) => {
                    return vs.FusionInverted;
                };
                getColorMap = (VolumeSettings vs) =>
                {
                    return vs.FusionColorMap;
                };
                setColorMap = (VolumeSettings vs, ColorMap cm) =>
                {
                    vs.FusionColorMap = cm;
                };
                setInverted = (VolumeSettings vs, bool b) =>
                {
                    vs.FusionInverted = b;
                };
            }

            // Every command below first hides itself when its kind does not match the container.
            // Fusion menus show only in a FusionContainer3D, and the main menu shows only
            // elsewhere. With no settings, GetAppearance returns None and Execute returns early.
            rval.Add(cmd = new DrawingContainerCommand("Colorize_Grayscale" + suffix, loopPrefix, Strings.MenuItemColor_Grayscale)
            {
                Group = "GRAY",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }                                        
                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    // Plain grayscale means no colour map and no inversion.
                    return getColorMap.Invoke(vs) == null && !isInverted.Invoke(vs) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    // Choosing grayscale clears the map and the inversion. The settings' own
                    // ChangeSignal fires before the scene's.
                    setColorMap.Invoke(vs, null);
                    setInverted.Invoke(vs, false);
                    drawingContainer.SurfaceChanged = true;
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });




            // Inverted grayscale means no colour map with inversion on. Unlike the map items, it
            // sets inversion as well as clearing the map.
            rval.Add(cmd = new DrawingContainerCommand("Colorize_GrayscaleInverted" + suffix, loopPrefix, Strings.MenuItemColor_GrayscaleInverted)
            {
                Group = "GRAY",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion  && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }
                    
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return getColorMap.Invoke(vs) == null && isInverted.Invoke(vs) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    setColorMap.Invoke(vs, null);
                    setInverted.Invoke(vs, true);
                    drawingContainer.SurfaceChanged = true;
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // The map items compare by reference against a fixed ColorList slot, so only that
            // shared instance shows checked. Transparent gray is slot 0, and reordering ColorList
            // would mismatch these labels.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_TransparentGray" + suffix, loopPrefix, Strings.TransparentGray)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    // A colour map equal in content but held as a different object does not count
                    // as checked here.
                    return object.ReferenceEquals(ColorMap.ColorList[0], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    // The ColorList entry is cast to ColorMap before assignment. These items set
                    // only the map and leave inversion as it was.
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[0]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Red uses ColorList slot 1.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Red" + suffix, loopPrefix, Strings.Red)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[1], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[1]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Green uses ColorList slot 2.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Green" + suffix, loopPrefix, Strings.Green)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[2], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[2]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Blue uses ColorList slot 3.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Blue" + suffix, loopPrefix,  Strings.Blue)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[3], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[3]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Cyan uses ColorList slot 4.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Cyan" + suffix, loopPrefix, Strings.Cyan)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[4], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[4]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Magenta uses ColorList slot 5.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Magenta" + suffix, loopPrefix, Strings.Magenta)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[5], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[5]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Yellow uses ColorList slot 6.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Yellow" + suffix, loopPrefix, Strings.Yellow)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[6], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[6]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // PET uses ColorList slot 7.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_PET" + suffix, loopPrefix, Strings.PET)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[7], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[7]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // The fMRI map uses ColorList slot 8.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_fmri" + suffix, loopPrefix, Strings.ColorMapFmri)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[8], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[8]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Black body uses ColorList slot 9.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_BlackBody" + suffix, loopPrefix, Strings.MenuItemColor_Black_Body)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[9], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[9]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Bone uses ColorList slot 10.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Bone" + suffix,loopPrefix, Strings.Bone)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[10], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None; 
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[10]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Cardiac uses ColorList slot 11.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Cardiac" + suffix, loopPrefix, Strings.MenuItemColor_Cardiac)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[11], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[11]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Fire uses ColorList slot 12.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Fire" + suffix, loopPrefix, Strings.MenuItemColor_Fire)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[12], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[12]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Flow uses ColorList slot 13.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Flow" + suffix, loopPrefix, Strings.MenuItemColor_Flow)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[13], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[13]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Hot iron 2 uses ColorList slot 14.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_HotIron2" + suffix, loopPrefix, Strings.MenuItemColor_Hot_Iron_2)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[14], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[14]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Hot iron uses ColorList slot 15.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_HotIron" + suffix, loopPrefix, Strings.MenuItemColor_Hot_Iron)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[15], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[15]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Ice uses ColorList slot 16.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Ice" + suffix, loopPrefix, Strings.MenuItemColor_Ice)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[16], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[16]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Rainbow 2 uses ColorList slot 17.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Rainbow2" + suffix, loopPrefix, Strings.MenuItemColor_Rainbow_2)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[17], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[17]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Rainbow 3 uses ColorList slot 18.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Rainbow3" + suffix, loopPrefix, Strings.MenuItemColor_Rainbow_3)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[18], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[18]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Rainbow 4 uses ColorList slot 19.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Rainbow4" + suffix, loopPrefix, Strings.MenuItemColor_Rainbow_4)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[19], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[19]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Rainbow uses ColorList slot 20.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Rainbow" + suffix, loopPrefix,  Strings.MenuItemColor_Rainbow)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[20], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke( vs, (ColorMap)ColorMap.ColorList[20]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Spectrum uses ColorList slot 21.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Spectrum" + suffix, loopPrefix, Strings.MenuItemColor_Spectrum)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[21], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke( vs, (ColorMap)ColorMap.ColorList[21]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Gold uses ColorList slot 22.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Gold" + suffix, loopPrefix, Strings.MenuItemColor_Gold)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[22], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke( vs, (ColorMap)ColorMap.ColorList[22]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // Flow 2D uses ColorList slot 23.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_Flow2D" + suffix, loopPrefix, Strings.Flow2d)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[23], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[23]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // The FMRIi map uses ColorList slot 24, the last ColorList slot used here.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_FMRIi" + suffix, loopPrefix, Strings.Fmrii)
            {
                Group = "COLOR",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.ColorList[24], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.ColorList[24]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });

            // The TISSUE group switches to ColorMap.TissueList. CT default is TissueList slot 0,
            // compared by reference like the other maps.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_CTDefault" + suffix, loopPrefix,  Strings.CTDefault)
            {
                Group = "TISSUE",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.TissueList[0], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.TissueList[0]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });


            
            // CT tissues uses TissueList slot 1.
            rval.Add(cmd = new DrawingContainerCommand("ColorMap_CTTissues" + suffix, loopPrefix, Strings.CTTissues)
            {
                Group = "TISSUE",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.None;
                    }
                    return object.ReferenceEquals(ColorMap.TissueList[1], getColorMap.Invoke(vs)) ? CommandAppearance.Checked : CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    drawingContainer.SurfaceChanged = true;
                    setColorMap.Invoke(vs, (ColorMap)ColorMap.TissueList[1]);
                    vs.ChangeSignal.Fire(drawingContainer, false);
                    drawingContainer.Scene.ChangeSignal.Fire(drawingContainer, false);

                }
            });
            

            // Opens the tissue colour editor for the current map. The item is greyed out, not
            // hidden, when there are no settings or the current map is not a ColorMapTissues,
            // which also covers a null map.
            rval.Add(cmd = new DrawingContainerCommand("EditTissueColors" + suffix, loopPrefix,  Strings.MenuItemEditTissueColors)
            {
                Group = "TISSUE",
                Quality = cq,
                GetAppearance = (drawingContainer) =>
                {
                    if ((isFusion && !(drawingContainer is FusionContainer3D))
                        || (!isFusion && (drawingContainer is FusionContainer3D)))
                    {
                        return CommandAppearance.Hidden;
                    }

                    VolumeSettings vs =  getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return CommandAppearance.Disabled ;
                    }
                    if (!(getColorMap.Invoke(vs) is ColorMapTissues))
                    {
                        return CommandAppearance.Disabled;
                    }
                    return CommandAppearance.None;
                },
                Execute = (drawingContainer) =>
                {
                    VolumeSettings vs = getVolumeSettings.Invoke(drawingContainer);
                    if (vs == null)
                    {
                        return;
                    }
                    // The as-cast gives the dialog the tissue map whose type GetAppearance
                    // checked. The modeless editor works on that map object directly.
                    ColorMapTissues colorMapTissues = getColorMap.Invoke( vs) as ColorMapTissues;
                    var tissueCDlg = new TissueColorDialog(colorMapTissues);
                    drawingContainer.TrackDialog(tissueCDlg, DialogPositioning.None);
                    tissueCDlg.Show();

                }
            });
            // Returns the grayscale, colour-map and tissue commands in the order they were added.
            return rval;
        }

    }
}
