/*
 * Pairs a compression level byte with the text shown for it in a list, and supplies ready-made
 * arrays of levels. The text is fixed at construction, either from the level's range or from a
 * name the caller gives. Equals and GetHashCode use both the level and that text.
 */
namespace Meltavex.Libraries.WindowsControls
{
    using System;

    public class CompressionLevelItem
    {
        private static byte StandardThreshold = 4;
        private static string StandardName = Strings.R_CompressionLevelItem0001;
        private static string NamedName = Strings.R_CompressionLevelItem0002;

        private byte level = 0;
        private string _toString;

        /// <summary>
        /// Level 0 gets the StandardName string, levels 1 through StandardThreshold (4) get the
        /// NamedName string, and any higher level gets a ratio, so 7 gives "7:1".
        /// </summary>
        public CompressionLevelItem(byte level)
        {
            if (level == (byte)0)
            {
                _toString = StandardName;
            }
            else if (level <= StandardThreshold)
            {
                _toString = NamedName;
            }
            else
            {
                _toString = string.Format("{0}:1", level.ToString());
            }

            this.level = level;
        }

        /// <summary>
        /// Uses the given name as it is, so two items with the same level but different names are
        /// not equal.
        /// </summary>
        public CompressionLevelItem(String name, byte level)
        {
            _toString = name;
            this.level = level;
        }

        /// <summary>
        /// Builds a new array on each read, so callers may change it freely. It differs from
        /// CompressionLevels only by the leading level 0 entry.
        /// </summary>
        public static CompressionLevelItem[] StandardLevels
        {
            get
            {
                return new CompressionLevelItem[]
                {
                    new CompressionLevelItem((byte)0),
                    new CompressionLevelItem((byte)1),
                    new CompressionLevelItem((byte)7),
                    new CompressionLevelItem((byte)10),
                    new CompressionLevelItem((byte)15),
                    new CompressionLevelItem((byte)20),
                    new CompressionLevelItem((byte)25)
                };
            }
        }

        public static CompressionLevelItem[] CompressionLevels
        {
            get
            {
                return new CompressionLevelItem[]
                {
                    new CompressionLevelItem((byte)1),
                    new CompressionLevelItem((byte)7),
                    new CompressionLevelItem((byte)10),
                    new CompressionLevelItem((byte)15),
                    new CompressionLevelItem((byte)20),
                    new CompressionLevelItem((byte)25)
                };
            }
        }

        public byte CompressionLevel
        {
            get { return level; }
        }

        public override bool Equals(object obj)
        {
            CompressionLevelItem asLevel = obj as CompressionLevelItem;
            if (asLevel != null)
            {
                return (asLevel.CompressionLevel == this.CompressionLevel && asLevel.ToString() == this.ToString());
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Equal items still hash alike, because the two values combined here are the same ones
            // Equals compares.
            return _toString.GetHashCode() | level.GetHashCode();
        }

        public override string ToString()
        {
            return _toString;
        }
    }
}
