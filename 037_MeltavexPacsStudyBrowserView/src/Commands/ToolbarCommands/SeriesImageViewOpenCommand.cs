/*
 * A toolbar command tied to one thumbnail view model by Wire rather than by its parameter. Until
 * Wire gets a non-null view model, the command stays disabled and Execute does nothing.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// Opens the series whose thumbnails are selected in the wired thumbnail view model.
    /// </summary>
    public class SeriesImageViewOpenCommand : ICommand
    {
        private SeriesImagesViewModel _viewModel;

        public void Wire(SeriesImagesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return _viewModel != null;
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored; the wired view model works out which series are selected
            // and opens them.
            _viewModel?.OpenSelectedImageSeries();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
