using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Meltavex.Pacs.HangingProtocolStudyPresenter;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{ /// <summary>
  /// Represents a ComboItem that reports its objects string with 
  /// Combo.ToString() as this is a template class and the default
  /// class does not support a cast to object that would override 
  /// the default behaviour.
  /// </summary>
    internal class ComboItem<T>
    {
        protected T _item;

        public ComboItem(T item)
        {
            _item = item;
        }

        public override string ToString()
        {
            return _item.ToString();
        }

        /// <summary>
        /// Two wrappers are equal when their items are equal, which lets a combo box find the
        /// matching entry for a new wrapper of the same item.
        /// </summary>
        public override bool Equals(Object obj)
        {
            ComboItem<T> present = obj as ComboItem<T>;
            
            if (present == null)
            {
                // A non-ComboItem argument falls back to reference equality, so it never equals
                // this entry.
                return base.Equals(obj);
            }

            // This throws if the other wrapper holds a null item.
            return present._item.Equals(_item);
        }

        public override int GetHashCode()
        {
            // The hash follows the item so that it agrees with Equals; a null item throws here and
            // in ToString.
            return _item.GetHashCode();
        }

        public T Item
        {
            get { return _item; }
        }
    }

    /// <summary>
    /// Represents a None entry in a combo box.
    /// </summary>
    internal class NoneFilterComboItem : ComboItem<string>
    {
        public NoneFilterComboItem()
            : base(Strings.R_TypeDefs0005)
        {
        }
    }

    /// <summary>
    /// Represents an entry that should signal to create a new
    /// hanging protocol in a combo box.
    /// </summary>
    internal class CreateNewHangingProtocolComboItem: ComboItem<string>
    {
        /// <summary>
        /// The label reads the modality and description from the study, so study and its Model and
        /// DocumentData must not be null.
        /// </summary>
        public CreateNewHangingProtocolComboItem(StudyDocumentViewModel study)
            : base(String.Format("Create new hanging-protocol for {0}, {1}.",
                study.Model.DocumentData.Modality, 
                study.Model.DocumentData.StudyDescription))
        {
        }
    }

    /// <summary>
    /// Represents an entry that should signal to add a study description to the
    /// current hp in a combo box.
    /// </summary>
    internal class AddStudyDescriptionToCurrentHangingProtocolComboItem: ComboItem<string>
    {
        public AddStudyDescriptionToCurrentHangingProtocolComboItem(StudyDocumentViewModel study)
            : base(String.Format("Add study description to current hanging-protocol: {0}", study.Model.DocumentData.StudyDescription))
        {
        }
    }

    /// <summary>
    /// Represents an entry that should signal to save the current layout to the
    /// given hp in a combo box.
    /// </summary>
    internal class SaveCurrentLayoutComboItem : ComboItem<string>
    {
        public SaveCurrentLayoutComboItem(HangingProtocol hp)
            : base(String.Format("Save current layout.", hp.Name))
        {
        }
    }

    /// <summary>
    /// Represents an entry that should signal to create a new
    /// layout from the current layout in a combo box.
    /// </summary>
    internal class CreateNewLayoutFromCurrentLayoutComboItem : ComboItem<string>
    {
        public CreateNewLayoutFromCurrentLayoutComboItem()
            : base(String.Format("Create new layout from current layout."))
        {
        }
    }

    /// <summary>
    /// Represents an entry for a combo box which will use the hanging protocol
    /// given, whatever it may be.
    /// </summary>
    internal class UseHPComboItem : ComboItem<string>
    {
        public UseHPComboItem()
            : base(Strings.R_TypeDefs0006)
        {
        }
    }

    /// <summary>
    /// Represents an entry for a combo box which will map to a HangingProtocol
    /// </summary>
    internal class HPComboItem : ComboItem<HangingProtocol>
    {
        public HPComboItem(HangingProtocol item)
            : base(item)
        {
        }

        /// <summary>
        /// The label is built from a resource format, so the protocol shows up with the wording of
        /// that resource rather than as its bare ToString.
        /// </summary>
        public override string ToString()
        {
            return (String.Format(Strings.R_TypeDefs0008, _item.ToString()));
        }
    }
}
