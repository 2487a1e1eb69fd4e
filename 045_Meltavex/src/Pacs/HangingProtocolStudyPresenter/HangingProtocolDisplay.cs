using Meltavex.Common.ComponentModel;
using System;
using System.Linq;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    ///     Defines how the view will arrange
    /// </summary>
    public sealed class HangingProtocolDisplay :
        Model,
        ICloneable
    {
        /// <summary>
        /// The <see cref="Guid"/> that uniquely identifies this object
        /// </summary>
        private Guid _guid;

        /// <summary>
        /// Display-set definitions are created lazily on first read, so a new or disposed instance
        /// holds null here until DisplaySetDefinitions is touched.
        /// </summary>
        private ThreadSafeObservableCollection<DisplaySet> _displaySets;
        private DisplaySetsSequence _displaySetsSequence = null;

        /// <summary>
        /// Dispose this instance
        /// </summary>
        /// <param name="disposing">Whether or not we are disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Clearing before dropping the reference detaches the items from any observers still
            // holding the collection.
            if (disposing && _displaySets != null)
            {
                _displaySets.Clear();
                _displaySets = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Guid that identifies this object. Guids are used to identify
        /// each object uniquely across installation and runs.
        /// </summary>
        /// <value>
        /// The unique identifier guid.
        /// </value>
        public Guid Guid
        {
            get
            {
                // An instance that was never given a GUID mints one on first read, so two fresh
                // instances get different identities and compare unequal.
                if (_guid == Guid.Empty)
                {
                    _guid = Guid.NewGuid();
                }
                return _guid;
            }
        }

        /// <summary>
        /// The Guid as a string. Used for serialization/persistence reasons.
        /// </summary>
        /// <value>The unique identifier guid as string.</value>
        /// <exception cref="System.ArgumentNullException"></exception>
        public string GuidAsString
        {
            get
            {
                return Guid.ToString();
            }
            set
            {
                // An empty or null string is rejected here; any other malformed text throws from
                // the Guid constructor instead.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                _guid = new Guid(value);
            }
        }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>The number.</value>
        public uint Number { get; set; }

        /// <summary>
        /// Gets the display set definitions.
        /// </summary>
        /// <value>The display set definitions.</value>
        public ThreadSafeObservableCollection<DisplaySet> DisplaySetDefinitions
        {
            get
            {
                if (_displaySets == null)
                {
                    _displaySets = new ThreadSafeObservableCollection<DisplaySet>();
                }
                return _displaySets;
            }
        }

        public DisplaySetsSequence DisplaySetsSequence
        {
            get
            {
                // Reading always yields a sequence; assigning null only resets it, and the next
                // read creates a fresh empty one.
                if (_displaySetsSequence == null)
                {
                    _displaySetsSequence = new DisplaySetsSequence();
                }
                return _displaySetsSequence;
            }
            set
            {
                _displaySetsSequence = value;
            }
        }

        #region Public Methods
        /// <summary>
        /// Creates a deep copy of this object
        /// </summary>
        /// <returns>The clone</returns>
        public HangingProtocolDisplay Clone()
        {
            HangingProtocolDisplay displayStatus = new HangingProtocolDisplay();
            // The clone keeps the same GUID, so it compares equal to its source and hashes the
            // same while its display sets match.
            displayStatus._guid = Guid;
            displayStatus.Number = Number;

            // The display sets are copied item by item, but the DisplaySetsSequence is not copied,
            // so the clone starts with a new empty one on first read.
            foreach (DisplaySet nextDisplaySet in DisplaySetDefinitions)
            {
                displayStatus.DisplaySetDefinitions.Add(nextDisplaySet.Clone());
            }

            return displayStatus;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HangingProtocolDisplay);
        }

        /// <summary>
        /// Determines whether the specified <see cref="HangingProtocolDisplay"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="HangingProtocolDisplay"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(HangingProtocolDisplay obj)
        {
            // The base comparison runs first; only when it reports unequal is the comparison by
            // GUID, number and ordered display sets used.
            bool bEqual = base.Equals(obj);

            if (!bEqual)
            {
                if (obj != null)
                {
                    // Reading Guid on either side can mint a GUID, so comparing also fixes
                    // identity on instances that lacked one.
                    bEqual = ((obj.Guid == Guid) && (obj.Number == Number) && DisplaySetDefinitions.SequenceEqual(obj.DisplaySetDefinitions));
                }
            }

            return bEqual;
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(HangingProtocolDisplay lhs, HangingProtocolDisplay rhs)
        {
            bool bEqual = false;
            // The casts to object avoid calling this operator again, which would recurse without
            // end.
            if ((object)lhs == null)
            {
                bEqual = (object)rhs == null;
            }
            else
            {
                bEqual = lhs.Equals(rhs);
            }

            return bEqual;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(HangingProtocolDisplay lhs, HangingProtocolDisplay rhs)
        {
            bool bEqual = false;
            if ((object)lhs == null)
            {
                bEqual = (object)rhs != null;
            }
            else
            {
                bEqual = !lhs.Equals(rhs);
            }

            return bEqual;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashing goes through the base, which is expected to use GenerateHashCode; the hash
            // depends only on the GUID, so equal instances with matching GUIDs agree.
            return base.GetHashCode();
        }

        /// <summary>
        /// Generates the hash code.
        /// </summary>
        /// <returns>The hash code for the object</returns>
        protected override int GenerateHashCode()
        {
            return Guid.GetHashCode();
        }
        #endregion
    }
}
