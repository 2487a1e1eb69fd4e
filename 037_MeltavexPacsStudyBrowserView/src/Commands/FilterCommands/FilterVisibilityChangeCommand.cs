/*
 * Maps a string command parameter to a StudyFilterType. The wired filter list view model then
 * first syncs its dictionary from the filters and afterwards applies the visibility change for
 * that type. Wire must run before Execute.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands
{
    public class FilterVisibilityChangeCommand : ICommand
    {
        private FilterListViewModel _model;

        public void Wire(FilterListViewModel filterListViewModel)
        {
            _model = filterListViewModel;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            string filterType = parameter as string;
            StudyFilterType paramType;

            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "DataSources"
            // parses while "datasources" is ignored; null, empty and unknown names do nothing.
            if (filterType != null
                && !string.IsNullOrEmpty(filterType)
                && Enum.TryParse(filterType, out paramType))
            {
                _model.UpdateDictionaryFromFilters();
                _model.OnFilterVisibiltyChanged(paramType);
            }
        }

        #endregion
    }
}
