using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Resources;

namespace Meltavex.Pacs.Documents.Models.Filters
{
    public partial class Filter : Model
    {
        #region ==================================================[ Private Fields ]==
        /// <summary>
        /// Filter is a named group of FilterValues. It enforces single or multiple selection and at
        /// most one default value, and raises ExpressionChanged when the set of values included in
        /// the query changes.
        /// </summary>
        private String m_name;
        private String m_description;
        private Boolean m_multi;
        private FilterInputType m_inputType;
        private FilterValueType m_valueType;
        private ThreadSafeObservableCollection<FilterValue> m_values;
        /// <summary>
        /// While true, OnExpressionChanged raises nothing. Add/Remove set it so that one event at
        /// most fires after the whole operation, not one per cascaded change.
        /// </summary>
        private Boolean m_isLoading;
        /// <summary>
        /// While true, VerifyFilterValuePropertyChange ignores value changes. This keeps the
        /// filter's own cascaded IncludeValueInQuery edits from re-entering the selection rules.
        /// </summary>
        private Boolean m_isUpdating;
        #endregion

        #region ======================================================[ Properties ]==
        public static readonly FilterValue DefaultFilterValue;
        /// <summary>
        /// Gets/sets the name of this Filter
        /// </summary>
        public String Name
        {
            get { return m_name; }
            set
            {
                if (!String.Equals(value, m_name, StringComparison.CurrentCulture))
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets/sets the description of this filter
        /// </summary>
        public String Description
        {
            get { return m_description; }
            set
            {
                if (!String.Equals(value, m_description, StringComparison.CurrentCulture))
                {
                    m_description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets/sets a boolean indicating if multiple values can be selected from this value's collection of values
        /// </summary>
        public Boolean AllowMultipleValueSelection
        {
            get { return m_multi; }
            set
            {
                if (value != m_multi)
                {
                    m_multi = value;
                    // Switching to single selection keeps only the first included value in
                    // collection order. For example, with included values A, C and D, only A stays
                    // included.
                    if (m_multi == false)
                    {
                        var values = GetIncludedValues(Values);
                        if (values.Count() > 1)
                        {
                            DisableBut(Values, values.First());
                            // A disabled filter contributes nothing to the query, so only an
                            // enabled filter reports a changed expression.
                            if (IsEnabled)
                                OnExpressionChanged();
                        }
                    }
                    OnPropertyChanged("AllowMultipleValueSelection");
                }
            }
        }

        private Boolean m_isEnabled = true;
        public Boolean IsEnabled
        {
            get { return m_isEnabled; }
            set
            {
                if (m_isEnabled != value)
                {
                    m_isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                    // Enabling or disabling matters to the query only when some value is included.
                    // With no included values, the expression is the same either way.
                    if (GetIncludedValues(Values).Count() > 0)
                        OnExpressionChanged();
                }
            }
        }

        /// <summary>
        /// Gets the desired UI component state for this filter
        /// </summary>
        public FilterInputType FilterInputType
        {
            get { return m_inputType; }
            private set
            {
                if (m_inputType != value)
                {
                    m_inputType = value;
                    OnPropertyChanged("FilterInputType");
                }
            }
        }

        /// <summary>
        /// Gets the type of value this filter is filtering against
        /// </summary>
        public FilterValueType FilterValueType
        {
            get { return m_valueType; }
            private set
            {
                if (m_valueType != value)
                {
                    m_valueType = value;
                    OnPropertyChanged("FilterValueType");
                }
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="FilterValue"/> objects associated with this object
        /// </summary>
        public IObservableEnumerable<FilterValue> Values { get { return GetValues(); } }
        /// <summary>
        /// Created lazily, so Values and every collection method work without an explicit
        /// initialisation.
        /// </summary>
        private ThreadSafeObservableCollection<FilterValue> GetValues()
        {
            if (m_values == null)
                m_values = new ThreadSafeObservableCollection<FilterValue>();
            return m_values;
        }
        #endregion

        #region ===============================================[ Collection Methods ]==
        /// <summary>
        /// Adds a <see cref="FilterValue"/> to the collection
        /// </summary>
        /// <param name="fv">The FilterValue to be added</param>
        public void AddValue(FilterValue fv)
        {
            // A null value is rejected before any flag is set or any value is altered.
            if (fv == null)
                throw new ArgumentNullException("fv");

            var bNotifyObservers = false;
            m_isLoading = true;

            // This check runs before the value is added so that a second default value is refused
            // and the collection is left unchanged. It throws InvalidOperationException when
            // another default is already present.
            if (fv.Value == DefaultFilterValue)
                this.VerifyCanAddDefaultFilterValue(Values, fv);

            if (fv.IncludeValueInQuery)
            {
                // In single-selection mode, the incoming included value wins and every existing
                // included value is deselected before it is added.
                if (AllowMultipleValueSelection == false)
                    this.DisableBut(Values, fv);

                // A default value cannot be included together with other values. Including a
                // default deselects the others, and including a normal value deselects an included
                // default.
                this.VerifyCanUseDefaultFilterValue(Values, fv);
                bNotifyObservers = IsEnabled;
            }

            // The value is subscribed before it is added so that changes made to it from now on go
            // through the filter's rules.
            fv.PropertyChanged += OnFilterValuePropertyChanged;
            GetValues().Add(fv);
            // After adding, if nothing is included but a default value exists, that default is
            // included. This also counts as a query change.
            if (CheckDefaultFilterValues(Values))
                bNotifyObservers = IsEnabled;
            m_isLoading = false;

            // Raised only after m_isLoading is cleared, because OnExpressionChanged is silent
            // while loading.
            if (bNotifyObservers)
                OnExpressionChanged();
        }

        /// <summary>
        /// Insert a <see cref="FilterValue"/> into the collection at the specified position
        /// </summary>
        /// <param name="fv">The FilterValue to be inserted</param>
        /// <param name="index">The index where this object will be inserted into this collection</param>
        public void AddValueAt(FilterValue fv, UInt32 index)
        {
            if (fv == null)
                throw new ArgumentNullException("fv");
            
            var bNotifyObservers = false;
            m_isLoading = true;

            if (fv.Value == DefaultFilterValue)
                this.VerifyCanAddDefaultFilterValue(Values, fv);

            if (fv.IncludeValueInQuery)
            {
                if (AllowMultipleValueSelection == false)
                    this.DisableBut(Values, fv);

                this.VerifyCanUseDefaultFilterValue(Values, fv);
                bNotifyObservers = IsEnabled;
            }
            
            fv.PropertyChanged += OnFilterValuePropertyChanged;
            // The unsigned index rules out negative positions at compile time. The value is cast
            // to Int32 for Insert.
            GetValues().Insert((Int32)index,fv);
            if (CheckDefaultFilterValues(Values))
                bNotifyObservers = IsEnabled;
            m_isLoading = false;

            if (bNotifyObservers)
                OnExpressionChanged();
        }

        /// <summary>
        /// Removes the specified <see cref="FilterValue"/> from this collection
        /// </summary>
        /// <param name="fv">The FilterValue to be removed</param>
        public void RemoveValue(FilterValue fv)
        {
            if (fv == null)
                throw new ArgumentNullException("fv");

            var bNotifyObservers = false;
            m_isLoading = true;

            // Removing an included value changes the query, so observers are told even when
            // nothing else changes.
            if (fv.IncludeValueInQuery)
                bNotifyObservers = IsEnabled;
            // The value is unsubscribed first so that a removed value can no longer trigger the
            // filter's rules.
            fv.PropertyChanged -= OnFilterValuePropertyChanged;
            GetValues().Remove(fv);
            // Removing the last included value lets the default value, if any, become included.
            if (CheckDefaultFilterValues(Values))
                bNotifyObservers = IsEnabled;
            m_isLoading = false;

            if (bNotifyObservers)
                OnExpressionChanged();
        }

        /// <summary>
        /// Removes the <see cref="FilterValue"/> located at the specified index of this collection
        /// </summary>
        /// <param name="index">The index of the item to be removed from this list</param>
        public void RemoveValueAt(UInt32 index)
        {
            // The value at the index is looked up before removal and passed to RemoveValue, so the
            // same unsubscription and default handling apply.
            RemoveValue(GetValues()[(Int32)index]);
        }

        /// <summary>
        /// Clears the collection of <see cref="FilterValue"/> object associated with this Filter
        /// </summary>
        public void ClearValues()
        {
            Boolean bNotifyObservers = false;
            // Every value is unsubscribed before clearing. An event is due only if at least one
            // included value is dropped while the filter is enabled.
            foreach (var fv in this.Values)
            {
                fv.PropertyChanged -= OnFilterValuePropertyChanged;
                if (fv.IncludeValueInQuery)
                    bNotifyObservers = this.IsEnabled;
            }
            GetValues().Clear();
            if (bNotifyObservers)
                OnExpressionChanged();
        }
        #endregion

        #region =======================================================[ Methods ]==
        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as Filter);
        }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(Filter obj)
        {
            var bIsEqual = base.Equals(obj);
            // The member-by-member comparison runs only when base.Equals did not already match.
            if (!bIsEqual && obj != null)
            {
                // Check value collections are equivalent
                bIsEqual = GetValues().Count == obj.Values.Count();
                if (bIsEqual)
                {
                    for (int i = 0; i < GetValues().Count; i++)
                    {
                        // Containment uses FilterValue.Equals, so the order of values does not
                        // matter. Because only this filter's values are searched, the counts must
                        // match first.
                        if (!GetValues().Contains(obj.GetValues()[i]))
                        {
                            bIsEqual = false;
                            break;
                        }
                    }

                    bIsEqual = bIsEqual &&
                                string.Equals(this.Name, obj.Name, StringComparison.CurrentCulture) &&
                                string.Equals(this.Description, obj.Description, StringComparison.CurrentCulture) &&
                                this.IsEnabled == obj.IsEnabled &&
                                this.AllowMultipleValueSelection == obj.AllowMultipleValueSelection;
                }
            }
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves the hash code of this object
        /// </summary>
        /// <returns>The hash code of this object</returns>
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Overloaded string representation of this object
        /// </summary>
        /// <returns>String representation of this object</returns>
        public override String ToString()
        {
            return String.Format("Filter<{0}>", Name);
        }
        #endregion

        #region ================================================[ Equality Operators ]==
        /// <summary>
        /// Equality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of equality</param>
        /// <param name="rhs">Right hand side of equality</param>
        /// <returns>True if lhs is equal to rhs, false otherwise</returns>
        public static bool operator ==(Filter lhs, Filter rhs)
        {
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = ReferenceEquals(rhs, null);
            else
                bIsEqual = lhs.Equals(rhs);
            return bIsEqual;
        }

        /// <summary>
        /// Inequality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of inequality</param>
        /// <param name="rhs">Right hand side of inequality</param>
        /// <returns>True if lhs is NOT equal to rhs, false if they ARE equal</returns>
        public static bool operator !=(Filter lhs, Filter rhs)
        {
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = !ReferenceEquals(rhs, null);
            else
                bIsEqual = !lhs.Equals(rhs);
            return bIsEqual;
        }
        #endregion

        #region ====================================================[ Events/Delegates ]==
        public event EventHandler ExpressionChanged;
        #endregion

        #region ==================================================[ Event Handlers ]==
        /// <summary>
        /// Triggers the ExpressionChanged event (fires only while no values are being loaded)
        /// </summary>
        protected virtual void OnExpressionChanged()
        {
            // Every caller funnels through here, so a notification requested during loading is
            // dropped rather than queued.
            if (!m_isLoading)
                DispatchEvent(ExpressionChanged, EventArgs.Empty);
        }

        /// <summary>
        /// Handles property changes of the <see cref="FilterValue"/> objects in this filter.
        /// </summary>
        /// <param name="sender">The sender of the event. This will be the component which raised the event</param>
        /// <param name="e">The arguments for the event</param>
        protected virtual void OnFilterValuePropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            var fv = sender as FilterValue;
            if (fv != null)
            {
                // Only changes that VerifyFilterValuePropertyChange reports as affecting the
                // collection lead to an ExpressionChanged event.
                if (VerifyFilterValuePropertyChange(Values, fv, AllowMultipleValueSelection, e.PropertyName))
                {
                    if (IsEnabled)
                        OnExpressionChanged();
                }
            }
        }
        #endregion

        #region ===============================================[ Utility Methods ]==
        /// <summary>
        /// Retrieves a 32-bit integer representing the hash code of this object
        /// </summary>
        /// <returns>A 32-bit integer representing the hashcode of this object</returns>
        protected override int GenerateHashCode()
        {
            // Name and Description hashes are XORed. An empty part falls back to
            // base.GenerateHashCode().
            return ((String.IsNullOrEmpty(Name)) ? base.GenerateHashCode() : Name.GetHashCode()) ^
                   ((String.IsNullOrEmpty(Description)) ? base.GenerateHashCode() : Description.GetHashCode());
        }

        /// <summary>
        /// Private method used to disable all the <see cref="FilterValue"/> objects within a collection except for the specified object
        /// </summary>
        /// <param name="enumerable">The collection of <see cref="FilterValue"/></param>
        /// <param name="exception">The object which should be excluded from being disabled</param>
        private void DisableBut(IEnumerable<FilterValue> enumerable, FilterValue exception)
        {
            // Setting m_isUpdating keeps the IncludeValueInQuery changes below from being
            // re-processed by OnFilterValuePropertyChanged.
            m_isUpdating = true;
            // First, disable all values except for the provided exception
            foreach (var val in GetIncludedValues(enumerable))
            {
                if (val != exception)
                {
                    // In order to disable, we must include the 'IncludeValueInQuery' property as being disabled. We still retain the value
                    // because the user may re-enable at a later time. When an item is included in the query, we can safely assume
                    // it is not an empty string, null, or default, so we don't have to worry about those cases
                    val.IncludeValueInQuery = false;
                }
            }
            m_isUpdating = false;
        }

        /// <summary>
        /// Verifies that the specified <see cref="FilterValue"/> can include the default <see cref="FilterValue.Value"/>
        /// </summary>
        /// <param name="enumerable">The collection to verify against</param>
        /// <param name="fv">The value being verified</param>
        private void VerifyCanUseDefaultFilterValue(IEnumerable<FilterValue> enumerable, FilterValue fv)
        {
            // The same guard as in DisableBut applies: the deselections made here must not
            // re-trigger the selection rules.
            m_isUpdating = true;
            // The 'default' FilterValue.Value can only be used with other 'default' values in your collection
            // Any attempts to disable/invalidate the 'default' value will not work (will stay enabled) since it's only to be considered for use with other 'default' values
            foreach (var val in GetIncludedValues(enumerable))
            {
                if (!ReferenceEquals(val, fv))
                {
                    // Two cases lead to deselection. An incoming default value deselects every
                    // other included value, and an incoming normal value deselects an included
                    // default.
                    if (fv.Value == DefaultFilterValue)
                        val.IncludeValueInQuery = false;
                    else if (val.Value == DefaultFilterValue) // If the value is already default, we can't add anything else along with it
                        val.IncludeValueInQuery = false;
                }
            }
            m_isUpdating = false;
        }

        /// <summary>
        /// Verifies that the specified it's OK to add the default <see cref="FilterValue"/> to the specified collection 
        /// </summary>
        /// <param name="enumerable">The collection to verify against</param>
        /// <param name="fv">The value being verified</param>
        private void VerifyCanAddDefaultFilterValue(IEnumerable<FilterValue> enumerable, FilterValue fv)
        {
            if (fv.Value == DefaultFilterValue)
            {
                var bValid = false;
                // Verify that there are no other default FilterValues in this collection
                // If the two objects are equal, we didn't find any other default values 
                m_isLoading = true;
                // Only default values are scanned. Finding any one other than fv itself means a
                // second default would exist.
                foreach (var val in from v in enumerable
                                    where v.Value == DefaultFilterValue
                                    select v)
                {
                    if (!ReferenceEquals(val, fv) && val.Value == DefaultFilterValue)
                    {
                        // Despite the name, true here means a conflicting default was found, which
                        // leads to the exception below.
                        bValid = true;
                        break;
                    }
                }
                m_isLoading = false;
                if (bValid)
                    throw new InvalidOperationException(String.Format(Strings.OnlyOneDefaultFilterValueAllowed, fv.Name));
            }
        }

        /// <summary>
        /// Checks the current collection and includes the '<see cref="FilterValue.Value"/>:default' entry in the query when no other
        /// value is included.
        /// </summary>
        /// <param name="enumerable">The collection to verify against</param>
        /// <returns>True if the default value was included because no other value was included, false otherwise.</returns>
        private Boolean CheckDefaultFilterValues(IEnumerable<FilterValue> enumerable)
        {
            var bReturn = false;

            m_isUpdating = true;
            var dv = GetDefaultValues(enumerable);
            if (dv != null)
            {
                var included = GetIncludedValues(enumerable);
                // The default value is included only when no value at all is included. The default
                // acts as the fallback selection.
                if (included == null || included.Count() == 0)
                {
                    dv.IncludeValueInQuery = bReturn = true;
                }
            }
            m_isUpdating = false;

            return bReturn;
        }

        /// <summary>
        /// Keeps the collection consistent after a property of the specified <see cref="FilterValue"/> has changed.
        /// </summary>
        /// <param name="enumerable">The collection to verify against</param>
        /// <param name="fv">The value being verified</param>
        /// <param name="selectionTypeMulti">True if this filter allows for multiple value selection, false if not</param>
        /// <param name="propertyName">The property name being triggered during the property change event</param>
        /// <returns>True if any change was made to the collection, false otherwise</returns>
        private Boolean VerifyFilterValuePropertyChange(IEnumerable<FilterValue> enumerable, FilterValue fv, Boolean selectionTypeMulti, String propertyName)
        {
            var bDispatchEvent = false;

            // Changes the filter makes to its own values during DisableBut,
            // VerifyCanUseDefaultFilterValue or CheckDefaultFilterValues are ignored here.
            if (!m_isUpdating)
            {
                // This suppresses ExpressionChanged from nested calls. The caller raises a single
                // event based on the returned flag.
                m_isLoading = true;
                if (propertyName == "IncludeValueInQuery")
                {
                    if (fv.IncludeValueInQuery)
                    {
                        if (!selectionTypeMulti)
                            DisableBut(enumerable, fv);

                        VerifyCanUseDefaultFilterValue(enumerable, fv);
                    }
                    else
                    {
                        // When a value is deselected, the default value may need to be re-included
                        // if nothing else remains included.
                        CheckDefaultFilterValues(enumerable);
                    }
                    // Any selection change counts as a query change, even if no cascaded edit
                    // happened.
                    bDispatchEvent = true;
                }
                else if (propertyName == "Value")
                {
                    if (fv.Value == DefaultFilterValue)
                    {
                        // A value that becomes the default is checked against existing defaults. A
                        // duplicate throws InvalidOperationException from the event handler.
                        VerifyCanAddDefaultFilterValue(enumerable, fv);
                        if (CheckDefaultFilterValues(enumerable))
                            bDispatchEvent = true;
                    }

                    // But, if the item is included in the query, we still want to fire the event
                    if (fv.IncludeValueInQuery)
                        bDispatchEvent = true;
                }
                m_isLoading = false;
            }
            return bDispatchEvent;
        }

        // Utility function to get the default value of a FilterValue collection
        private FilterValue GetDefaultValues(IEnumerable<FilterValue> enumerable)
        {
            // Returns the first default value only, or null if there is none. AddValue and Value
            // changes enforce that at most one exists.
            return enumerable.FirstOrDefault(v => v.Value == DefaultFilterValue);
        }

        // Utility function to get any included FilterValues from a collection
        private IEnumerable<FilterValue> GetIncludedValues(IEnumerable<FilterValue> enumerable)
        {
            // This is deferred LINQ. Each enumeration reflects the current IncludeValueInQuery
            // flags, including changes made while iterating in DisableBut.
            return enumerable.Where(v => v.IncludeValueInQuery);
        }

        #endregion
    }
}
