/*
 * Wraps a value of any type with a display name and two flags, checked and enabled, so a list of
 * choices can be bound to check boxes. Name and Value are fixed at construction, and each flag
 * raises a change notification only when its value actually differs.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public class CheckBoxItem<T> : Meltavex.PACS.Graphics.Drawing.Wpf.ViewModelBase
    {
        bool _isChecked;
        bool _isEnabled = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public string Name { get; private set;}
        public T Value { get; private set; }

        public CheckBoxItem(T value, string name, bool isChecked = false)
        {
            Value = value;
            Name = name;
            // Sets the field rather than the property, so construction raises no change
            // notification.
            _isChecked = isChecked;
        }
    }
}
