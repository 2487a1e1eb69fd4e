/*
 * Routes user input from every part of the viewer to the command layer: toolbar and menu clicks,
 * keyboard shortcuts, image clicks, mouse wheel scrolls and mediator messages from the study
 * browser, the study viewer and the hanging-protocol view. Each input ends up either as a call on
 * the static CommandProcessor or as an ActivateTool call on the active workspace's drawing and
 * measurement tools. The constructor subscribes to preference-load events and mediator messages.
 * Controls are attached later through Register/Unregister pairs that reuse handler delegates
 * cached in fields. Tool names are strings, and a "StudyBrowser" substring in a name sends
 * check-state work to the browser toolbar instead of the study-form toolbar. After a study-form
 * tool runs, ToolActivated fires and the menu check marks are rebuilt from the active lightbox.
 * The annotation pen, brush and font are loaded from general preferences and written back when
 * preferences are saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using ICommand = System.Windows.Input.ICommand;
using Meltavex.Common.Configuration;
using Meltavex.Common.ComponentModel;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.PacsViewer.StudyBrowser.ViewModels;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.ViewerMessaging;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.ToolConfigurations;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;
using Meltavex.PACS.Data;
using Microsoft.Practices.Unity;
using System.Linq;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
/// <summary>
/// Implements ISavePreferences so the preferences object can call SavePreferences on it once the
/// constructor has registered it. The Dispose override undoes the preference subscriptions made in
/// the constructor.
/// </summary>
public class ToolManager : Model, ISavePreferences
{
#region Delegates
private delegate void ProcessorDelegate(LightBox studyForm);
#endregion Delegates

#region Event Members
/// <summary>
/// Occurs if a tool is activated.
/// </summary>
public event ToolActivatedHandler ToolActivated;

/// <summary>
/// Represents an event handling method to call when a tool is initiated.
/// </summary>
/// <param name="toolName" type="string">This string is the name of the tool.</param>
public delegate void ToolActivatedHandler(string toolName);
#endregion Event Members

#region Members
/// <summary>
/// Yellow annotation defaults, used only until OnGeneralPreferencesLoaded replaces the pen, brush
/// and font with values built from saved general preferences.
/// </summary>
private Pen annotationPen = new Pen( Color.Yellow );
private SolidBrush annotationBrush = new SolidBrush( Color.Yellow );
/// <summary>
/// Starts as the WinForms default control font; SavePreferences reads each of its properties, so it
/// must never be null when preferences are saved.
/// </summary>
private Font annotationFont = System.Windows.Forms.Control.DefaultFont;
private KeyEventHandler keyUpHandler;
private ImageControl.ClickHandler imageClickHandler;
private MouseWheelProperties.MouseWheelHandler seriesMouseWheelHandler;
private ActiveDocumentChangedHandler activeDocumentChangedHandler;
#endregion Members

#region Constructor
/// <summary>
/// Constructor.
/// </summary>
public ToolManager()
{
keyUpHandler = OnKeyUp;
imageClickHandler = OnImageClicked;
seriesMouseWheelHandler = OnSeriesMouseWheelScrolled;
activeDocumentChangedHandler = OnIHPParentControlActiveDocumentChanged;

// Tool preferences loading triggers EnforceFeatureSet, and general preferences loading rebuilds
// the annotation drawing objects. Dispose removes both subscriptions.
App.Instance.Preferences.ToolPreferencesLoadedEvent += OnToolPreferencesLoaded;
App.Instance.Preferences.GeneralPreferencesLoadedEvent += OnGeneralPreferencesLoaded;

// After this call the preferences object can invoke SavePreferences on this instance; Dispose
// unregisters it again.
App.Instance.Preferences.RegisterForSaving(this);

// Study browser messages: plain menu commands arrive as strings, selection-based operations arrive
// as typed message objects, and a data source link click carries the data source name.
StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.MenuItemClick, ProcessStudyBrowserMenuItemClick);
StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedStudiesOperation, ProcessSelectedStudiesOperation);
StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedStudiesSeriesOperation, ProccessSelectedStudiesAndSeries);
StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.InvokeDataSourceConfiguration, OnDataSourceLinkClicked);
// Study viewer menu commands arrive either as a tool name string or as an ICommand;
// ProcessStudyViewerMenuItemClick handles both.
OrbitalOutgoingMediator.Instance.Register(OrbitalOutgoingMessages.MenuCommandSelected, ProcessStudyViewerMenuItemClick);
// Hanging-protocol presenter switches do not change state here; each one only runs an external
// command line taken from the application settings.
HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.SwitchToMammoPresenter, OnSwitchToMammoPresenter);
HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.SwitchToSeriesPresenter, OnSwitchToSeriesPresenter);
}

/// <summary>
/// The message payload is ignored. Nothing runs when SeriesActivateCommand is null or empty.
/// </summary>
private void OnSwitchToSeriesPresenter(object obj)
{
if (!string.IsNullOrEmpty(App.Instance.AppSettings.SeriesActivateCommand))
{
ProcessUtility.RunProcess(App.Instance.AppSettings.SeriesActivateCommand);
}
}

/// <summary>
/// Same pattern as OnSwitchToSeriesPresenter, using MammoActivateCommand; a null or empty setting
/// skips the launch.
/// </summary>
private void OnSwitchToMammoPresenter(object obj)
{
if (!string.IsNullOrEmpty(App.Instance.AppSettings.MammoActivateCommand))
{
ProcessUtility.RunProcess(App.Instance.AppSettings.MammoActivateCommand);
}
}

/// <summary>
/// Handles a data source link: the payload must be a string naming a known data source, and any
/// other payload or unknown name is ignored. The editor opens directly for an authenticated source.
/// For an unauthenticated one, bUseDataSource becomes false, so the editor opens only when
/// Authenticate throws, after the error box has been shown.
/// </summary>
private void OnDataSourceLinkClicked(object obj)
{
string dataSourceName = obj as string;

if (dataSourceName != null)
{
DataSource dataSource = App.Instance.DataSources.FindByName(dataSourceName);

if (dataSource != null)
{
bool bUseDataSource = true;

if (!dataSource.Authenticated)
{
// Clears the cancel flag before the new authentication attempt so an earlier cancel does not carry
// over.
dataSource.UserCanceledAuthentication = false;

bUseDataSource = false;

try
{
dataSource.Authenticate();
}
catch(Exception e)
{
ErrorBox.Show(App.Instance.BrowserParentWindow, Strings.AuthenticationError, e, Strings.AuthenticationError);
// Set only on failure, which together with the comment below routes a failed authentication into
// the data source editor.
bUseDataSource = true;
}
}

// Even if we don't authenticate now, allow the user the configure
// the data source.  Authentication probably does not work
// because it contains erroneous data that needs correction.
if (bUseDataSource)
{
CommandProcessor.EditDatasource(dataSource);
}
}
}
}

/// <summary>
/// Undoes the constructor's preference subscriptions and saving registration before the base class
/// releases its resources.
/// </summary>
protected override void Dispose(bool disposing)
{
App.Instance.Preferences.ToolPreferencesLoadedEvent -= OnToolPreferencesLoaded;
App.Instance.Preferences.GeneralPreferencesLoadedEvent -= OnGeneralPreferencesLoaded;

App.Instance.Preferences.UnregisterForSaving(this);

base.Dispose(disposing);
}
#endregion Constructor

#region Operators
/// <summary>
/// Loads an XML tool definition embedded next to ToolManager's namespace and fills in localized
/// text. The resource base name is the namespace plus the file name without extension; for example
/// "Toolbar.xml" reads strings from "&lt;namespace&gt;.Toolbar". Each named item gets "text" from
/// its name key and "tooltip" from name + "_Tooltip", and each named bar gets "text". Any failure
/// is rethrown as an ArgumentException naming the definition, with the original as the inner
/// exception.
/// </summary>
public static string LoadDefinition(string definitionName)
{
// Read once before parsing; it decides below whether the StudyBrowser_MagicPad item stays in the
// definition.
bool allowMagicPadAccess = App.Instance.AppSettings.AllowMagicPadAccess;

try
{
XmlDocument doc = new XmlDocument();
// The Type overload scopes the manifest name by ToolManager's namespace. When the resource is
// absent the stream is null, loading fails, and the catch at the end wraps the error.
using (Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(ToolManager), definitionName))
{
doc.Load(s);
}

string resourceName = string.Format("{0}.{1}", typeof(ToolManager).Namespace, Path.GetFileNameWithoutExtension(definitionName));
ResourceManager rm = new System.Resources.ResourceManager(resourceName, Assembly.GetExecutingAssembly());
// Lets item names match resource keys that differ only in letter case.
rm.IgnoreCase = true;

if (rm != null)
{
foreach (XmlElement element in doc.SelectNodes("//item"))
{
// Items without a name attribute keep whatever text and tooltip the XML already holds.
if (!string.IsNullOrEmpty(element.GetAttribute("name")))
{
// Case-sensitive comparison: only an item named exactly StudyBrowser_MagicPad is removed, and only
// when magic pad access is off. Every other named item is localized.
if (allowMagicPadAccess || string.Compare(element.GetAttribute("name"), "StudyBrowser_MagicPad") != 0)
{
element.SetAttribute("text", rm.GetString(element.GetAttribute("name")));
element.SetAttribute("tooltip", rm.GetString(element.GetAttribute("name") + "_Tooltip"));
}
else
{
// Detaches the item from its parent, so the returned XML has no trace of it.
element.ParentNode.RemoveChild(element);
}
}
}

// Bars are localized only through "text", using their name as the key; they get no tooltip.
foreach (XmlElement element in doc.SelectNodes("//bar"))
{
if (!string.IsNullOrEmpty(element.GetAttribute("name")))
{
element.SetAttribute("text", rm.GetString(element.GetAttribute("name")));
}
}
}

// Returns the modified document serialized as a string, not the original resource text.
return doc.InnerXml;
}
catch (Exception e)
{
// Callers see only ArgumentException from this method; the message is formatted with the requested
// definition name.
throw new ArgumentException(string.Format(Strings.R_ToolManager0008, definitionName), e);
}
}
#endregion Operators

#region Methods

/// <summary>
/// Pushes the application's disabled command list into both custom toolbars. Until the main form
/// and preferences exist it does nothing, so it is safe to call from the tool-preferences-loaded
/// event during startup.
/// </summary>
public void EnforceFeatureSet()
{
if (App.Instance.MainForm == null ||
App.Instance.Preferences == null)
{
// Exit early if we have not be initialized.
return;
}

IList<string> disabledItems = App.Instance.DisabledCommands;

App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetDisabledItemsList(disabledItems);
App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.SetDisabledItemsList(disabledItems);
}

/// <summary>
/// Determines if a tool is checked.
/// </summary>
/// <param name="itemName">The name of the tool to determine if it is checked.</param>
/// <returns>True if the tool is checked, false if the tool is unchecked.</returns>
public bool ToolIsChecked(string itemName)
{
// The substring test can match anywhere in the name: "StudyBrowser_Open" goes to the browser
// toolbar, and any name without that substring, such as "StudyForm_Pen", goes to the study-form
// toolbar. itemName must not be null.
if(itemName.Contains("StudyBrowser"))
return App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ToolIsChecked(itemName);
return App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToolIsChecked(itemName);
}

/// <summary>
/// Toggles the state of a tool.
/// </summary>
/// <param name="itemName">The name of the tool to toggle the check state.</param>
public void ToggleToolCheckState(string itemName)
{
// Uses the same "StudyBrowser" substring routing as ToolIsChecked, so toggling and querying always
// hit the same toolbar.
if (itemName.Contains("StudyBrowser"))
{
App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ToggleToolCheckState(itemName);
}
else
{
App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ToggleToolCheckState(itemName);
}
}

/// <summary>
/// Sets the check state of a specified tool to checked or unchecked.
/// </summary>
/// <param name="isChecked">Indicates if the tool is checked.</param>
/// <param name="itemName">The name of the tool to modify.</param>
public void SetBrowserToolCheckState(bool isChecked, string itemName)
{
// Names without the "StudyBrowser" substring are ignored here; study-form items must go through
// SetStudyFormToolCheckState.
if (itemName.Contains("StudyBrowser"))
{
App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.SetToolCheckState(isChecked, itemName);
}
}

/// <summary>
/// No prefix check: any name is sent to the study-form toolbar. UpdateStudyFormMenuItemCheckState
/// also uses this for color map names.
/// </summary>
public void SetStudyFormToolCheckState(bool isChecked, string itemName)
{
App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(isChecked, itemName);
}


/// <summary>
/// Gets the cursor currently being used.
/// </summary>
/// <value>The cursor currently being used.</value>
public System.Windows.Forms.Cursor SelectedToolCursor
{
// Maps the active workspace's current tool to a cursor. All five measurement tools share
// measure.cur, point and measure-point share point.cur, and ejection fraction reuses pen.cur.
// ReverseCrossLocalize and coordinates use the stock cross, move uses SizeAll, and None or any
// unlisted tool gets the default cursor. Requires MainForm, DicomViewer and ActiveWorkspace to be
// non-null.
get
{
var tool = App.Instance.MainForm.DicomViewer.ActiveWorkspace.CurrentTool;

switch(tool)
{
case RadiologistTool.AnnotateROIPolygon:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "roi_polygon.cur" );
case RadiologistTool.AnnotateROICircle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "roi_circle.cur" );
case RadiologistTool.AnnotateROIEllipse:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "roi_ellipse.cur" );
case RadiologistTool.AnnotateROIPoint:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "roi_point.cur" );
case RadiologistTool.AnnotateROIRectangle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "roi_rect.cur" );
case RadiologistTool.AnnotatePen:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "pen.cur" );
case RadiologistTool.AnnotatePoint:
case RadiologistTool.AnnotateMeasurePoint:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "point.cur" );
case RadiologistTool.AnnotatePolygon:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "polygon.cur" );
case RadiologistTool.AnnotateMeasure:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measure.cur" );
case RadiologistTool.AnnotateMeasurePath:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measure.cur" );
case RadiologistTool.AnnotateMeasureArea:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measure.cur" );
case RadiologistTool.AnnotateMeasureGraph:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measure.cur" );
case RadiologistTool.AnnotateMeasureVolume:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measure.cur" );
case RadiologistTool.AnnotateCircle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "circle.cur" );
case RadiologistTool.AnnotateRectangle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "rect.cur" );
case RadiologistTool.AnnotateEllipse:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "ellipse.cur" );
case RadiologistTool.AnnotateArrow:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "arrow.cur" );
case RadiologistTool.AnnotateText:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "text.cur" );
case RadiologistTool.AnnotateMeasureAngle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "measureangle.cur" );
case RadiologistTool.AnnotateVoice:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "voice.cur" );
case RadiologistTool.SpineLabeling:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor( "spinelabeling.cur" );
case RadiologistTool.CalciumScoring:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor("calciumScoring.cur");
case RadiologistTool.AnnotateEjectionFraction:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor("pen.cur");
case RadiologistTool.AnnotateCobbAngle:
return Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetCursor("cobbangle.cur");
case RadiologistTool.ReverseCrossLocalize:
return Cursors.Cross;
case RadiologistTool.AnnotateCoordinates:
return Cursors.Cross;
case RadiologistTool.MoveImages:
return Cursors.SizeAll;
case RadiologistTool.None:
return System.Windows.Forms.Cursors.Default;
default:
return System.Windows.Forms.Cursors.Default;
}
}
}

/// <summary>
/// Updates the button text of the study from toolbars to match the selected modality.
/// </summary>
public void UpdateStudyFormToolbars()
{
// Relabels the twelve window/level preset buttons for the modality of the active image box. When
// there is no active lightbox or no study-form toolbar, nothing changes.
var lightbox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
if (lightbox != null && App.Instance.Preferences.Tool.StudyForm_CustomToolBar != null)
{
// Starts empty so that with no active image box, or a document without a modality, the default
// presets for the empty modality are used.
string modality = "";
var presets = null as WinLevelPresets.Presets;

var activeModel = null as DisplaySetDocumentViewModel;
if (lightbox.ActiveImageBox != null)
{
activeModel = lightbox.ActiveImageBox.DisplaySetDocument;
}

if (activeModel != null)
{
modality = activeModel.DocumentData.Modality;
}

if (modality == null)
{
//"null" or empty means the default values
modality = string.Empty;
}

// Looks up presets by modality string; a null result falls back to a fresh preset named "DEFAULT".
presets = App.Instance.Preferences.WinLevel.WinLevelPresets.LookupPresetsByModality(modality);

if (presets == null)
{
presets = new WinLevelPresets.Presets("DEFAULT", 100, 100);
}

// Button "StudyForm_WLPreset" + i gets MenuItemNames[i-1]: for i=1 "StudyForm_WLPreset1" takes
// index 0, and for i=12 "StudyForm_WLPreset12" takes index 11. MenuItemNames must therefore hold
// at least twelve entries.
for (int i = 1 ; i <= 12 ; i++)
{
App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateToolbarItemText("StudyForm_WLPreset" + (i).ToString(), presets.MenuItemNames[i-1]);
}
}
}

/// <summary>
/// Gets or sets the brush for use with annotations.
/// </summary>
/// <value>The brush for use with annotations.</value>
public SolidBrush AnnotationBrush
{
// Replaced wholesale by OnGeneralPreferencesLoaded. SavePreferences takes the saved color from the
// pen, not from this brush.
get
{
return annotationBrush;
}
set
{
annotationBrush = value;
}
}

/// <summary>
/// Gets or sets the font for use with annotations.
/// </summary>
/// <value>The font for use with annotations.</value>
public Font AnnotationFont
{
// SavePreferences stores every property of this font separately, and OnGeneralPreferencesLoaded
// rebuilds an equivalent Font from them.
get
{
return annotationFont;
}
set
{
annotationFont = value;
}
}

/// <summary>
/// Gets or sets the pen for use with annotations.
/// </summary>
/// <value>The pen for use with annotations.</value>
public Pen AnnotationPen
{
// The color of this pen is what SavePreferences persists as the annotation color.
get
{
return annotationPen;
}
set
{
annotationPen = value;
}
}

/// <summary>
/// Registers a control so the ToolManager can captures keyboard events occurring in the control.
/// </summary>
/// <param name="control">The control to register.</param>
public void RegisterControlForKeyboardInput(Control control)
{
// Only LightBox and FloatingSeriesForm are supported; both expose CmdKeyDown, which is wired to
// OnKeyUp. Any other control type is silently ignored.
if (control is LightBox)
{
((LightBox)control).CmdKeyDown += keyUpHandler;
}
else
{
if (control is FloatingSeriesForm)
{
((FloatingSeriesForm)control).CmdKeyDown += keyUpHandler;
}
}
}


/// <summary>
/// Unregisters a control so the ToolManager no longer listens for keyboard events.
/// </summary>
/// <param name="control">The control to register.</param>
public void UnregisterControlForKeyboardInput(Control control)
{
// Only a FloatingSeriesForm is detached here; a LightBox passed in keeps its CmdKeyDown
// subscription.
if (control is FloatingSeriesForm)
{
((FloatingSeriesForm)control).CmdKeyDown -= keyUpHandler;
}
}


/// <summary>
/// Registers a control so the ToolManager can captures mouse clicked events occurring in the control.
/// </summary>
/// <param name="control">The control to register.</param>
public void RegisterImageControlForMouseClicks(ImageControl control)
{
// Every click on a registered image control is dispatched by OnImageClicked according to the click
// mode carried in the event.
control.MouseClicked += imageClickHandler;
}

/// <summary>
/// Unregisters a control so the ToolManager no longer listens for mouse clicked events.
/// </summary>
/// <param name="control">The control to unregister.</param>
public void UnregisterImageControlForMouseClicks(ImageControl control)
{
control.MouseClicked -= imageClickHandler;
}


/// <summary>
/// Registers an image box control so the ToolManager can captures mouse wheel events occurring in the control.
/// </summary>
/// <param name="control">The control to register.</param>
internal void RegisterImageBoxControlForMouseWheel(ImageBoxControl control)
{
// Internal: image box controls are registered from within this assembly, and their wheel events
// are mapped to commands through mouse preferences.
control.MouseWheelScrolled += seriesMouseWheelHandler;
}

/// <summary>
/// Unregisters an image box control so the ToolManager no longer listens for mouse wheel events.
/// </summary>
/// <param name="control">The control to unregister.</param>
internal void UnregisterImageBoxControlForMouseWheel(ImageBoxControl control)
{
control.MouseWheelScrolled -= seriesMouseWheelHandler;
}


/// <summary>
/// Registers a control so the ToolManager can captures events occurring in the control.
/// </summary>
/// <param name="control">The control to register.</param>
public void RegisterIHPParentControlForEvents(IHangingProtocolParentControl control)
{
// Active document changes refresh the preset button labels and menu check marks, except for
// TiledImageBox senders.
control.ActiveDocumentChanged += activeDocumentChangedHandler;
}

/// <summary>
/// Unregisters a control so the ToolManager no longer listens for events.
/// </summary>
/// <param name="control">The control to unregister.</param>
public void UnregisterIHPParentControlForEvents(IHangingProtocolParentControl control)
{
control.ActiveDocumentChanged -= activeDocumentChangedHandler;
}


/// <summary>
/// Updates all of the keyboard shortcuts on the menus and in the ToolManager's tool dictionary
/// </summary>
public void UpdateShortcutMappings()
{
// For each toolbar that exists, the key-to-item table from keyboard preferences is applied first
// and ChangeMenu runs afterwards. A null toolbar is skipped without error.
if(App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar != null)
{
App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.UpdateShortcuts(KeyboardPreferences.GetStudyBrowserItemToKeyDictionary());
App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.ChangeMenu();
}

if(App.Instance.Preferences.Tool.StudyForm_CustomToolBar != null)
{
App.Instance.Preferences.Tool.StudyForm_CustomToolBar.UpdateShortcuts(KeyboardPreferences.GetStudyFormItemToKeyDictionary());
App.Instance.Preferences.Tool.StudyForm_CustomToolBar.ChangeMenu();
}
}

/// <summary>
/// Processes a tool strip item click.
/// THIS IS ONLY USED BY CUSTOM TOOLBARS!!!  Each item's tag contains the name of the item.
/// </summary>
/// <param name="studyForm">The associated study form.</param>
/// <param name="item">The tool strip item which is being processed.</param>
public void ProcessToolStripItemClick(LightBox studyForm, ToolStripItem item)
{
// A null item is ignored. An ICommand tag runs only when CanExecute(null) is true. Any other tag
// is cast to string, so a tag of another type throws InvalidCastException here.
if(item == null)
{
return;
}
if(item.Tag is ICommand)
{
var command = item.Tag as ICommand;
if(command.CanExecute(null))
{
command.Execute(null);
}
return;
}
// String tags go through the same path as menu clicks, ending in ActivateTool with no purpose.
ProcessMenuItemClick(studyForm, (string)item.Tag);
}


/// <summary>
/// Non-string payloads are ignored; strings go to the fixed browser command table.
/// </summary>
private void ProcessStudyBrowserMenuItemClick(object obj)
{
if(obj is string)
{
var command = obj as string;

ProcessStudyBrowserMenuCommand(command);
}
}

/// <summary>
/// The two checks are independent. A string runs as a study-form tool against
/// CommandProcessor.ActiveLightBox, and an ICommand runs when CanExecute(null) allows it.
/// </summary>
private void ProcessStudyViewerMenuItemClick(object obj)
{
if(obj is string)
{
string command = obj as string;

ProcessMenuItemClick(CommandProcessor.ActiveLightBox, command);
}

var iCommand = obj as ICommand;
if(iCommand != null)
{
if(iCommand.CanExecute(null))
{
iCommand.Execute(null);
}
}
}

/// <summary>
/// Handles browser operations that carry both selected studies and selected series. Each study is
/// paired with its data source looked up by name, and each series model is converted to
/// SeriesStudyInfo before dispatch. Unlisted operations do nothing.
/// </summary>
private void ProccessSelectedStudiesAndSeries(object obj)
{
var messageData = obj as SelectedStudiesSeriesOperation;

if(messageData != null)
{
//Studies
PatientStudyItem[] selectedStudies = messageData.SelectedStudies.Select(o => new PatientStudyItem(
App.Instance.DataSources.FindByName(o.Datasource),
o.FromBrowserStudyModel())).ToArray();

//Series
SeriesStudyInfo[] seriesUIDs = (from model in messageData.SelectedSeries
select model.FromBrowserSeriesModel()).ToArray();

// Ordinal prefix test at index 0: any operation beginning with
// "StudyBrowser_CustomToolConfiguration" goes to the tool configuration handler with the full name
// and both selections.
if (messageData.Operation.IndexOf("StudyBrowser_CustomToolConfiguration", StringComparison.Ordinal) == 0)
{
CommandProcessor.ProcessToolConfigurationMenuItem(messageData.Operation, selectedStudies, seriesUIDs);
}
else
{
switch (messageData.Operation)
{
case "StudyBrowser_OrthopedicTemplate":
{
CommandProcessor.StudyBrowser_OrthopedicTemplate(selectedStudies, seriesUIDs);
}
break;
case "SeriesView_Open":
{
// Opening requires at least one selected series, and only the first selected study is opened.
if (seriesUIDs.Length != 0)
{
if (selectedStudies is null)
return;

var selectedStudy = selectedStudies.FirstOrDefault();

if (!(selectedStudy is null))
{
// if markup series were supplied, open them together with the selected series of this study.

if (!(messageData.MarkUpSeries is null))
{
// With markup series present, the series list is rebuilt from selected plus markup series, limited
// to the first study's UID. Example: two selected series and one markup series of study A plus one
// markup series of study B give three series, all from A. Without markup the original list is
// kept, including series of other studies.
seriesUIDs = messageData.SelectedSeries.Union(messageData.MarkUpSeries)
.Where(series => series.StudyUid == selectedStudy.Data.StudyUID)
.Select(o => o.FromBrowserSeriesModel()).ToArray();
}

CommandProcessor.StudyBrowser_OpenSeries(selectedStudy, seriesUIDs);
}
}
}
break;
}
}
}
}

/// <summary>
/// Three switches on the same Operation run in sequence, and each operation name appears in at most
/// one of them, so it is dispatched once. The first passes the raw browser models, the second
/// converts them to PatientStudyItem, and the third converts them to StudyPatientModel collections.
/// Names found in none of them do nothing.
/// </summary>
private void ProcessSelectedStudiesOperation(object obj)
{
var messageData = obj as SelectedStudiesOperation;

if(messageData != null)
{
switch(messageData.Operation)
{
case "StudyBrowser_ExamReport":
{
CommandProcessor.StudyBrowser_ExamReport(messageData.SelectedStudies);
}
break;

case "StudyBrowser_TestCommand":
{
}
break;
}

switch(messageData.Operation)
{
case "StudyBrowser_AddToWorklist":
case "StudyBrowser_AssignToWorklist":
case "StudyBrowser_OpenFromWorklist":
case "StudyBrowser_Open":
case "StudyBrowser_Route":
case "StudyBrowser_Documents":
case "StudyBrowser_RISInformation":
case "StudyBrowser_RetrieveImages":
case "StudyBrowser_PatientCD":
case "StudyBrowser_AssignPassword":
case "StudyBrowser_ScanComplete":
case "StudyBrowser_ViewStudyOnOtherWorkstation":
case "StudyBrowser_PriorityRoutine":
case "StudyBrowser_PriorityStat":
case "StudyBrowser_PriorityHigh":
case "StudyBrowser_PriorityMedium":
case "StudyBrowser_PriorityLow":
case "StudyBrowser_Checkout":
case "StudyBrowser_UndoCheckout":
case "StudyBrowser_ResetStatus":
case "StudyBrowser_StudyVerified":
case "StudyBrowser_Reviewed":
case "StudyBrowser_PeerReview":
case "StudyBrowser_UtilizationReview":
case "StudyBrowser_LaunchCardio":
case "StudyBrowser_LaunchMammo":


// The conversion is built only inside this case group, so only these operations pay for looking up
// data sources.
PatientStudyItem[] selectedStudies =
(from o in
messageData.SelectedStudies select new PatientStudyItem(App.Instance.DataSources.FindByName(o.Datasource),
o.FromBrowserStudyModel())).ToArray();

switch(messageData.Operation)
{
case "StudyBrowser_AddToWorklist":
{
CommandProcessor.StudyBrowser_AddToWorklist(selectedStudies);
}
break;
case "StudyBrowser_AssignToWorklist":
{
CommandProcessor.StudyBrowser_AssignToWorklist(selectedStudies);
}
break;
// Opening from the worklist and a plain open share the same open call.
case "StudyBrowser_OpenFromWorklist":
case "StudyBrowser_Open":
{
CommandProcessor.StudyBrowser_Open(selectedStudies);
}
break;
case "StudyBrowser_Route":
{
CommandProcessor.StudyBrowser_Route(selectedStudies);
}
break;
case "StudyBrowser_Documents":
{
CommandProcessor.StudyBrowser_Documents(selectedStudies);
}
break;
case "StudyBrowser_RISInformation":
{
CommandProcessor.StudyBrowser_RISInformation(selectedStudies);
}
break;
case "StudyBrowser_RetrieveImages":
{
CommandProcessor.StudyBrowser_RetrieveImages(selectedStudies);
}
break;
case "StudyBrowser_PatientCD":
{
CommandProcessor.StudyBrowser_PatientCD(selectedStudies);
}
break;
case "StudyBrowser_AssignPassword":
{
CommandProcessor.StudyBrowser_AssignPassword(selectedStudies);
}
break;
case "StudyBrowser_ScanComplete":
{
CommandProcessor.StudyBrowser_ScanComplete(selectedStudies);
}
break;
case "StudyBrowser_ViewStudyOnOtherWorkstation":
{
CommandProcessor.StudyBrowser_ViewStudyOnOtherWorkstation(selectedStudies);
}
break;
case "StudyBrowser_PriorityRoutine":
{
CommandProcessor.StudyBrowser_PriorityRoutine(selectedStudies);
}
break;
case "StudyBrowser_PriorityStat":
{
CommandProcessor.StudyBrowser_PriorityStat(selectedStudies);
}
break;
case "StudyBrowser_PriorityHigh":
{
CommandProcessor.StudyBrowser_PriorityHigh(selectedStudies);
}
break;
case "StudyBrowser_PriorityMedium":
{
CommandProcessor.StudyBrowser_PriorityMedium(selectedStudies);
}
break;
case "StudyBrowser_PriorityLow":
{
CommandProcessor.StudyBrowser_PriorityLow(selectedStudies);
}
break;
case "StudyBrowser_Checkout":
{
CommandProcessor.StudyBrowser_Checkout(selectedStudies);
}
break;
case "StudyBrowser_UndoCheckout":
{
CommandProcessor.StudyBrowser_UndoCheckout(selectedStudies);
}
break;
case "StudyBrowser_ResetStatus":
{
CommandProcessor.StudyBrowser_ResetStatus(selectedStudies);
}
break;
case "StudyBrowser_StudyVerified":
{
CommandProcessor.StudyBrowser_StudyVerified(selectedStudies);
}
break;
case "StudyBrowser_Reviewed":
{
CommandProcessor.StudyBrowser_Reviewed(selectedStudies);
}
break;
case "StudyBrowser_PeerReview":
{
CommandProcessor.StudyBrowser_PeerReview(selectedStudies);
}
break;
case "StudyBrowser_UtilizationReview":
{
CommandProcessor.StudyBrowser_UtilizationReview(selectedStudies);
}
break;
case "StudyBrowser_LaunchCardio":
{
CommandProcessor.StudyBrowser_LaunchCardio(selectedStudies);
}
break;
case "StudyBrowser_LaunchMammo":
{
CommandProcessor.StudyBrowser_LaunchMammo(selectedStudies);
}
break;
}
break;
}

switch(messageData.Operation)
{
case "StudyBrowser_RemoveFromWorklist":
case "StudyBrowser_TeachingFile":
case "StudyBrowser_StudyOfInterest":
case "StudyBrowser_OpenAndOld":
case "StudyBrowser_OpenInCurrentWorkspace":
{
// These operations take an observable list of StudyPatientModel, each built from the browser model
// and its data source found by name.
IObservableList<StudyPatientModel> selectedStudies = new ThreadSafeObservableCollection<StudyPatientModel>();
foreach(var selectedStudy in messageData.SelectedStudies)
{
var selectedStudyModel = new StudyPatientModel(selectedStudy, App.Instance.DataSources.FindByName(selectedStudy.Datasource));

selectedStudies.Add(selectedStudyModel);
}

switch(messageData.Operation)
{
case "StudyBrowser_RemoveFromWorklist":
{
CommandProcessor.StudyBrowser_RemoveFromWorklist(selectedStudies);
}
break;
case "StudyBrowser_TeachingFile":
{
// Reuses the study form's teaching file entry, with true and the browser selection instead of the
// false and null the study form passes.
CommandProcessor.StudyForm_TeachingFile(true, selectedStudies, null, false);
}
break;
case "StudyBrowser_StudyOfInterest":
{
CommandProcessor.StudyForm_StudyOfInterest(true, selectedStudies);
}
break;
case "StudyBrowser_OpenAndOld":
{
CommandProcessor.StudyBrowser_OpenWithPriors(selectedStudies);
}
break;

case "StudyBrowser_OpenInCurrentWorkspace":
{
CommandProcessor.StudyBrowser_OpenInCurrentWorkSpace(selectedStudies);
}
break;
}
}
break;

case "StudyBrowser_ClearWorklist":
{
// ClearWorklist needs view models, so each StudyPatientModel is wrapped in a
// StudyPatientViewModel.
IObservableList<StudyPatientViewModel> selectedStudies = new ThreadSafeObservableCollection<StudyPatientViewModel>();
foreach(var selectedStudy in messageData.SelectedStudies)
{
var selectedStudyModel = new StudyPatientViewModel(
new StudyPatientModel(selectedStudy, App.Instance.DataSources.FindByName(selectedStudy.Datasource)));

selectedStudies.Add(selectedStudyModel);
}

switch(messageData.Operation)
{
case "StudyBrowser_ClearWorklist":
{
CommandProcessor.StudyBrowser_ClearWorklist(selectedStudies);
}
break;

}
}
break;
}
}
}


/// <summary>
/// Processes the command of a menu item based on its click data.
/// THIS IS ONLY USED BY CUSTOM MENUS!!! Each item's click data contains the name of the item.
/// </summary>
/// <param name="studyForm">The associated study form.</param>
/// <param name="itemName">The name of the item which is being processed.</param>
public void ProcessMenuItemClick(LightBox studyForm, string itemName)
{
// Menu clicks never carry a purpose, so ActivateTool receives null for it.
ActivateTool(studyForm, itemName, null);
}

/// <summary>
/// Handles browser commands that need no selection. Unlike ActivateTool, there is no try/catch here
/// and ToolActivated is not raised, so exceptions from these commands reach the caller. Unknown
/// names go to the custom tool and aggregator lookup.
/// </summary>
private void ProcessStudyBrowserMenuCommand(string command)
{
switch(command)
{
//File
case "StudyBrowser_OpenFromDirectory":
{
CommandProcessor.StudyBrowser_OpenFromDirectory();
}
break;
case "StudyBrowser_OpenFromFile":
{
CommandProcessor.StudyBrowser_OpenFromFile();
}
break;
case "StudyBrowser_Exit":
{
CommandProcessor.StudyBrowser_Exit();
}
break;
case "StudyBrowser_CloseAndOpenNextWorklistItem":
{
CommandProcessor.StudyBrowser_CloseAndOpenNextWorklistItem();
}
break;
case "StudyBrowser_WorkspaceClose":
{
CommandProcessor.StudyBrowser_WorkspaceClose();
}
break;
case "StudyBrowser_CloseAll":
{
CommandProcessor.StudyBrowser_CloseAll(true);
}
break;
case "StudyBrowser_Print":
{
CommandProcessor.StudyBrowser_Print();
}
break;
case "StudyBrowser_ManageReports":
{
CommandProcessor.StudyBrowser_ManageReports();
}
break;
//Preferences
case "StudyBrowser_Options":
{
CommandProcessor.StudyBrowser_Options();
}
break;
case "StudyBrowser_WLPresets":
{
CommandProcessor.StudyBrowser_WLPresets();
}
break;
case "StudyBrowser_ConfigureMonitors":
{
CommandProcessor.StudyBrowser_ConfigureMonitors();
}
break;
case "StudyBrowser_ResetPreferences":
{
CommandProcessor.StudyBrowser_ResetPreferences();
}
break;
case "StudyBrowser_SavePreferences":
{
CommandProcessor.StudyBrowser_SavePreferences();
}
break;
case "StudyBrowser_ReloadPreferences":
{
CommandProcessor.StudyBrowser_ReloadPreferences();
}
break;
case "StudyBrowser_ExportPreferences":
{
CommandProcessor.StudyBrowser_ExportPreferences();
}
break;
case "StudyBrowser_ImportPreferences":
{
CommandProcessor.StudyBrowser_ImportPreferences();
}
break;
case "StudyBrowser_ExportUserPreferences":
{
CommandProcessor.StudyBrowser_ExportUserPreferences();
}
break;
case "StudyBrowser_ImportArchivePreferences":
{
CommandProcessor.StudyBrowser_ImportArchivePreferences();
}
break;
case "StudyBrowser_SaveSitePreferences":
{
CommandProcessor.StudyBrowser_SaveSitePreferences();
}
break;
case "StudyBrowser_CustomizeToolbar":
{
CommandProcessor.StudyBrowser_CustomizeToolbar();
}
break;
//Help
case "StudyBrowser_Instructions":
{
CommandProcessor.StudyBrowser_Instructions();
}
break;
case "StudyBrowser_CurrentUserInfo":
{
CommandProcessor.StudyBrowser_CurrentUserInfo();
}
break;
case "StudyBrowser_UserManual":
{
CommandProcessor.StudyBrowser_UserManual();
}
break;
case "StudyBrowser_VideoHelp":
{
CommandProcessor.StudyBrowser_VideoHelp();
}
break;
case "StudyBrowser_WhatsNew":
{
CommandProcessor.StudyBrowser_WhatsNew();
}
break;
case "StudyBrowser_About":
{
CommandProcessor.StudyBrowser_About();
}
break;
case "StudyBrowser_ContactSupport":
{
CommandProcessor.StudyBrowser_ContactSupport();
}
break;
case "StudyBrowser_SubmitFeedback":
{
CommandProcessor.StudyBrowser_SubmitFeedback();
}
break;
default:
{
HandleCustomToolsAndCommandAggregatorCommands(command);
}
break;
}
}
/// <summary>
/// Activates a tool based on its tool name.
/// </summary>
/// <param name="toolName">The name of the tool being activated.</param>
/// <param name="purpose">The purpose of the tool being activated</param>
public void ActivateTool(LightBox studyForm, string toolName, string purpose)
{
// Read before dispatch because the tool cases below call ActivateTool or DeactivateTool on it; it
// must not be null for those cases.
Workspace activeSession = App.Instance.MainForm.DicomViewer.ActiveWorkspace;

// The statistics notification is sent before the try block, so every requested name is reported,
// including unknown names and commands that later fail.
ViewerEventsMediator.Instance.NotifyColleagues(ViewerEventsMessages.ViewerMenuCommandSelected, toolName);

try
{
// Each dispatch runs inside an Activity named after the tool, which is disposed when the switch
// finishes and before ToolActivated is raised.
using(Activity activity = new Activity(toolName))
{
switch(toolName)
{
case "StudyForm_ChooseSeriesLayout":
{
CommandProcessor.StudyForm_ChooseSeriesLayout();
}
break;
case "StudyForm_ShowAllSeries":
{
CommandProcessor.StudyForm_ShowAllSeries();
}
break;
case "StudyForm_SelectAllSeries":
{
CommandProcessor.StudyForm_SelectAllSeries();
}
break;
case "StudyForm_StudyClose":
{
CommandProcessor.StudyForm_StudyClose(true);
}
break;
case "StudyForm_StudyCloseAndShowStudyBrowser":
{
CommandProcessor.StudyForm_StudyCloseAndShowStudyBrowser();
}
break;
case "StudyForm_WorkspaceClose":
{
CommandProcessor.StudyForm_WorkspaceClose(true);
}
break;
case "StudyForm_CloseAll":
{
CommandProcessor.StudyForm_StudyCloseAll(true);
}
break;
case "StudyForm_CloseAllAndShowStudyBrowser":
{
CommandProcessor.StudyForm_CloseAllAndShowStudyBrowser();
}
break;
case "StudyForm_MarkReviewedCloseAllShowStudyBrowser":
{
CommandProcessor.StudyForm_MarkReviewedCloseWorkspaceAndShowStudyBrowser();
}
break;
case "StudyForm_StudySplitVertical":
{
CommandProcessor.StudyForm_StudySplitVertical(studyForm);
}
break;
case "StudyForm_ChooseSeries":
{
CommandProcessor.StudyForm_ChooseSeries(studyForm);
}
break;
case "StudyForm_AutoSync":
{
CommandProcessor.StudyForm_AutoSync(studyForm);
}
break;
case "StudyForm_MagnifyMode":
{
CommandProcessor.StudyForm_MagnifyMode(studyForm);
}
break;
case "StudyForm_MagnifyGlassSize":
{
CommandProcessor.StudyForm_MagnifyGlassSize(studyForm);
}
break;
case "StudyForm_MagnifyUp":
{
// Magnify up and down share one entry, with true for up and false for down; the mouse wheel
// handler uses the same calls.
CommandProcessor.StudyForm_Magnify(true);
}
break;
case "StudyForm_MagnifyDown":
{
CommandProcessor.StudyForm_Magnify(false);
}
break;
case "StudyForm_CrossLocalize":
{
CommandProcessor.StudyForm_CrossLocalize(studyForm);
}
break;
case "StudyForm_SetSync":
{
CommandProcessor.StudyForm_SetSync(studyForm);
}
break;
case "StudyForm_Aggregate":
{
CommandProcessor.StudyForm_Aggregate(studyForm);
}
break;
case "StudyForm_Print":
{
CommandProcessor.StudyForm_Print();
}
break;
case "StudyForm_Route":
{
CommandProcessor.StudyForm_Route(studyForm);
}
break;
case "StudyForm_Documents":
{
CommandProcessor.StudyForm_Documents(null);
}
break;
case "StudyForm_ExamReport":
{
CommandProcessor.StudyForm_ExamReport(null);
}
break;
case "StudyForm_ManageReports":
{
CommandProcessor.StudyForm_ManageReports();
}
break;
case "StudyForm_RISInformation":
{
CommandProcessor.StudyForm_RISInformation(null);
}
break;
case "StudyForm_SRShowFindingCenter":
{
CommandProcessor.StudyForm_SRShowFindingCenter();
}
break;
case "StudyForm_SRShowFindingOutline":
{
CommandProcessor.StudyForm_SRShowFindingOutline();
}
break;
case "StudyForm_SRShowIndividualCalcifcations":
{
CommandProcessor.StudyForm_SRShowIndividualCalcifcations();
}
break;
case "StudyForm_KeyImages":
{
CommandProcessor.StudyForm_KeyImages(studyForm);
}
break;
case "StudyForm_PatientCD":
{
CommandProcessor.StudyForm_PatientCD(studyForm);
}
break;
case "StudyForm_LaunchCardio":
{
CommandProcessor.StudyForm_LaunchCardio(studyForm);
}
break;
case "StudyForm_LaunchMammo":
{
CommandProcessor.StudyForm_LaunchMammo(studyForm);
}
break;
case "StudyForm_ReverseCrossLocalize":
{
// Reverse cross-localize asks for two permissions before activation. If Authorize throws, the
// catch below reports the error and the tool is not activated.
App.Instance.Authorize(NovaPacsPermission.CrossLocalize);
App.Instance.Authorize(NovaPacsPermission.ImageSync);
activeSession.ActivateTool(RadiologistTool.ReverseCrossLocalize, purpose);
}
break;
case "StudyForm_MoveImages":
{
activeSession.ActivateTool(RadiologistTool.MoveImages, purpose);
}
break;
case "StudyForm_TeachingFile":
{
CommandProcessor.StudyForm_TeachingFile(false, null, null, false);
}
break;
case "StudyForm_StudyOfInterest":
{
CommandProcessor.StudyForm_StudyOfInterest(false, null);
}
break;
case "StudyForm_UploadToMileNex":
{
CommandProcessor.StudyForm_UploadToMileNex();
}
break;
case "StudyForm_Research":
{
CommandProcessor.StudyForm_Research();
}
break;
case "StudyForm_SaveViewSettings":
{
CommandProcessor.StudyForm_SaveViewSettings(studyForm);
}
break;
case "StudyForm_Minimize":
{
CommandProcessor.StudyForm_Minimize();
}
break;
case "StudyForm_Exit":
{
CommandProcessor.StudyForm_Exit(false);
}
break;
case "StudyForm_Dictate":
{
CommandProcessor.StudyForm_Dictate();
}
break;
case "StudyForm_AssignPassword":
{
CommandProcessor.StudyForm_AssignPassword(studyForm);
}
break;
case "StudyForm_Comments":
{
CommandProcessor.StudyForm_Comments();
}
break;
case "StudyForm_PatientHistory":
{
CommandProcessor.StudyForm_PatientHistory();
}
break;
case "StudyForm_ViewStudyOnOtherWorkstation":
{
CommandProcessor.StudyForm_ViewStudyOnOtherWorkstation();
}
break;
case "StudyForm_OrthopedicTemplate":
{
CommandProcessor.StudyForm_OrthopedicTemplate();
}
break;
case "StudyForm_PriorityRoutine":
{
CommandProcessor.StudyForm_PriorityRoutine(studyForm);
}
break;
case "StudyForm_PriorityStat":
{
CommandProcessor.StudyForm_PriorityStat(studyForm);
}
break;
case "StudyForm_PriorityHigh":
{
CommandProcessor.StudyForm_PriorityHigh(studyForm);
}
break;
case "StudyForm_PriorityMedium":
{
CommandProcessor.StudyForm_PriorityMedium(studyForm);
}
break;
case "StudyForm_PriorityLow":
{
CommandProcessor.StudyForm_PriorityLow(studyForm);
}
break;
case "StudyForm_Checkout":
{
CommandProcessor.StudyForm_Checkout();
}
break;
case "StudyForm_UndoCheckout":
{
CommandProcessor.StudyForm_UndoCheckout();
}
break;
case "StudyForm_Reviewed":
{
CommandProcessor.StudyForm_Reviewed();
}
break;
case "StudyForm_ResetStatus":
{
CommandProcessor.StudyForm_ResetStatus(studyForm);
}
break;
case "StudyForm_PeerReview":
{
CommandProcessor.StudyForm_PeerReview(studyForm);
}
break;
case "StudyForm_UtilizationReview":
{
CommandProcessor.StudyForm_UtilizationReview();
}
break;
case "StudyForm_FavoriteView1":
{
// FavoriteView1 through FavoriteView10 map to zero-based shortcut indexes 0 through 9.
CommandProcessor.StudyForm_FavoriteViewShortcut(0);
}
break;
case "StudyForm_FavoriteView2":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(1);
}
break;
case "StudyForm_FavoriteView3":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(2);
}
break;
case "StudyForm_FavoriteView4":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(3);
}
break;
case "StudyForm_FavoriteView5":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(4);
}
break;
case "StudyForm_FavoriteView6":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(5);
}
break;
case "StudyForm_FavoriteView7":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(6);
}
break;
case "StudyForm_FavoriteView8":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(7);
}
break;
case "StudyForm_FavoriteView9":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(8);
}
break;
case "StudyForm_FavoriteView10":
{
CommandProcessor.StudyForm_FavoriteViewShortcut(9);
}
break;
case "StudyForm_ApplyNextLayout":
{
CommandProcessor.StudyForm_ApplyNextLayout();
}
break;
case "StudyForm_ApplyPreviousLayout":
{
CommandProcessor.StudyForm_ApplyPrevousLayout();
}
break;
case "StudyForm_StudyVerified":
{
CommandProcessor.StudyForm_StudyVerified(studyForm);
}
break;
case "StudyForm_RemoveImage":
{
CommandProcessor.StudyForm_RemoveImage(studyForm);
}
break;
case "StudyForm_TabarFilter":
{
CommandProcessor.StudyForm_TabarFilter(studyForm);
}
break;
case "StudyForm_SelectAllImages":
{
CommandProcessor.StudyForm_SelectAllImages(studyForm);
}
break;
case "StudyForm_SeriesClose":
{
CommandProcessor.StudyForm_SeriesClose(studyForm);
}
break;
case "StudyForm_Tiled":
{
CommandProcessor.StudyForm_Tiled();
}
break;
case "StudyForm_Cine":
{
CommandProcessor.StudyForm_Cine();
}
break;
case "StudyForm_3D":
{
CommandProcessor.StudyForm_3D();
}
break;
// Both MPR names open the same MPR command.
case "StudyForm_MPR":
case "StudyForm_MPR_3D":
{
CommandProcessor.StudyForm_MPR();
}
break;
case "StudyForm_ImageFusion":
{
CommandProcessor.StudyForm_ImageFusion();
}
break;
case "StudyForm_AdjustAll":
{
CommandProcessor.StudyForm_AdjustAll(studyForm);
}
break;
case "StudyForm_SeriesSplitHorizontal":
{
CommandProcessor.StudyForm_SeriesSplitHorizontal(studyForm);
}
break;
case "StudyForm_SeriesSplitVertical":
{
CommandProcessor.StudyForm_SeriesSplitVertical(studyForm);
}
break;
case "StudyForm_ChooseImageLayout":
{
CommandProcessor.StudyForm_ChooseImageLayout(studyForm);
}
break;
case "StudyForm_CreateNewView":
{
CommandProcessor.StudyForm_CreateNewView(studyForm);
}
break;
case "StudyForm_Subtract":
{
CommandProcessor.StudyForm_Subtract();
}
break;
case "StudyForm_AdvancedAnalysis":
{
CommandProcessor.StudyForm_AdvancedAnalysis();
}
break;
case "StudyForm_EjectionFraction":
{
CommandProcessor.StudyForm_QLVA();
}
break;
case "StudyForm_MREjectionFraction":
{
CommandProcessor.StudyForm_MREjectionFraction();
}
break;
case "StudyForm_PercentStenosis":
{
CommandProcessor.StudyForm_QCA();
}
break;
case "StudyForm_ROIOverTime":
{
CommandProcessor.StudyForm_RoiOverTime();
}
break;
case "StudyForm_RoiFlowVolume":
{
CommandProcessor.StudyForm_RoiFlowVolume();
}
break;
case "StudyForm_MoveNextZoomQuadrant":
{
CommandProcessor.StudyForm_MoveNextZoomQuadrant();
}
break;
case "StudyForm_MovePreviousZoomQuadrant":
{
CommandProcessor.StudyForm_MovePreviousZoomQuadrant();
}
break;
case "StudyForm_MammoPresenterNextStep":
{
CommandProcessor.StudyForm_MammoPresenterNextStep();
}
break;
case "StudyForm_MammoPresenterPreviousStep":
{
CommandProcessor.StudyForm_MammoPresenterPreviousStep();
}
break;
case "StudyForm_ByImageNumberAscending":
{
CommandProcessor.StudyForm_ByImageNumberAscending(studyForm);
}
break;
case "StudyForm_ByImageNumberDescending":
{
CommandProcessor.StudyForm_ByImageNumberDescending(studyForm);
}
break;
case "StudyForm_BySliceLocationAscending":
{
CommandProcessor.StudyForm_BySliceLocationAscending(studyForm);
}
break;
case "StudyForm_BySliceLocationDescending":
{
CommandProcessor.StudyForm_BySliceLocationDescending(studyForm);
}
break;
// WLPreset1 through WLPreset12 are the buttons whose labels UpdateStudyFormToolbars sets from the
// active modality's presets.
case "StudyForm_WLPreset1":
{
CommandProcessor.StudyForm_WLPreset1(studyForm);
}
break;
case "StudyForm_WLPreset2":
{
CommandProcessor.StudyForm_WLPreset2(studyForm);
}
break;
case "StudyForm_WLPreset3":
{
CommandProcessor.StudyForm_WLPreset3(studyForm);
}
break;
case "StudyForm_WLPreset4":
{
CommandProcessor.StudyForm_WLPreset4(studyForm);
}
break;
case "StudyForm_WLPreset5":
{
CommandProcessor.StudyForm_WLPreset5(studyForm);
}
break;
case "StudyForm_WLPreset6":
{
CommandProcessor.StudyForm_WLPreset6(studyForm);
}
break;
case "StudyForm_WLPreset7":
{
CommandProcessor.StudyForm_WLPreset7(studyForm);
}
break;
case "StudyForm_WLPreset8":
{
CommandProcessor.StudyForm_WLPreset8(studyForm);
}
break;
case "StudyForm_WLPreset9":
{
CommandProcessor.StudyForm_WLPreset9(studyForm);
}
break;
case "StudyForm_WLPreset10":
{
CommandProcessor.StudyForm_WLPreset10(studyForm);
}
break;
case "StudyForm_WLPreset11":
{
CommandProcessor.StudyForm_WLPreset11(studyForm);
}
break;
case "StudyForm_WLPreset12":
{
CommandProcessor.StudyForm_WLPreset12(studyForm);
}
break;
case "StudyForm_AutoWinLevel":
{
CommandProcessor.StudyForm_AutoWindowLevel();
}
break;
case "StudyForm_AutoWindowLevelAll":
{
CommandProcessor.StudyForm_AutoWindowLevelAll();
}
break;
case "StudyForm_GetWinLevelInfo":
{
CommandProcessor.StudyFormGetWinLevelInfo();
}
break;
case "StudyForm_AdjustAutoWinLevel":
{
CommandProcessor.StudyForm_AdjustAutoWinLevel();
}
break;
case "StudyForm_SetWLPreset1":
{
CommandProcessor.StudyForm_SetWLPreset1(studyForm);
}
break;
case "StudyForm_SetWLPreset2":
{
CommandProcessor.StudyForm_SetWLPreset2(studyForm);
}
break;
case "StudyForm_SetWLPreset3":
{
CommandProcessor.StudyForm_SetWLPreset3(studyForm);
}
break;
case "StudyForm_SetWLPreset4":
{
CommandProcessor.StudyForm_SetWLPreset4(studyForm);
}
break;
case "StudyForm_SetWLPreset5":
{
CommandProcessor.StudyForm_SetWLPreset5(studyForm);
}
break;
case "StudyForm_SetWLPreset6":
{
CommandProcessor.StudyForm_SetWLPreset6(studyForm);
}
break;
case "StudyForm_SetWLPreset7":
{
CommandProcessor.StudyForm_SetWLPreset7(studyForm);
}
break;
case "StudyForm_SetWLPreset8":
{
CommandProcessor.StudyForm_SetWLPreset8(studyForm);
}
break;
case "StudyForm_SetWLPreset9":
{
CommandProcessor.StudyForm_SetWLPreset9(studyForm);
}
break;
case "StudyForm_SetWLPreset10":
{
CommandProcessor.StudyForm_SetWLPreset10(studyForm);
}
break;
case "StudyForm_SetWLPreset11":
{
CommandProcessor.StudyForm_SetWLPreset11(studyForm);
}
break;
case "StudyForm_SetWLPreset12":
{
CommandProcessor.StudyForm_SetWLPreset12(studyForm);
}
break;
case "StudyForm_ShowImageBoxInfoDialog":
{
CommandProcessor.StudyFormShowImageBoxStats();
}
break;
// The tool name itself is passed as the color map name. UpdateStudyFormMenuItemCheckState later
// checks the menu item whose name equals the applied ColorMapName.
case "StudyForm_ColorLUT1":
case "StudyForm_ColorLUT2":
case "StudyForm_ColorLUT3":
case "StudyForm_ColorLUT4":
case "StudyForm_ColorLUT5":
case "StudyForm_ColorLUT6":
case "StudyForm_ColorLUT7":
case "StudyForm_ColorLUT8":
case "StudyForm_ColorLUT9":
case "StudyForm_ColorLUT10":
case "StudyForm_ColorLUT11":
case "StudyForm_ColorLUT12":
case "StudyForm_ColorLUT13":
case "StudyForm_ColorLUT14":
{
CommandProcessor.StudyForm_Colorize(toolName);
}
break;
case "StudyForm_ResetColors":
{
// A null color map name is the reset path for colorization.
CommandProcessor.StudyForm_Colorize(null);
}
break;
case "StudyForm_UndoSelectAllImages":
{
CommandProcessor.StudyForm_UndoSelectAllImages();
}
break;
case "StudyForm_AddToKeyImages":
{
CommandProcessor.StudyForm_AddToKeyImages(studyForm);
}
break;
case "StudyForm_AddCriticalFindings":
{
CommandProcessor.StudyForm_AddCriticalFindings();
}
break;
case "StudyForm_AddStudyFindingRecord":
{
CommandProcessor.StudyForm_AddStudyFindingRecord();
}
break;
case "StudyForm_RemoveFromKeyImages":
{
CommandProcessor.StudyForm_RemoveFromKeyImages(studyForm);
}
break;
case "StudyForm_ZoomNone":
{
CommandProcessor.StudyForm_ZoomNone(studyForm);
}
break;
case "StudyForm_ZoomToFit":
{
CommandProcessor.StudyForm_ZoomToFit(studyForm);
}
break;
case "StudyForm_ZoomToFill":
{
CommandProcessor.StudyForm_ZoomToFill(studyForm);
}
break;
case "StudyForm_ZoomMap":
{
CommandProcessor.StudyForm_ZoomMap();
}
break;
case "StudyForm_Reload":
{
CommandProcessor.StudyForm_Reload(studyForm);
}
break;
case "StudyForm_Invert":
{
CommandProcessor.StudyForm_Invert(studyForm);
}
break;
case "StudyForm_CalibrateMeasurement":
{
CommandProcessor.StudyForm_CalibrateMeasurement(studyForm);
}
break;
case "StudyForm_Details":
{
CommandProcessor.StudyForm_Details(studyForm);
}
break;
case "StudyForm_ExportToFile":
{
CommandProcessor.StudyForm_ExportToFile(studyForm);
}
break;
case "StudyForm_SetWinLevel":
{
CommandProcessor.StudyForm_SetWinLevel();
}
break;
case "StudyForm_EqualizeHistogram":
{
CommandProcessor.StudyForm_EqualizeHistogram();
}
break;
case "StudyForm_DiagnosticDetails":
{
CommandProcessor.StudyForm_DiagnosticDetails(studyForm);
}
break;
case "StudyForm_Smooth":
{
CommandProcessor.StudyForm_Smooth();
}
break;
case "StudyForm_Sharpen":
{
CommandProcessor.StudyForm_Sharpen();
}
break;
case "StudyForm_LocalContrastEnhancement":
{
CommandProcessor.StudyForm_LocalContrastEnhancement();
}
break;
case "StudyForm_SubtractMultiFrame":
{
CommandProcessor.StudyForm_SubtractMultiFrame();
}
break;
case "StudyForm_FlipHorizontal":
{
CommandProcessor.StudyForm_FlipHorizontal(studyForm);
}
break;
case "StudyForm_FlipVertical":
{
CommandProcessor.StudyForm_FlipVertical(studyForm);
}
break;
case "StudyForm_RotateRight":
{
CommandProcessor.StudyForm_RotateRight(studyForm);
}
break;
case "StudyForm_RotateLeft":
{
CommandProcessor.StudyForm_RotateLeft(studyForm);
}
break;
case "StudyForm_Color":
{
CommandProcessor.StudyForm_Color(studyForm);
}
break;
case "StudyForm_Font":
{
CommandProcessor.StudyForm_Font(studyForm);
}
break;
//Tools
case "StudyForm_ResetCursor":
{
// Resets image sync with empty arguments first, then drops the active tool so the workspace falls
// back to no tool.
App.Instance.MainForm.SyncWithImage(null, 0, false, null, null);
activeSession.DeactivateTool();
}
break;
case "StudyForm_Pen":
{
activeSession.ActivateTool(RadiologistTool.AnnotatePen, purpose);
}
break;
case "StudyForm_Polygon":
{
// Pixel annotation shapes (polygon, rectangle, circle, ellipse, point, measure point, arrow) each
// require the AnnotatePixel permission before activation. Pen, text, coordinates and the
// measurement tools activate without a check.
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotatePolygon, purpose);
}
break;
case "StudyForm_Rectangle":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotateRectangle, purpose);
}
break;
case "StudyForm_Circle":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotateCircle, purpose);
}
break;
case "StudyForm_Ellipse":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotateEllipse, purpose);
}
break;
case "StudyForm_Point":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotatePoint, purpose);
}
break;
case "StudyForm_MeasurePoint":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotateMeasurePoint, purpose);
}
break;
case "StudyForm_Coordinates":
{
activeSession.ActivateTool(RadiologistTool.AnnotateCoordinates, purpose);
}
break;
case "StudyForm_Arrow":
{
App.Instance.Authorize(NovaPacsPermission.AnnotatePixel);
activeSession.ActivateTool(RadiologistTool.AnnotateArrow, purpose);
}
break;
case "StudyForm_Text":
{
activeSession.ActivateTool(RadiologistTool.AnnotateText, purpose);
}
break;
case "StudyForm_Spine":
{
activeSession.ActivateTool(RadiologistTool.SpineLabeling, purpose);
}
break;
case "StudyForm_CalciumScoring":
{
App.Instance.Authorize(NovaPacsPermission.CalciumScoring);
activeSession.ActivateTool(RadiologistTool.CalciumScoring, purpose);
}
break;
case "StudyForm_MeasureLength":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasure, purpose);
}
break;
case "StudyForm_MeasurePath":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasurePath, purpose);
}
break;
case "StudyForm_MeasureArea":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasureArea, purpose);
}
break;
case "StudyForm_MeasureGraph":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasureGraph, purpose);
}
break;
case "StudyForm_MeasureVolume":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasureVolume, purpose);
}
break;
case "StudyForm_MeasureAngle":
{
activeSession.ActivateTool(RadiologistTool.AnnotateMeasureAngle, purpose);
}
break;
case "StudyForm_CobbAngle":
{
activeSession.ActivateTool(RadiologistTool.AnnotateCobbAngle, purpose);
}
break;
case "StudyForm_EjectionFractionAnnotation":
{
activeSession.ActivateTool(RadiologistTool.AnnotateEjectionFraction, purpose);
}
break;
case "StudyForm_Record":
{
CommandProcessor.StudyForm_Record(studyForm);
}
break;
case "StudyForm_Play":
{
CommandProcessor.StudyForm_Play(studyForm);
}
break;
case "StudyForm_Stop":
{
CommandProcessor.StudyForm_Stop(studyForm);
}
break;
case "StudyForm_ShowScale":
{
CommandProcessor.StudyForm_ShowScale(studyForm);
}
break;
case "StudyForm_HideAll":
{
CommandProcessor.StudyForm_HideAll(studyForm);
}
break;
case "StudyForm_Erase":
{
CommandProcessor.StudyForm_Erase();
}
break;
case "StudyForm_EraseAll":
{
CommandProcessor.StudyForm_EraseAll();
}
break;
case "StudyForm_Undo":
{
CommandProcessor.StudyForm_Undo(studyForm);
}
break;
case "StudyForm_Redo":
{
CommandProcessor.StudyForm_Redo(studyForm);
}
break;
case "StudyForm_AnnotationHistory":
{
CommandProcessor.StudyForm_History(studyForm);
}
break;
case "StudyForm_EchocardiogramMeasurements":
{
CommandProcessor.StudyForm_EchocardiogramMeasurements(studyForm);
}
break;
// All five ROI tools require the AnnotateROI permission before they are activated.
case "StudyForm_ROIPolygon":
{
App.Instance.Authorize(NovaPacsPermission.AnnotateROI);
activeSession.ActivateTool(RadiologistTool.AnnotateROIPolygon, purpose);
}
break;
case "StudyForm_ROIRectangle":
{
App.Instance.Authorize(NovaPacsPermission.AnnotateROI);
activeSession.ActivateTool(RadiologistTool.AnnotateROIRectangle, purpose);
}
break;
case "StudyForm_ROICircle":
{
App.Instance.Authorize(NovaPacsPermission.AnnotateROI);
activeSession.ActivateTool(RadiologistTool.AnnotateROICircle, purpose);
}
break;
case "StudyForm_ROIEllipse":
{
App.Instance.Authorize(NovaPacsPermission.AnnotateROI);
activeSession.ActivateTool(RadiologistTool.AnnotateROIEllipse, purpose);
}
break;
case "StudyForm_ROIPoint":
{
App.Instance.Authorize(NovaPacsPermission.AnnotateROI);
activeSession.ActivateTool(RadiologistTool.AnnotateROIPoint, purpose);
}
break;
case "StudyForm_NextWorkspace":
{
CommandProcessor.StudyForm_NextWorkspace();
}
break;
case "StudyForm_PreviousWorkspace":
{
CommandProcessor.StudyForm_PreviousWorkspace();
}
break;
case "StudyForm_NextStudy":
{
CommandProcessor.StudyForm_NextStudy();
}
break;
case "StudyForm_PreviousStudy":
{
CommandProcessor.StudyForm_PreviousStudy();
}
break;
case "StudyForm_NextSeries":
{
CommandProcessor.StudyForm_NextSeries();
}
break;
case "StudyForm_PreviousSeries":
{
CommandProcessor.StudyForm_PreviousSeries();
}
break;
case "StudyForm_NextPage":
{
CommandProcessor.StudyForm_NextPage();
}
break;
case "StudyForm_PreviousPage":
{
CommandProcessor.StudyForm_PreviousPage();
}
break;
case "StudyForm_NextImage":
{
CommandProcessor.StudyForm_NextImage();
}
break;
case "StudyForm_PreviousImage":
{
CommandProcessor.StudyForm_PreviousImage();
}
break;
case "StudyForm_FirstImage":
{
CommandProcessor.StudyForm_FirstImage();
}
break;
case "StudyForm_LastImage":
{
CommandProcessor.StudyForm_LastImage();
}
break;
case "StudyForm_ShowStudyBrowser":
{
CommandProcessor.StudyForm_ShowStudyBrowser(true);
}
break;
case "StudyForm_CloseAndOpenNextWorklistItem":
{
// The study-form shortcut reuses the browser's close-and-open-next worklist command.
CommandProcessor.StudyBrowser_CloseAndOpenNextWorklistItem();
}
break;
case "StudyForm_MarkReviewedCloseAndOpenNextWorklistItem":
{
CommandProcessor.StudyBrowser_MarkReviewedCloseAndOpenNextWorklistItem();
}
break;
case "StudyForm_Instructions":
{
CommandProcessor.StudyForm_Instructions();
}
break;
case "StudyForm_UserManual":
{
CommandProcessor.StudyForm_UserManual();
}
break;
case "StudyForm_WhatsNew":
{
CommandProcessor.StudyForm_WhatsNew();
}
break;
case "StudyForm_About":
{
CommandProcessor.StudyForm_About();
}
break;
case "StudyForm_CustomizeToolbar":
{
CommandProcessor.StudyForm_CustomizeToolbar();
}
break;
case "StudyForm_CustomTools":
{
CommandProcessor.StudyForm_CustomTools();
}
break;
default:
{
// Names not in the table fall through to custom tool configuration or an aggregator command.
HandleCustomToolsAndCommandAggregatorCommands(toolName);
}
// Returns instead of breaking, so ToolActivated is not raised and check marks are not refreshed
// for names handled this way.
return;
}
}


// Reached only after a listed case completes without throwing.
OnToolActivated(toolName);
}
catch(Exception e)
{
// Builds a readable name for the error message from the StudyForm_MainMenu resources. When there
// is no entry, the text after the last underscore is used: "StudyForm_MeasureArea" becomes
// "MeasureArea", and a name with no underscore (index -1) is used whole.
var toolText = Meltavex.Applications.PacsViewer.Resources.StudyForm_MainMenu.ResourceManager.GetString(toolName, Meltavex.Applications.PacsViewer.Resources.StudyForm_MainMenu.Culture);

if(string.IsNullOrEmpty(toolText))
{
var underscoreIndex = toolName.LastIndexOf('_');

toolText = toolName.Substring(underscoreIndex + 1);
}

App.Instance.ShowError(null, string.Format(Strings.R_ToolManager0009, toolText), null, e);
}
}

/// <summary>
/// Handles non-studyform special commands that the aggregator provides a handler for.
/// </summary>
private static void HandleCustomToolsAndCommandAggregatorCommands(string toolName)
{
// handle any custom tool actions.
if (toolName.StartsWith(Meltavex.Common.Configuration.ViewerType.StudyForm + "_" + "CustomToolConfiguration"))
{
// A name starting with the study-form custom tool configuration prefix is processed with no study
// or series selection.
CommandProcessor.ProcessToolConfigurationMenuItem(toolName, null, null);
}
else
{
// see if there is a command to handle this
var commandAggregator = App.Instance.ServiceProvider.Resolve<ICommandAggregator>();
// Resolves the aggregator from the service provider and scans its commands. A match needs
// CommandPath + Name to equal toolName exactly; for example path "View_" and name "Grid" match
// "View_Grid". The scan stops at the first match whether or not it can execute, and no match does
// nothing.
foreach (
var command in
commandAggregator.Commands)
{
if (command.CommandPath + command.Command.Name == toolName)
{
if (command.Command.CanExecute(null))
command.Command.Execute(null);

break;
}
}
}
}


#endregion Methods

#region Event Handlers
/// <summary>
/// Fires after StudyForm's SelfClose event is recieved
/// this will call the StudyClose tool to exit studyform
/// </summary>
/// <param name="sender"></param>
/// <param name="e"></param>
public void StudyTabSelfCloseEventhandler(object sender, EventArgs e)
{
// Closes through the normal tool path, so the close is reported to statistics and followed by the
// usual check mark refresh; StudyClose does not use the study form argument.
ActivateTool(null, "StudyForm_StudyClose", null);
}

/// <summary>
/// Events from TiledImageBox are ignored. For any other sender the preset labels are refreshed,
/// then the check marks, with the sender passed in.
/// </summary>
private void OnIHPParentControlActiveDocumentChanged(IHangingProtocolParentControl sender, DicomDocument lastActiveDocument)
{
if(!(sender is TiledImageBox))
{
UpdateStudyFormToolbars();
UpdateStudyFormMenuItemCheckState(sender);
var lightbox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
}
}

/// <summary>
/// The null sender makes the overload below also refresh the global HideAll and AutoSync marks.
/// </summary>
private void UpdateStudyFormMenuItemCheckState()
{
UpdateStudyFormMenuItemCheckState(null);
}

/// <summary>
/// Rebuilds study-form check marks from current view state. Global marks are refreshed only when
/// sender is null; lightbox, study and image box marks are refreshed only when those objects exist
/// and are not disposed.
/// </summary>
private void UpdateStudyFormMenuItemCheckState(IHangingProtocolParentControl sender)
{
if(sender == null)
{
SetStudyFormToolCheckState(DicomImageView.HideAllAnnotationsInAllViews, "StudyForm_HideAll");
SetStudyFormToolCheckState(App.Instance.Preferences.General.AutoSync, "StudyForm_AutoSync");
}
var activeLightBox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;

if(activeLightBox != null && !activeLightBox.IsDisposed)
{
SetStudyFormToolCheckState(activeLightBox.CrossLocalizing, "StudyForm_CrossLocalize");
SetStudyFormToolCheckState(activeLightBox.MagnifyMode, "StudyForm_MagnifyMode");

if(activeLightBox.ActiveStudy != null && !activeLightBox.ActiveStudy.IsDisposed)
{
// The key images mark is updated only when the study has key images; otherwise it keeps its
// previous state.
if(activeLightBox.ActiveStudy.Model.DocumentData.HasKeyImages)
{
SetStudyFormToolCheckState(activeLightBox.IsKeyImagesFloating, "StudyForm_KeyImages");
}

// ShowFindingPart is a flag set, and each part is tested with its own mask. For example,
// Center|Outline checks the center and outline items and unchecks individual calcifications.
SetStudyFormToolCheckState((activeLightBox.ActiveStudy.ShowFindingPart & FindingPartType.Center) ==
FindingPartType.Center, "StudyForm_SRShowFindingCenter");
SetStudyFormToolCheckState((activeLightBox.ActiveStudy.ShowFindingPart & FindingPartType.Outline) ==
FindingPartType.Outline, "StudyForm_SRShowFindingOutline");

SetStudyFormToolCheckState((activeLightBox.ActiveStudy.ShowFindingPart & FindingPartType.IndCalc) ==
FindingPartType.IndCalc, "StudyForm_SRShowIndividualCalcifcations");

SetStudyFormToolCheckState(activeLightBox.ActiveStudy.Model.DocumentData.IsTeachingFile, "StudyForm_TeachingFile");
}

// The display-set and zoom marks apply only when the active image box is a TiledImageBox.
var multiImageBox = activeLightBox.ActiveImageBox as TiledImageBox;

if(multiImageBox != null)
{
if(multiImageBox.DisplaySetDocument != null)
{
SetStudyFormToolCheckState(multiImageBox.DisplaySetDocument.ApplyToAll, "StudyForm_AdjustAll");
SetStudyFormToolCheckState(multiImageBox.DisplaySetDocument.ShowScale, "StudyForm_ShowScale");

//Put a checkmark next to the applied color
if(multiImageBox.DisplaySetDocument.ColorMapName != null &&
multiImageBox.DisplaySetDocument.Colorize)
{
// Only sets the current color map's item to checked; no other color item is unchecked on this
// path.
SetStudyFormToolCheckState(true, multiImageBox.DisplaySetDocument.ColorMapName);
}
}

if(multiImageBox.ActiveChild != null &&
multiImageBox.ActiveChild.Document != null)
{
// The child's document is cast directly, so a document that is not an ImageDocumentViewModel
// throws InvalidCastException here.
IDicomImageView view = ((ImageDocumentViewModel)multiImageBox.ActiveChild.Document).ImageView;

if (view != null)
{
// "Zoom none" shows as checked whenever the view is not stretched.
SetStudyFormToolCheckState(!view.Stretch, "StudyForm_ZoomNone");
}
}
}
}
}

/// <summary>
/// Raises ToolActivated with the tool name when there are subscribers, then refreshes the check
/// marks using the null-sender path, so the global marks are included.
/// </summary>
private void OnToolActivated(string tool)
{
if(ToolActivated != null)
ToolActivated(tool);

//When tool = Exit, the program needs to shutdown, so the check
//states are not updated.

if(tool != "StudyForm_Exit" && tool != "StudyBrowser_Exit")
UpdateStudyFormMenuItemCheckState();
}

/// <summary>
/// Handles the KeyUp event for any control registered with this ToolManager
/// </summary>
/// <param name="sender">The object raising the event.</param>
/// <param name="e">Data associated with the event.</param>
private void OnKeyUp(object sender, KeyEventArgs e)
{
// Combines the pressed key with the modifier state read at the time the event is handled. For
// example, Ctrl+Alt+P gives P|Control|Alt, which equals the shortcut constant below.
var keyCode = e.KeyCode | Control.ModifierKeys;

//The back quote traces the memory status; together with Control it saves
//memory profiler and screen snapshots.
if(e.KeyCode == Keys.Oemtilde)
{
if(Control.ModifierKeys.HasFlag(Keys.Control))
{
App.SaveMemoryProfilerSnapshot(true);
App.SaveScreenSnapshot();
}
else
{
// Forces a full collection first, so the traced memory status reflects memory after collection.
GC.Collect();
var ms = App.Instance.ServiceProvider.Resolve<IMemoryManagementService>();

ms.TraceMemoryStatus();
}
}

// This shortcut is checked before the keyboard preference lookup, and processing continues
// afterwards, so a tool mapped to the same keys also runs.
const Keys showRequestProcessorManagerShortcut = Keys.P | Keys.Control | Keys.Alt;

if(keyCode == showRequestProcessorManagerShortcut)
{
var rm = App.Instance.ServiceProvider.Resolve<RequestProcessorManager>();

rm.ShowRequestProcessorManager();
}

// Every registered control uses the study-form key map. Null, empty and disabled tool names are
// ignored.
var toolName = KeyboardPreferences.LookupItemNameForStudyForm(keyCode);

if(toolName != null && toolName != ""
&& !App.Instance.DisabledCommands.Contains(toolName))
{
// Finds the owning LightBox from the sender type, through SeriesControl for an ImageControl. An
// unknown sender passes null as the study form.
if(sender is LightBox)
ProcessMenuItemClick((LightBox)sender, toolName);
else if(sender is FloatingSeriesForm)
ProcessMenuItemClick(((FloatingSeriesForm)sender).StudyForm, toolName);
else if(sender is TiledImageBox)
ProcessMenuItemClick(((TiledImageBox)sender).StudyForm, toolName);
else if(sender is ImageControl)
ProcessMenuItemClick(((ImageControl)sender).SeriesControl.StudyForm, toolName);
else
ProcessMenuItemClick(null, toolName);
}
}


/// <summary>
/// Handles the ImageClicked event for any control registered with this ToolManager
/// </summary>
/// <param name="sender">The object raising the event.</param>
/// <param name="e">Data associated with the event.</param>
private void OnImageClicked(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
{
// The event's mode value is cast to ImageControl's click mode. Its name is reported to statistics
// and names the Activity, and modes without a case do nothing.
var mode = (ImageControl.ImageClickMode)e.Mode;

// Notify the statistics collector.
ViewerEventsMediator.Instance.NotifyColleagues(ViewerEventsMessages.ImageClickedAction, mode.ToString());

using(Activity activity = new Activity(mode.ToString()))
{
switch(mode)
{
case ImageControl.ImageClickMode.SELECT_ACTIVE_IMAGE:
{
CommandProcessor.SelectActiveImage();
}
break;
case ImageControl.ImageClickMode.TOGGLE_ACTIVE_IMAGE_SELECTION:
{
CommandProcessor.ToggleActiveImageSelection();
}
break;
case ImageControl.ImageClickMode.SELECT_FROM_LAST_SELECTED_IMAGE:
{
CommandProcessor.SelectFromLastSelectedImage();
}
break;
case ImageControl.ImageClickMode.ANNOTATE_TEXT:
{
CommandProcessor.AnnotateText(sender, e);
}
break;
case ImageControl.ImageClickMode.ANNOTATE_SPINE:
{
CommandProcessor.AnnotateSpine(sender, e);
}
break;
case ImageControl.ImageClickMode.ADD_TO_KEY_IMAGES:
{
CommandProcessor.AddToKeyImages(sender, e);
}
break;
case ImageControl.ImageClickMode.ADD_INITIAL_IMPRESSION:
{
CommandProcessor.AddNotificationRecord(sender, e);
}
break;
case ImageControl.ImageClickMode.ANNOTATE_POINT:
{
CommandProcessor.AnnotatePoint(sender, e);
}
break;
case ImageControl.ImageClickMode.ANNOTATE_MEASURE_POINT:
{
CommandProcessor.AnnotateMeasurePoint(sender, e);
}
break;
case ImageControl.ImageClickMode.ANNOTATE_ROI_POINT:
{
CommandProcessor.AnnotateROIPoint(sender, e);
}
break;
case ImageControl.ImageClickMode.CONTEXT_MENU:
{
CommandProcessor.ImageControlContextMenu(sender, e);
}
break;
case ImageControl.ImageClickMode.POINT_CROSS_LOCALIZE:
{
CommandProcessor.ReverseCrossLocalize(sender, e);
}
break;
case ImageControl.ImageClickMode.PATIENT_COORDINATES:
{
CommandProcessor.AnnotateCoordinates(sender, e);
}
break;
case ImageControl.ImageClickMode.NEXT_PAGE:
{
CommandProcessor.StudyForm_NextPage();
}
break;
case ImageControl.ImageClickMode.PREVIOUS_PAGE:
{
CommandProcessor.StudyForm_PreviousPage();
}
break;
case ImageControl.ImageClickMode.MAMMO_NEXT_STEP:
{
CommandProcessor.StudyForm_MammoPresenterNextStep();
}
break;
case ImageControl.ImageClickMode.MAMMO_PREVIOUS_STEP:
{
CommandProcessor.StudyForm_MammoPresenterPreviousStep();
}
break;
}
}
}


/// <summary>
/// Handles the MouseWheelScrolled event for any series control registered with this ToolManager.
/// </summary>
/// <param name="sender">The object raising the event.</param>
/// <param name="slot">Indicates which slot is being scrolled.</param>
/// <param name="ticks">The amount that the mouse wheel has moved.  Positive if scrolling "up", negative if scrolling "down."</param>
private void OnSeriesMouseWheelScrolled(ImageBoxControl sender, MouseWheelProperties.MouseWheelSlot slot, int ticks)
{
// Each wheel slot's command comes from mouse preferences, so scroll direction and meaning are set
// by configuration. Each event issues one command, and the mode name is reported to statistics.
var mode = MousePreferences.GetWheelMode(slot);

ViewerEventsMediator.Instance.NotifyColleagues(ViewerEventsMessages.MouseScrollAction, mode.ToString());

switch(mode)
{
case MouseWheelProperties.MouseWheelMode.SHOW_PREVIOUS_IMAGE:
{
CommandProcessor.StudyForm_PreviousImage();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_NEXT_IMAGE:
{
CommandProcessor.StudyForm_NextImage();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_PREVIOUS_SERIES:
{
CommandProcessor.StudyForm_PreviousSeries();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_NEXT_SERIES:
{
CommandProcessor.StudyForm_NextSeries();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_PREVIOUS_STUDY:
{
CommandProcessor.StudyForm_PreviousStudy();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_NEXT_STUDY:
{
CommandProcessor.StudyForm_NextStudy();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_PREVIOUS_PAGE:
{
CommandProcessor.StudyForm_PreviousPage();
}
break;
case MouseWheelProperties.MouseWheelMode.SHOW_NEXT_PAGE:
{
CommandProcessor.StudyForm_NextPage();
}
break;
case MouseWheelProperties.MouseWheelMode.MAGNIFY_UP:
{
CommandProcessor.StudyForm_Magnify(true);
}
break;
case MouseWheelProperties.MouseWheelMode.MAGNIFY_DOWN:
{
CommandProcessor.StudyForm_Magnify(false);
}
break;
case MouseWheelProperties.MouseWheelMode.MAMMO_NEXT_STEP:
{
CommandProcessor.StudyForm_MammoPresenterNextStep();
}
break;
case MouseWheelProperties.MouseWheelMode.MAMMO_PREVIOUS_STEP:
{
CommandProcessor.StudyForm_MammoPresenterPreviousStep();
}
break;
}
}

/// <summary>
/// These properties read App.Instance.Preferences on every access, so they follow preferences that
/// are reloaded or replaced.
/// </summary>
private MousePreferences MousePreferences
{
get
{
return App.Instance.Preferences.Mouse;
}
}

private KeyboardPreferences KeyboardPreferences
{
get
{
return App.Instance.Preferences.Keyboard;
}
}

private ToolPreferences ToolPreferences
{
get
{
return App.Instance.Preferences.Tool;
}
}

/// <summary>
/// Saves the associated preferences to a preferences set.
/// </summary>
/// <param name="preferences">The preferences set in which to to save the preferences.</param>
public void SavePreferences(Preferences preferences)
{
// Writes the annotation settings into App.Instance.Preferences.General. The color comes from the
// pen as ARGB, and the font is stored as six separate fields that OnGeneralPreferencesLoaded
// passes back to the Font constructor. Display stats come from the static Annotation default.
var toolPreferences = preferences.Tool;

//General Preferences
App.Instance.Preferences.General.AnnotationColorARGB = annotationPen.Color.ToArgb();
App.Instance.Preferences.General.AnnotationFontName = annotationFont.Name;
App.Instance.Preferences.General.AnnotationFontSize = annotationFont.Size;
App.Instance.Preferences.General.AnnotationFontStyle = annotationFont.Style;
App.Instance.Preferences.General.AnnotationFontGraphicsUnit = annotationFont.Unit;
App.Instance.Preferences.General.AnnotationFontGdiCharSet = annotationFont.GdiCharSet;
App.Instance.Preferences.General.AnnotationFontGdiVerticalFont = annotationFont.GdiVerticalFont;
App.Instance.Preferences.General.AnnotationDisplayStats = Meltavex.Pacs.ViewerDicomImaging.Annotation.DefaultDisplayStats;
}

/// <summary>
/// Reverses SavePreferences and applies the result. The pen and brush are built from the same ARGB
/// value, the font from its six fields, and static defaults for annotations, arrows and spine label
/// references are set before one redraw of all views.
/// </summary>
private void OnGeneralPreferencesLoaded(object sender, EventArgs e)
{
// FromArgb restores the exact channels saved by ToArgb; Color.Yellow saved and reloaded gives an
// unnamed color with the same ARGB.
Color color = Color.FromArgb(App.Instance.Preferences.General.AnnotationColorARGB);

AnnotationPen = new Pen(color);

AnnotationBrush = new SolidBrush(color);

Meltavex.Pacs.ViewerDicomImaging.Annotation.DefaultDisplayStats = App.Instance.Preferences.General.AnnotationDisplayStats;

AnnotationFont = new Font(
App.Instance.Preferences.General.AnnotationFontName,
App.Instance.Preferences.General.AnnotationFontSize,
App.Instance.Preferences.General.AnnotationFontStyle,
App.Instance.Preferences.General.AnnotationFontGraphicsUnit,
App.Instance.Preferences.General.AnnotationFontGdiCharSet,
App.Instance.Preferences.General.AnnotationFontGdiVerticalFont);

AnnotationArrow.DrawHeadToTail = App.Instance.Preferences.General.DrawArrowHeadToTail;

DicomImageView.DisplaySpineLabelReferencesCoplanarMatching = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarMatching;
DicomImageView.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries;
DicomImageView.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries;

// The same local is reused for the spine label reference color; its pen and brush share that one
// color.
color = Color.FromArgb(App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceColorARGB);
DicomImageView.SpineLabelReferencePen = new Pen(color);
DicomImageView.SpineLabelReferenceBrush = new SolidBrush(color);

DicomImageView.SpineLabelReferenceFont = new Font(
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontName,
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontSize,
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontStyle,
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGraphicsUnit,
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiCharSet,
App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiVerticalFont);

// Runs after all static drawing settings are assigned, so open views repaint with the full new
// set.
DicomImageView.RedrawAllViews();
}

/// <summary>
/// Reapplies disabled commands to both toolbars each time tool preferences load. During early
/// startup EnforceFeatureSet returns without doing anything.
/// </summary>
public void OnToolPreferencesLoaded(object sender, EventArgs e)
{
var tool = App.Instance.Preferences.Tool;

EnforceFeatureSet();
}

#endregion Event Handlers
}
}
