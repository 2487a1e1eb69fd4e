/*
 * Progress event arguments whose user state is typed as T.
 */
using System.ComponentModel;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    public sealed class ProgressChangedEventArgs<T> : ProgressChangedEventArgs
    {
        #region Constructors (1)

        public ProgressChangedEventArgs(int progressPercentage, T userState)
            : base(progressPercentage, userState)
        {
        }

        #endregion

        #region Properties (1)

        public new T UserState
        {
            get
            {
                // The base stores the T given to the constructor, so this cast recovers it; a null
                // state comes back as null for reference types.
                return (T)base.UserState;
            }
        }

        #endregion
    }
}
