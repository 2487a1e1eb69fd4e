/*
 * Wraps a value for a combo box: the box displays ToString, which asks EnumRes for the localized
 * name, while code reads the raw value through EnumItem. Equals and GetHashCode both defer to the
 * wrapped value, so a fresh wrapper matches an item already in the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Markup;

namespace Meltavex.Applications.PacsViewer
{
    #region EnumComboBoxItem

    /// <summary>
    /// Class used to display enumerated values in a combobox
    /// </summary>
    internal class EnumComboBoxItem<T>
    {
        private T _enumItem;

        public EnumComboBoxItem(T enumItem)
        {
            _enumItem = enumItem;
        }

        public T EnumItem { get { return _enumItem; } }

        override public string ToString()
        {
            return EnumRes.GetEnumLocaleName(_enumItem);
        }

        override public bool Equals(object obj)
        {
            EnumComboBoxItem<T> other = obj as EnumComboBoxItem<T>;
            if (other != null)
            {
                return other.EnumItem.Equals(EnumItem);
            }
            // Objects that are not wrappers of the same T fall back to reference equality.
            return base.Equals(obj);
        }

        override public int GetHashCode()
        {
            return _enumItem.GetHashCode();
        }
    }

    #endregion
}
