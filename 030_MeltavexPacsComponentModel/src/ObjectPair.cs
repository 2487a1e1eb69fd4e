/*
 * Holds two values of independent types as a mutable pair and compares pairs by value. The public
 * Equals and both operators route through the private typed Equals, and the operators handle a
 * null left side before calling it.
 */
namespace Meltavex.Pacs.ComponentModel
{
    public class ObjectPair<V1, V2>
    {
        #region Fields (2)

        private V1 _value1;
        private V2 _value2;

        #endregion

        public ObjectPair()
        {
            Value1 = default(V1);
            Value2 = default(V2);
        }

        public ObjectPair(V1 v1, V2 v2)
        {
            Value1 = v1;
            Value2 = v2;
        }

        #region Public Properties (2)

        public V1 Value1
        {
            get { return _value1; }
            set { _value1 = value; }
        }

        public V2 Value2
        {
            get { return _value2; }
            set { _value2 = value; }
        }

        #endregion

        #region Public Methods (5)

        public override bool Equals(object obj)
        {
            // A null argument, or one that is not this exact pair type, becomes null through the
            // as cast, so the typed overload returns false.
            return Equals(obj as ObjectPair<V1, V2>);
        }

        private bool Equals(ObjectPair<V1, V2> p)
        {
            // If parameter is null, return false.
            bool result = System.Object.ReferenceEquals(this, p);

            // Return true if the fields match:
            if (!result && (p != null))
            {
                // Object.Equals handles null components, so pairs such as (null, 3) and (null, 3)
                // compare as equal.
                result = System.Object.Equals(Value1, p.Value1) && System.Object.Equals(Value2, p.Value2);
            }

            return result;
        }

        public static bool operator ==(ObjectPair<V1, V2> lhs, ObjectPair<V1, V2> rhs)
        {
            bool result = false;

            // The left side is checked by reference so that Equals is never called on null; null
            // == null yields true, and null == pair yields false.
            if (System.Object.ReferenceEquals(lhs, null))
            {
                result = System.Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }

            return result;
        }

        public static bool operator !=(ObjectPair<V1, V2> lhs, ObjectPair<V1, V2> rhs)
        {
            bool result = false;

            if (System.Object.ReferenceEquals(lhs, null))
            {
                result = !System.Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
