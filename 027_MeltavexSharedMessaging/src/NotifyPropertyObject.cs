/*
 * Base class for INotifyPropertyChanged objects that raises PropertyChanged either from a property
 * name string or from a lambda that names the property.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Meltavex.Shared.Messaging
{
    public abstract class NotifyPropertyObject : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                return;
            }

            if (PropertyChanged != null)
            {
                var memberExpression = propertyExpression.Body as MemberExpression;
                if (memberExpression != null)
                {
                    // Only a member access on a constant owner, such as () => Name, raises the
                    // event, and other lambda shapes are ignored without error.
                    var ownerExpression = memberExpression.Expression as ConstantExpression;
                    if (ownerExpression != null)
                    {
                        // The sender is the constant captured in the lambda, which for () => Name
                        // is this instance.
                        PropertyChanged(ownerExpression.Value, new PropertyChangedEventArgs(memberExpression.Member.Name));
                    }
                }
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
