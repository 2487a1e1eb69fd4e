/*
 * Round-trips a SerializableDictionary of string to Guid through XmlSerializer and checks that
 * every key and value comes back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.ComponentModel;
using Xunit;

namespace Meltavex.Tests.ComponentModel
{
    public class SerializableDictionaryTests
    {
        [Fact]
        public void SerializableDictionaryKeepsItsEntriesThroughXml()
        {
            var map = new SerializableDictionary<string, Guid> { { "MG", Guid.NewGuid() }, { "CT", Guid.NewGuid() } };
            var serializer = new XmlSerializer(typeof(SerializableDictionary<string, Guid>));
            var writer = new StringWriter();
            serializer.Serialize(writer, map);

            var back = (SerializableDictionary<string, Guid>)serializer.Deserialize(new StringReader(writer.ToString()));

            // Sorted by key so that the check does not depend on the order of entries after
            // deserialization. KeyValuePair compares key and value.
            Assert.Equal(map.OrderBy(p => p.Key), back.OrderBy(p => p.Key));
        }
    }
}
