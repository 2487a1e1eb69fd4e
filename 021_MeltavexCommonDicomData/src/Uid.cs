/*
 * Wraps a DICOM unique identifier string, checks it on construction against switchable static
 * rules, and generates new identifiers from a fixed root, a caller's root and subroot, a number
 * derived from the machine name, the clock and a random seed. Equality, hashing and ordering all
 * use the stored string.
 */
using System;


namespace Meltavex.Common.DicomData
{
    public class Uid:IComparable
    {
        #region Customization Options
        /// <summary>
        /// These process-wide switches are read by every constructor and Generate call, so changing
        /// one affects all later instances.
        /// </summary>
        public static bool UseDICOMRoot = true;
        public static bool EnforceDigitDot = true;
        public static bool EnforceUIDLength = true;
        #endregion

        public class OverflowException:System.ApplicationException
        {
            public OverflowException(string uid):base("Invalid Uid size > 64 " + uid ){}
        }
        public class UnderflowException:System.ApplicationException
        {
            public UnderflowException(string uid):base("Invalid Uid size = 0 " + uid ) {}
        }

        public class InvalidCharException:System.ApplicationException
        {
            public InvalidCharException(string uid):base("Invalid UID character must be digit or '.' " + uid ){}
        }

        public class OrphanedPeriodException:System.ApplicationException
        {
            public OrphanedPeriodException(string uid):base("Invalid UID orphaned period " + uid ){}
        }

        #region Private Data
        private string uidString;
        #endregion

        /// <summary>
        /// Trims whitespace, and an empty result is accepted as an empty Uid with no checks.
        /// Otherwise one trailing NUL is dropped before the checks, so "\0" survives Trim, becomes
        /// empty and throws UnderflowException, while "1.2\0" is stored as "1.2".
        /// </summary>
        public Uid(string uid) {
            if (uid == null) throw new ArgumentNullException("uid");
            uidString = uid.Trim();
            if (uidString.Length == 0) return;
            if(uidString[uidString.Length-1] == '\0')uidString = uidString.Substring(0,uidString.Length-1);

            // The length is checked on the stripped string, but the exception reports the caller's
            // original text.
            if (EnforceUIDLength && uidString.Length > 64) throw new OverflowException(uid);
            if (uidString.Length == 0) throw new UnderflowException(uid);
                #region Digit Dot Enforcement
                if(EnforceDigitDot == true)
                {
                    string chars = (uidString);
                    for(int x =0;x<chars.Length;x++)
                    {
                        char c = chars[x];
                        // Only '.' and characters for which char.IsDigit is true pass, and
                        // char.IsDigit also accepts Unicode decimal digits from other scripts.
                        if (char.IsDigit(c) == false && c != '.')  throw new InvalidCharException(uid);
                    }
                }
                #endregion
        }


        public ushort Length
        {
            get
            {
                return (ushort)uidString.Length;
            }
        }

        #region Static Members


        private static int seed = 33;
        private static System.Random random = new Random(seed);
        /// <summary>
        /// Computed once per process from the machine name's string hash, so every Uid generated in
        /// this process carries the same machine component.
        /// </summary>
        private static decimal machineHash =  Math.Abs(System.Environment.MachineName.GetHashCode());
        private static string machineId = decimal.ToInt32(machineHash).ToString(Meltavex.Common.DicomData.CharacterSet.DefaultCultureInfo);


        public static Uid Generate(ulong root)
        {

             // The upper bound of Random.Next is exclusive, so the subroot lies between 1 and
             // 999998.
             return Uid.Generate(root,(ulong)random.Next(1,999999) );
        
        }

        public static Uid Generate(ulong root, ulong subroot)
        {     
            DateTime e = DateTime.Now;
            // Two draws replace the shared static seed, and the second one is both the divisor for
            // the clock ticks and the last UID component.
            seed = random.Next(1,2147483647);
            seed = random.Next(1,2147483647);
            long ticks = e.Ticks/(long)seed;

            System.Text.StringBuilder newuid;
            if(Meltavex.Common.DicomData.Uid.UseDICOMRoot == true) newuid = new System.Text.StringBuilder("1.2.840.10008.");
            else newuid = new System.Text.StringBuilder(string.Format("{0}.",Meltavex.Common.DicomData.DicomData.UidRoot));
                        
            newuid.AppendFormat("{0}.{1}.{2}.{3}.{4}",root.ToString(),subroot.ToString(),machineId,ticks.ToString(),seed.ToString());

            // The generated text goes back through the constructor, so with EnforceUIDLength on, a
            // long root or subroot makes generation throw OverflowException.
            Meltavex.Common.DicomData.Uid temp = new Meltavex.Common.DicomData.Uid(newuid.ToString());
            return temp;
        }

        #endregion

        public override string ToString()
        {
            return uidString;
        }

        #region IComparisons
        public int CompareTo(object obj)
        {
            // Null sorts before any Uid, and an object of a different runtime type, even a
            // subclass such as TransferSyntax, throws.
            if (obj == null) return 1;
            if (obj.GetType() != GetType()) throw new ArgumentException("Invalid DicomElement Comparison");
            Uid other = obj as Uid;
            
             return uidString.CompareTo(other.uidString);
        }

        public static bool operator ==(Uid a, Uid b)
        {
            if(object.Equals(a, null) && object.Equals(b,null))return true;
            if (object.Equals(a, null) || object.Equals(b,null)) return false;
            return a.Equals(b);
        }

        public override bool Equals(object a)
        {
            // Compares with the other object's ToString, so a plain string with the same text also
            // counts as equal; both operators go through this method.
            if(a == null) return false;
            return this.uidString == a.ToString();
        }

        public static bool operator !=(Uid a, Uid b)
        {
            if(object.Equals(a,null) && object.Equals(b,null))return false;  //both are null
            if (object.Equals(a,null) || object.Equals(b,null)) return true;
            return !a.Equals(b);
        }

        public override int GetHashCode() { return uidString.GetHashCode();}

        public static implicit operator string(Uid uid)
        {
            // A null Uid converts to an empty string, not null.
            if(object.Equals(uid,null))return "";
            return uid.uidString;
         }

        #endregion
        public string AsString
        {
            get { return uidString; }
        }
    }
}
