/*
 * Abstract base for filter panels: a UserControl that implements IFilterContainer and raises
 * FiltersChanged, FiltersChangedAuto and ResizeDesired for its host. It declares the members each
 * concrete panel must supply to read, fill, clear, reset, preset and focus its filters. Subclasses
 * raise the events through the protected On methods.
 */
using System;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.Interfaces;

namespace Meltavex.Applications.PacsViewer
{
    public abstract class FilterControlBase : UserControl, IFilterContainer
    {
        #region FilterChangedHandler

        public delegate void FiltersChangedHandler(Filter newFilters);

        public event FiltersChangedHandler FiltersChanged;
        public event FiltersChangedHandler FiltersChangedAuto;
        public event EventHandler ResizeDesired;

        #endregion

        #region Virtual Methods

        /// <summary>
        /// The event fires only when someone has subscribed; with no handlers the call does
        /// nothing.
        /// </summary>
        protected virtual void OnFiltersChanged(Filter newFilters)
        {
            if (FiltersChanged != null)
            {
                FiltersChanged(newFilters);
            }
        }

        protected virtual void OnFiltersChangedAuto(Filter newFilters)
        {
            if (FiltersChangedAuto != null)
            {
                FiltersChangedAuto(newFilters);
            }
        }

        /// <summary>
        /// Not virtual; the caller's sender is passed through unchanged, so a child control can be
        /// reported as the source.
        /// </summary>
        protected void OnResizeDesired(object sender, EventArgs e)
        {
            if (ResizeDesired != null)
            {
                ResizeDesired(sender, e);
            }
        }

        #endregion

        #region Formerly IFilterContainer (Kept because of interface)

        /// <summary>
        /// By default reports the current Height; panels whose needed height differs override it.
        /// </summary>
        public virtual int DesiredHeight { get { return this.Height; } }

        public abstract Filter GetCurrentFilter();

        public abstract void AddFilterItems(Filter.Fields field, object[] values, ControlItem selectedValue);
        public abstract void SetFilterItems(Filter.Fields field, object[] values, ControlItem selectedValue);
        public abstract void ClearFilters();
        public abstract void ResetFilters(bool autoChanged = false);

        public abstract void GiveFocus();

        public abstract void SetPreferredFilter(Filter preferredFilter, bool[] visibleFilters, bool autoChanged = false);

        public abstract void Activate();

        #endregion
    }
}
