/*
 * A toolbar command with no state of its own that acts on whatever thumbnail view model arrives as
 * its parameter. WPF asks CanExecute again whenever the command manager suggests a requery.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// Selects every thumbnail of the thumbnail view model given as the parameter.
    /// </summary>
    public class SelectAllImageViewSeriesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // Null or any other type disables the command, and Execute ignores such a parameter
            // through its null-conditional call.
            return parameter is SeriesImagesViewModel;
        }

        public void Execute(object parameter)
        {
            (parameter as SeriesImagesViewModel)?.OnSelectAllImages();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
