using System;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Basic context data item. Base classes AD object may create item that derive from this and inherit some things.
    /// class ADListItem:ControlItem. idea here from CMLib dialog editor.
    /// </summary>
    public class ControlItem
    {
        public enum ItemPurpose
        {
            PermanentDataItem,
            UserCustomDataItem,
            CustomizeItem
        };

        public object displayValue;
        public object contextValue;
        public bool MultipleSelections;
        public ItemPurpose itemPurpose;

        /// <summary>
        /// Leaves both values null, the purpose at PermanentDataItem (the first member) and
        /// multi-select off.
        /// </summary>
        public ControlItem()
        {
        }

        public ControlItem(object displayVal, object contextVal)
            : this(displayVal, contextVal, ItemPurpose.PermanentDataItem, false)
        {
        }

        public ControlItem(object displayVal, object contextVal, bool multiSelect)
            : this(displayVal, contextVal, ItemPurpose.PermanentDataItem, multiSelect)
        {
        }

        public ControlItem(object displayVal, object contextVal, ItemPurpose purpose, bool multiSelect)
        {
            displayValue = displayVal;
            contextValue = contextVal;
            itemPurpose = purpose;
            MultipleSelections = multiSelect;
        }

        ///<summary>
        /// Used when the objects are dropped into the ListBox or ComboBox items collection to display in combo or list box;
        ///</summary>
        public override string ToString()
        {
            // A null display value shows as an empty entry instead of throwing.
            if (displayValue != null)
            {
                return displayValue.ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Two items are equal when both the display and the context values match, either by
        /// reference or by this item's Equals. Purpose and MultipleSelections are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            ControlItem def = obj as ControlItem;
            if (def != null)
            {
                return ((this.displayValue == def.displayValue || (this.displayValue != null && this.displayValue.Equals(def.displayValue)))
                    && (this.contextValue == def.contextValue || (this.contextValue != null) && this.contextValue.Equals(def.contextValue)));
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            // A null value hashes as 0, in line with Equals treating two nulls as equal. ORing the
            // parts keeps equal items hashing alike.
            int dispHash = (this.displayValue == null ? 0 : this.displayValue.GetHashCode());
            int contextHash = (this.contextValue == null ? 0 : this.contextValue.GetHashCode());

            return dispHash | contextHash;
        }
    }
}
