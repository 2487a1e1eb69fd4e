/*
 * Moves forward or backward through a mammography study, with the direction fixed by the mode
 * given at construction. Quadrant zoom stepping takes priority whenever the zoom command can
 * execute. Once zoom reaches the first or last quadrant, or cannot step, it falls back to moving
 * between presentation groups. When neither zoom nor group stepping can execute, it plays the
 * system Hand sound instead.
 */
using System;
using System.Media;
using System.Windows.Input;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    class MammoPresenterNavigationCommand : ICommand
    {
        private readonly ApplyPresentationGroupCommands _applyPresentationGroupCommands;
        private readonly QuadrantZoomCommands _quadrantZoomCommands;
        /// <summary>
        /// Only Next is tested explicitly, and every other value behaves as Previous.
        /// </summary>
        private readonly MammoPresenterNavigationMode _mammoPresenterNavigationMode;

        internal MammoPresenterNavigationCommand(ApplyPresentationGroupCommands applyPresentationGroupCommands, QuadrantZoomCommands quadrantZoomCommands, MammoPresenterNavigationMode mammoPresenterNavigationMode)
        {
            _applyPresentationGroupCommands = applyPresentationGroupCommands;
            _quadrantZoomCommands = quadrantZoomCommands;
            _mammoPresenterNavigationMode = mammoPresenterNavigationMode;
        }

        public void Execute(object parameter)
        {
            ICommand stepCommand, zoomCommand;

            switch (_mammoPresenterNavigationMode)
            {
                case MammoPresenterNavigationMode.Next:
                    stepCommand = _applyPresentationGroupCommands.MoveNextPresentationGroup;
                    zoomCommand = _quadrantZoomCommands.MoveNextQuadrantCommand;
                    break;
                // Default covers Previous and any other mode value, picking the backward group and
                // quadrant commands.
                default:
                    stepCommand = _applyPresentationGroupCommands.MovePreviousPresentationGroup;
                    zoomCommand = _quadrantZoomCommands.MovePreviousQuadrantCommand;
                    break;
            }

            // Zoom navigation wins over group stepping. The group command is used directly only
            // when zoom cannot execute.
            if (zoomCommand.CanExecute(null))
            {
                HandleZoomNavigation(stepCommand, zoomCommand);
                return;
            }

            if (stepCommand.CanExecute(null))
            {
                stepCommand.Execute(null);
                return;
            }

            // Audible feedback that nothing moved, because both commands refused.
            SystemSounds.Hand.Play();
        }

        private void HandleZoomNavigation(ICommand step, ICommand zoom)
        {
            // At the edge quadrant in the travel direction, control leaves zoom and steps to the
            // neighbouring presentation group. Going back from the first quadrant steps to the
            // previous group, and going forward from the last steps to the next group.
            if (_mammoPresenterNavigationMode == MammoPresenterNavigationMode.Previous && _quadrantZoomCommands.IsAtFirstZoomQuadrant())
            {
                HandleStep(step);
                return;
            }

            if (_mammoPresenterNavigationMode == MammoPresenterNavigationMode.Next && _quadrantZoomCommands.IsAtLastZoomQuadrant())
            {
                HandleStep(step);
                return;
            }

            if (zoom.CanExecute(null))
            {
                DualZoomStep(zoom);
                return;
            }

            HandleStep(step);
        }

        /// <summary>
        /// Executes the group step only if it allows it, and otherwise does nothing and plays no
        /// sound.
        /// </summary>
        private void HandleStep(ICommand step)
        {
            if (step.CanExecute(null))
            {
                step.Execute(null);
            }
        }

        /// <summary>
        /// Runs a zoom step, toggles the image box control, then runs the same-direction zoom
        /// command again. This makes one press advance the zoom twice around the toggle.
        /// </summary>
        private void DualZoomStep(ICommand firstZoom)
        {
            firstZoom.Execute(null);
            _quadrantZoomCommands.ToggleImageBoxControl();

            ICommand secondZoom = _mammoPresenterNavigationMode == MammoPresenterNavigationMode.Next
                ? _quadrantZoomCommands.MoveNextQuadrantCommand
                : _quadrantZoomCommands.MovePreviousQuadrantCommand;

            secondZoom.Execute(null);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Add and remove are empty because CanExecute is constant, so handlers are never stored or
        /// raised.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
    }
}
