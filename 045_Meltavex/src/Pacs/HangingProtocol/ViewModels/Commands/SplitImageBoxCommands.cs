/*
 * Two commands split the selected image box of a presentation group in half, one halving its
 * height and the other its width, and place the freed half in a new display set. Each command
 * listens to the group's PropertyChanged so that CanExecute is re-queried when SelectedImageBox
 * changes. A command is executable only while a box is selected. Executing shrinks the selected
 * box in place and builds a tiled image box over the other half. That box is wrapped in a new
 * display set numbered after the existing ones, appended to the group's underlying definition and
 * passed to the optional callback.
 */
using System;
using System.Drawing;
using System.Linq;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
    /// <summary>
    /// SplitImageBoxHorizontallyCommand class.
    /// </summary>
    internal sealed class SplitImageBoxHorizontallyCommand : Command
    {
        private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;
        /// <summary>
        /// Optional; when it is null, no notification follows a split.
        /// </summary>
        private Action<DisplaySetDefinition> _callback;

        public SplitImageBoxHorizontallyCommand(DisplaySetPresentationGroupDefinitionViewModel presentationGroup,
                                                Action<DisplaySetDefinition> callback)
        {
            if (presentationGroup == null)
            {
                throw new ArgumentNullException("presentationGroup");
            }
            _presentationGroup = presentationGroup;
            // The subscription is undone in Dispose. Until then, the group's event holds a
            // reference to this command.
            _presentationGroup.PropertyChanged += OnPresentationGroupPropertyChanged;
            _callback = callback;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _presentationGroup.PropertyChanged -= OnPresentationGroupPropertyChanged;
            }

            base.Dispose(disposing);
        }

        private void OnPresentationGroupPropertyChanged(Object sender,
                                                        System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedImageBox":
                    // Only this property affects OnCanExecute, so other property changes are
                    // ignored.
                    RaiseCanExecuteChanged();
                    break;
            }
        }

        protected override Boolean OnCanExecute(Object state)
        {
            return _presentationGroup.SelectedImageBox != null;
        }

        protected override void OnExecute(Object state)
        {
            ImageBoxDefinitionViewModel ibvm = _presentationGroup.SelectedImageBox;
            DisplaySetDefinitionViewModel dsvm =
                _presentationGroup.DisplaySetsSequence.Single(o => o.ImageBoxesSequence.Contains(ibvm));
            RectangleF sp = ibvm.SpatialPosition;
            // Example: Y 0.2 and Height 0.6 become Height 0.3, so the selected box keeps the span
            // from 0.2 to 0.5.
            sp.Height = sp.Height/2.0f;
            // RectangleF is a value type, so the modified copy must be written back to take
            // effect.
            ibvm.SpatialPosition = sp;
            // Bottom is Y plus the halved height, 0.5 in the example, so the new box spans 0.5 to
            // 0.8 with the same X and width.
            sp.Y = sp.Bottom;
            ImageBoxDefinition ib = new ImageBoxDefinition
                                    {
                                        LayoutType = ImageBoxLayoutType.Tiled,
                                        SpatialPosition = sp,
                                        TileDimensions = ibvm.TileDimensions,
                                    };
            // Number equals the count before the addition; for example, 3 existing display sets
            // give Number 3.
            DisplaySetDefinition ds = new DisplaySetDefinition
                                      {
                                          Number = (UInt32)_presentationGroup.DisplaySetsSequence.Count(),
                                          ImageSetNumber = dsvm.ImageSetNumber,
                                      };
            ds.ImageBoxesSequence.Add(ib);
            // The new display set goes into the underlying Model's sequence, not the view-model
            // sequence read above.
            _presentationGroup.Model.DisplaySetsSequence.Add(ds);
            if (_callback != null)
            {
                _callback(ds);
            }
        }
    }

    /// <summary>
    /// SplitImageBoxVerticallyCommand class.
    /// </summary>
    internal sealed class SplitImageBoxVerticallyCommand : Command
    {
        private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;
        private Action<DisplaySetDefinition> _callback;

        public SplitImageBoxVerticallyCommand(DisplaySetPresentationGroupDefinitionViewModel presentationGroup,
                                              Action<DisplaySetDefinition> callback)
        {
            if (presentationGroup == null)
            {
                throw new ArgumentNullException("presentationGroup");
            }
            _presentationGroup = presentationGroup;
            _presentationGroup.PropertyChanged += OnPresentationGroupPropertyChanged;
            _callback = callback;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _presentationGroup.PropertyChanged -= OnPresentationGroupPropertyChanged;
            }

            base.Dispose(disposing);
        }

        private void OnPresentationGroupPropertyChanged(Object sender,
                                                        System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedImageBox":
                    RaiseCanExecuteChanged();
                    break;
            }
        }

        protected override Boolean OnCanExecute(Object state)
        {
            return _presentationGroup.SelectedImageBox != null;
        }

        protected override void OnExecute(Object state)
        {
            ImageBoxDefinitionViewModel ibvm = _presentationGroup.SelectedImageBox;
            // As in the horizontal split, exactly one display set must contain the selected box,
            // or Single throws.
            DisplaySetDefinitionViewModel dsvm =
                _presentationGroup.DisplaySetsSequence.Single(o => o.ImageBoxesSequence.Contains(ibvm));
            RectangleF sp = ibvm.SpatialPosition;
            // Example: X 0.1 and Width 0.8 become Width 0.4, so the selected box keeps the span
            // from 0.1 to 0.5.
            sp.Width = sp.Width/2.0f;
            // The modified copy must be written back because RectangleF is a value type.
            ibvm.SpatialPosition = sp;
            // Right is X plus the halved width, so the new box spans 0.5 to 0.9 with the same Y
            // and height.
            sp.X = sp.Right;
            ImageBoxDefinition ib = new ImageBoxDefinition
                                    {
                                        LayoutType = ImageBoxLayoutType.Tiled,
                                        SpatialPosition = sp,
                                        TileDimensions = ibvm.TileDimensions,
                                    };
            DisplaySetDefinition ds = new DisplaySetDefinition
                                      {
                                          Number = (UInt32)_presentationGroup.DisplaySetsSequence.Count(),
                                          ImageSetNumber = dsvm.ImageSetNumber,
                                      };
            ds.ImageBoxesSequence.Add(ib);
            _presentationGroup.Model.DisplaySetsSequence.Add(ds);
            if (_callback != null)
            {
                _callback(ds);
            }
        }
    }
}
