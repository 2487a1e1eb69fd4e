using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics
{

    /// <summary>
    /// This is just an observable collection that supports serialization of polymorphic items.
    /// This is useful where you have a list of different types of objects, and you want all finalized 
    /// classes in the same assembly to be implicitly supported for serialization.
    /// <para/>
    /// Note: Serialized type names must be unique across assemblies. If your types are in different 
    /// namespaces, your class names should distinguish themselves. 
    /// </summary>
    public class PolymorphicSerializableObservableCollection<T> : ObservableCollection<T>, IXmlSerializable
    {
        /// <summary>
        /// Stays null until ReadXml meets an element name with no matching type, so WriteXml has
        /// nothing extra to write for a collection that was never loaded.
        /// </summary>
        private List<string> _unknownXmlElements = null;

        /// <summary>
        /// If the file being loaded contains types that this collection doesn't know,
        /// they get stored here so they dont get lost when saving later.
        /// </summary>
        public List<string> UnknownXmlElements
        {
            get { return _unknownXmlElements; }
            set { _unknownXmlElements = value; }
        }

        public PolymorphicSerializableObservableCollection() : base() { }
        public PolymorphicSerializableObservableCollection(IEnumerable<T> collection) : base(collection) { }
        public PolymorphicSerializableObservableCollection(List<T> list) : base(list) { }

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // The flag must be read before ReadStartElement, which moves past the element; an
            // empty element such as <List/> has no end tag to consume.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                // Stops at the first non-element node, normally the parent's end tag; text between
                // items would also end the loop.
                while (reader.IsStartElement())
                {
                    // Find the right type to deserialize
                    Type type = FindModelType(reader.Name);
                    if (type == null)
                    {
                        if (UnknownXmlElements == null)
                            UnknownXmlElements = new List<string>();
                        // ReadOuterXml both captures the element and advances past it, so the loop
                        // cannot spin on an unknown element.
                        UnknownXmlElements.Add(reader.ReadOuterXml());
                    }
                    else
                    {
                        // Finally deserialize and add to the collection
                        XmlSerializer serializer = new XmlSerializer(type);
                        // The cast throws if the deserialized object is not a T, though
                        // FindModelType only yields types assignable to T.
                        T item = (T)serializer.Deserialize(reader);
                        base.Add(item);
                    }
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (T item in this)
            {
                // Items refused by ShouldSave are dropped from the output and will not come back
                // on the next load.
                if (ShouldSave(item))
                {
                    XmlSerializer serializer = new XmlSerializer(item.GetType());
                    serializer.Serialize(writer, item);
                }
            }
            // Unknown elements are written after all known items, so their position among the
            // items is not kept across a save.
            if (UnknownXmlElements != null)
            {
                foreach (string xmlElement in UnknownXmlElements)
                {
                    // WriteRaw writes the text unchecked; it relies on each string being a
                    // complete element captured by ReadOuterXml.
                    writer.WriteRaw(xmlElement);
                }
            }
        }

        /// <summary>
        /// You can override this method in derived classes to control whether child elements should be serialized.
        /// </summary>
        protected virtual bool ShouldSave(T element) { return true; }

        /// <summary>
        /// Static per closed generic type, so each T gets its own lookup; it is built once and
        /// never refreshed, so assemblies loaded after the first call are not searched.
        /// </summary>
        private static Dictionary<string, Type> _typeLookup = null;

        /// <summary>
        /// When deserializing, we need to match element names to the right type. 
        /// We search the type's assembly for appropriate types.
        /// </summary>
        public static Type FindModelType(string name)
        {
            if (_typeLookup == null)
            {
                string myAssembly = typeof(T).Assembly.FullName; // look within this assembly and the assemblies referencing it

                _typeLookup = new Dictionary<string, Type>();
                Type baseType = typeof(T);

                // Dynamic assemblies are skipped, and only the assembly defining T and those that
                // reference it directly are searched.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && (a.FullName == myAssembly || a.GetReferencedAssemblies().Any(b => b.FullName == myAssembly)));
                foreach (Assembly assembly in assemblies)
                {
                    // Only concrete types with a public parameterless constructor qualify, because
                    // XmlSerializer needs one to create the item.
                    foreach (Type type in assembly.GetTypes().Where(t => !t.IsInterface && !t.IsAbstract && baseType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
                    {
                        // Matched by short name only; when two assemblies define the same name,
                        // the first one enumerated wins and the other can never be loaded.
                        if (!_typeLookup.ContainsKey(type.Name))
                            _typeLookup[type.Name] = type;
                    }
                }
            }

            Type result = null;
            // An unknown name gives null, which makes ReadXml keep the raw element instead of
            // failing.
            if (!_typeLookup.TryGetValue(name, out result))
                return null;

            return result;
        }
    }
}
