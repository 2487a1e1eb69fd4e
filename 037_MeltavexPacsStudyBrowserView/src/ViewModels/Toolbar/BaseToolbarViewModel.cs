/*
 * Base view model for a study browser toolbar. It turns command lists from the study browser
 * mediator into toolbar items and lays them out from the latest appearance settings. A command
 * list refills ToolbarItems, then UpdateCommands spreads separator spacing, lets the subclass
 * attach icon data through SetupCommandData and marks submenus. UpdateToolbarButtonDisplay then
 * applies image size, font size, text and image arrangement, and text rotation to every item.
 * Appearance, color theme and size messages redo only their own part on the existing items. The
 * appearance and the command objects are static, so every toolbar instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands;
using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Toolbars;
using Meltavex.Pacs.StudyBrowserView.Models.Toolbar;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.WPFCommon.Helpers;
using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes.Menus;
using Meltavex.Pacs.WPFCommon.Models;
using Meltavex.Shared;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Toolbar
{
    public abstract class BaseToolbarViewModel
    {
        /// <summary>
        /// Static, so the last appearance received by any toolbar applies to all of them. It stays
        /// null until the first appearance message arrives, and layout is skipped until then.
        /// </summary>
        private static ToolbarAppearance _currentToolbarAppearance;
        #region ctor

        /// <summary>
        /// Each construction creates new command instances and stores them in the static
        /// properties, so a toolbar built later replaces the commands seen through earlier ones.
        /// </summary>
        public BaseToolbarViewModel()
        {
            CurrentColors = new CurrentColors();
            ToolbarItems = new ObservableCollection<BrowserToolbarItem>();
            SelectedStudiesCommand = new SelectedStudiesCommand();
            SelectedStudiesSeriesCommand = new SelectedStudiesSeriesCommand();
            StudyBrowserMenuCommand = new StudyBrowserMenuCommand();
            StudyBrowserViewMenuCommand = new StudyBrowserViewMenuCommand();
            SelectedWorklistCommand = new SelectedWorklistCommand();

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.BrowserToolbarItemsUpdated,
                                                           OnToolbarsUpdated);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ToolbarAppearanceChanged,
                                                           OnToolbarAppearanceChanged);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.ColorThemeChanged, OnColorThemeChanged);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnSizeChanged);
        }

        /// <summary>
        /// The payload is ignored; each existing item recomputes its own size.
        /// </summary>
        private void OnSizeChanged(object obj)
        {
            foreach (BrowserToolbarItem toolbarItem in ToolbarItems)
            {
                toolbarItem.UpdateSize();
            }
        }

        private void OnToolbarsUpdated(object obj)
        {
            // The toolbar is cleared before the payload is checked, so a payload that is not
            // CommandItems leaves it empty.
            ToolbarItems.Clear();
            var commandItems = obj as CommandItems;
            if (commandItems != null)
            {
                foreach (CommandItem commandItem in commandItems.Commands)
                {
                    if (CommanDataHelper.SupportsCommand(commandItem))
                    {
                        // Only commands the helper supports become items. Both texts come from the
                        // original display text: "_Open..." gives DisplayText "_Open" and ToolTip
                        // "Open...".
                        ToolbarItems.Add(
                            new BrowserToolbarItem
                            {
                                ChildrenCommands = commandItem.ChildrenCommands,
                                CommandIdentifier = commandItem.CommandIdentifier,
                                CommandParameter = commandItem.CommandParameter,
                                DisplayText = commandItem.DisplayText.Replace("...", ""),
                                ToolTip = commandItem.DisplayText.Replace("_", ""),
                                GestureText = commandItem.GestureText,
                                CommandToRun = commandItem.CommandToRun
                            });
                    }
                }
                // Commands are finished before layout so that the display settings reach only the
                // items that survive UpdateCommands.
                UpdateCommands();
                UpdateToolbarButtonDisplay();
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Helpers handed to subclasses for their SetupCommandData implementations.
        /// </summary>
        protected readonly CommandDataHelper CommanDataHelper = new CommandDataHelper();
        protected readonly IconHelper IconHelper = new IconHelper();
        protected readonly ClassicIconHelper ClassicIconHelper = new ClassicIconHelper();

        public ObservableCollection<BrowserToolbarItem> ToolbarItems { get; set; }
        /// <summary>
        /// Static command instances shared by all toolbars and reassigned by every constructor.
        /// </summary>
        public static StudyBrowserMenuCommand StudyBrowserMenuCommand { get; set; }
        private static StudyBrowserViewMenuCommand StudyBrowserViewMenuCommand { get; set; }
        // ReSharper disable AutoPropertyCanBeMadeGetOnly.Local
        protected static SelectedStudiesCommand SelectedStudiesCommand { get; private set; }
        // ReSharper restore AutoPropertyCanBeMadeGetOnly.Local
        private static SelectedStudiesSeriesCommand SelectedStudiesSeriesCommand { get; set; }
        private static SelectedWorklistCommand SelectedWorklistCommand { get; set; }
        public CurrentColors CurrentColors { get; set; }

        #endregion

        #region methods

        private void UpdateCommands()
        {
            int toolbarItemsCount = ToolbarItems.Count;
            int extraMargin = 0;
            // The loop walks backwards so that removing the current item never shifts an item
            // still to be visited. It also lets separator spacing pass to the next item on the
            // left.
            for (int index = toolbarItemsCount - 1; index >= 0; index--)
            {
                BrowserToolbarItem commandItem = ToolbarItems[index];
                // The running separator spacing is folded into this item's margin, or grows if
                // this item is a separator.
                extraMargin = HandleSeparator(commandItem, extraMargin);
                if (CommanDataHelper.SupportsCommand(commandItem))
                {
                    // The subclass receives the item's current position in ToolbarItems.
                    SetupCommandData(commandItem, index);
                    // Submenu commands get a " ▼" suffix, and their parameter becomes the child
                    // command list so the command can open it.
                    if (commandItem.CommandToRun is SubMenuCommand)
                    {
                        commandItem.DisplayText += " ▼";
                    }

                    if (commandItem.CommandToRun is SubMenuCommand)
                    {
                        commandItem.CommandParameter = commandItem.ChildrenCommands;
                    }
                }
                else
                {
                    // Removing at the current index is safe because the loop then moves only to
                    // lower indices.
                    ToolbarItems.Remove(commandItem);
                }
            }
        }

        /// <summary>
        /// Called once for each supported item during UpdateCommands. Subclasses attach icons and
        /// other toolbar data here.
        /// </summary>
        protected abstract void SetupCommandData(CommandItem commandItem, int index);

        private void OnToolbarAppearanceChanged(object obj)
        {
            // Payloads of any other type, and null, are ignored.
            if (obj is ToolbarAppearance)
            {
                ToolbarAppearance previousToolbarAppearance = _currentToolbarAppearance;
                _currentToolbarAppearance = obj as ToolbarAppearance;
                // AutoLayout overwrites the arrangement settings on the received object itself:
                // image and text, image first, horizontal text.
                if (_currentToolbarAppearance.AutoLayout)
                {
                    _currentToolbarAppearance.ElementsToDisplay =
                        ToolbarAppearance.ElementsToDisplayEnum.ImageAndText;
                    _currentToolbarAppearance.TextImageRelation =
                        ToolbarAppearance.TextImageRelationEnum.ImageBeforeText;
                    _currentToolbarAppearance.TextDirection = ToolbarAppearance.TextDirectionEnum.Horizontal;
                }

                // AutoSize forces small bitmaps and a small font, again on the received object.
                if (_currentToolbarAppearance.AutoSize)
                {
                    _currentToolbarAppearance.BitmapSize = ToolbarAppearance.BitmapSizeEnum.Small;
                    _currentToolbarAppearance.FontSize = ToolbarAppearance.FontSizeEnum.Small;
                }

                // Items are redrawn on the first appearance, or when Matches reports a difference
                // from the previous one. The comparison uses the settings after the automatic
                // overrides above.
                if (previousToolbarAppearance == null || !previousToolbarAppearance.Matches(_currentToolbarAppearance))
                {
                    UpdateToolbarButtonDisplay();
                }
            }
        }

        private void UpdateToolbarButtonDisplay()
        {
            // Nothing is laid out until an appearance has been received.
            if (_currentToolbarAppearance == null)
            {
                return;
            }
            // The image-and-text, image-only and text-only steps each act only for their own
            // ElementsToDisplay value, so at most one of them changes an item.
            foreach (BrowserToolbarItem toolbarItem in ToolbarItems)
            {
                SetImageSize(toolbarItem);
                SetFontSize(toolbarItem);
                OrientImageAndText(toolbarItem);
                HandleImageOnly(toolbarItem);
                HandleTextOnly(toolbarItem);
                HandleTextOrientation(toolbarItem);
            }
        }

        private void HandleTextOrientation(BrowserToolbarItem toolbarItem)
        {
            // Rotation is in degrees: 0 for horizontal, 90 for top-down, -90 for bottom-up. Any
            // other direction leaves the rotation unchanged.
            if (_currentToolbarAppearance.TextDirection ==
                ToolbarAppearance.TextDirectionEnum.Horizontal)
            {
                toolbarItem.TextRotation = 0;
            }
            if (_currentToolbarAppearance.TextDirection ==
                ToolbarAppearance.TextDirectionEnum.VerticalTopDown)
            {
                toolbarItem.TextRotation = 90;
            }
            if (_currentToolbarAppearance.TextDirection ==
                ToolbarAppearance.TextDirectionEnum.VerticalBottomUp)
            {
                toolbarItem.TextRotation = -90;
            }
        }

        private static void HandleTextOnly(BrowserToolbarItem toolbarItem)
        {
            // In text-only mode the image is collapsed. Items with an icon show the first text
            // slot, while items without one keep their current text visibility.
            if (_currentToolbarAppearance.ElementsToDisplay ==
                ToolbarAppearance.ElementsToDisplayEnum.Text)
            {
                toolbarItem.ImageVisibility = Visibility.Collapsed;
                if (toolbarItem.IconSource != null)
                {
                    toolbarItem.FirstTextVisible = Visibility.Visible;
                    toolbarItem.LastTextVisible = Visibility.Collapsed;
                }
            }
        }

        private static void HandleImageOnly(BrowserToolbarItem toolbarItem)
        {
            if (_currentToolbarAppearance.ElementsToDisplay ==
                ToolbarAppearance.ElementsToDisplayEnum.Image)
            {
                // Items with an icon show the image alone. Items without an icon show the first
                // text slot as a label, and their image visibility is left unchanged.
                if (toolbarItem.IconSource != null)
                {
                    toolbarItem.FirstTextVisible = Visibility.Collapsed;
                    toolbarItem.ImageVisibility = Visibility.Visible;
                    toolbarItem.LastTextVisible = Visibility.Collapsed;
                }
                else
                {
                    toolbarItem.FirstTextVisible = Visibility.Visible;
                    toolbarItem.LastTextVisible = Visibility.Collapsed;
                }
            }
        }

        private static void OrientImageAndText(BrowserToolbarItem toolbarItem)
        {
            if (_currentToolbarAppearance.ElementsToDisplay ==
                ToolbarAppearance.ElementsToDisplayEnum.ImageAndText)
            {
                toolbarItem.ImageVisibility = Visibility.Visible;
                // FirstText is the slot before or above the image and LastText the slot after or
                // below it. Thickness values run left, top, right, bottom. The text-before and
                // image-before relations use a horizontal layout; the above relations use a
                // vertical one.
                if (_currentToolbarAppearance.TextImageRelation ==
                    ToolbarAppearance.TextImageRelationEnum.TextBeforeImage)
                {
                    toolbarItem.FirstTextMargin = new Thickness(0, 4, 0, 4);
                    toolbarItem.ImageMargin = new Thickness(10, 4, 0, 4);
                    toolbarItem.FirstTextVisible = Visibility.Visible;
                    toolbarItem.LastTextVisible = Visibility.Collapsed;
                    toolbarItem.ImageTextOrientation = Orientation.Horizontal;
                }
                if (_currentToolbarAppearance.TextImageRelation ==
                    ToolbarAppearance.TextImageRelationEnum.ImageBeforeText)
                {
                    toolbarItem.ImageMargin = new Thickness(0, 4, 5, 4);
                    toolbarItem.LastTextMargin = new Thickness(5, 4, 0, 4);
                    toolbarItem.FirstTextVisible = Visibility.Collapsed;
                    toolbarItem.LastTextVisible = Visibility.Visible;
                    toolbarItem.ImageTextOrientation = Orientation.Horizontal;
                }
                if (_currentToolbarAppearance.TextImageRelation ==
                    ToolbarAppearance.TextImageRelationEnum.TextAboveImage)
                {
                    toolbarItem.FirstTextMargin = new Thickness(0, 4, 0, 0);
                    toolbarItem.ImageMargin = new Thickness(10, 4, 0, 8);
                    toolbarItem.FirstTextVisible = Visibility.Visible;
                    toolbarItem.LastTextVisible = Visibility.Collapsed;
                    toolbarItem.ImageTextOrientation = Orientation.Vertical;
                }
                if (_currentToolbarAppearance.TextImageRelation ==
                    ToolbarAppearance.TextImageRelationEnum.ImageAboveText)
                {
                    toolbarItem.ImageMargin = new Thickness(0, 8, 0, 0);
                    toolbarItem.LastTextMargin = new Thickness(0, 4, 0, 6);
                    toolbarItem.FirstTextVisible = Visibility.Collapsed;
                    toolbarItem.LastTextVisible = Visibility.Visible;
                    toolbarItem.ImageTextOrientation = Orientation.Vertical;
                }
            }
        }

        private void OnColorThemeChanged(object obj)
        {
            var colorSet = obj as IColorSet;
            if (colorSet != null)
            {
                // The brush is stored in CommandItem's static property and also pushed to every
                // existing item. Payloads that are not IColorSet are ignored.
                CommandItem.CurrentThemeBackgroundBrush = colorSet.ThemeBackGroundBrush;
                foreach (BrowserToolbarItem toolbarItem in ToolbarItems)
                {
                    toolbarItem.UpdateBackgroundColor(colorSet.ThemeBackGroundBrush);
                }
            }
        }

        private static void SetFontSize(BrowserToolbarItem toolbarItem)
        {
            // Small gives 12, Medium gives 16, and any other value gives 20.
            toolbarItem.FontSize = (_currentToolbarAppearance.FontSize == ToolbarAppearance.FontSizeEnum.Small)
                                       ? 12
                                       : (_currentToolbarAppearance.FontSize == ToolbarAppearance.FontSizeEnum.Medium)
                                             ? 16
                                             : 20;
        }

        private static void SetImageSize(BrowserToolbarItem toolbarItem)
        {
            // Small gives 16, and any other value gives 48.
            toolbarItem.ImageSize = (_currentToolbarAppearance.BitmapSize == ToolbarAppearance.BitmapSizeEnum.Small)
                                        ? 16
                                        : 48;
        }

        private static int HandleSeparator(BrowserToolbarItem commandItem, int extraMargin)
        {
            // Separators add 4 each to the running spacing. For items [A, SEP, SEP, B], B gets 0
            // extra, the separators raise the spacing to 8, and A's right margin grows by 8.
            if (commandItem.CommandIdentifier == "SEPARATOR")
            {
                extraMargin += 4;
            }
            else
            {
                // Left and top margins are reset to 0 and the bottom margin to 4. The right margin
                // keeps its old value plus the accumulated spacing, which then restarts at 0.
                commandItem.ToolbarMargin = new Thickness(0, 0, commandItem.ToolbarMargin.Right + extraMargin, 4);
                extraMargin = 0;
            }
            return extraMargin;
        }
        #endregion
    }
}
