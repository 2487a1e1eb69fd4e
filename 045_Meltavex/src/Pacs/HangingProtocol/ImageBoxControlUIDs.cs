/*
 * Holds seven fixed GUIDs, each identifying one kind of image box control, exposed through
 * read-only static properties.
 */
using System;

namespace Meltavex.Pacs.HangingProtocol
{
    internal static class ImageBoxControlUIDs
    {
        /// <summary>
        /// Guid is a value type, so every property read returns a copy and callers cannot alter the
        /// stored identifiers.
        /// </summary>
        public static Guid TiledImageBoxUID { get { return _tiledImageBoxUID; } }
        public static Guid MovieImageBoxUID { get { return _movieImageBoxUID; } }
        public static Guid NR3dImageBoxUID { get { return _nr3dImageBoxUID; } }
        public static Guid VoxarImageBoxUID { get { return _voxarImageBoxUID; } }
        public static Guid ImageFusionImageBoxUID { get { return _imageFusionImageBoxUID; } }
        public static Guid EcgImageBoxUID { get { return _ecgImageBoxUID; } }
        public static Guid DocImageBoxUID { get { return _docImageBoxUID; } }


        /// <summary>
        /// Each string is parsed once during type initialization, and readonly keeps the value
        /// fixed afterwards. Editing a literal changes the identifier every property reader
        /// receives.
        /// </summary>
        private static readonly Guid _tiledImageBoxUID = new Guid("{9BA4ACF1-C8E3-4B73-96B5-9FA1CC0D5CA9}");
        private static readonly Guid _movieImageBoxUID = new Guid("{A22F6461-5AE0-404C-B92D-70F5239FA909}");
        private static readonly Guid _nr3dImageBoxUID = new Guid("{8C8FE52C-A8DB-40C1-A040-C205BCBBB3A7}");
        private static readonly Guid _voxarImageBoxUID = new Guid("{115DF842-1508-4C85-B9B8-B31A3367C506}");
        private static readonly Guid _imageFusionImageBoxUID = new Guid("{78C14FBF-1541-4E72-AE98-4E23E4713E72}");
        private static readonly Guid _ecgImageBoxUID = new Guid("{53B3EC76-A6C7-4D09-95F4-D4F31B1CA7B9}");
        private static readonly Guid _docImageBoxUID = new Guid("{59A1B9CD-6CCF-4F4C-919F-7AA9ED1DA305}");
    }
}
