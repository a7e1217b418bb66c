/*
 * Lets a generic Dictionary round-trip through XmlSerializer. WriteXml writes one item element per
 * pair, with key and value inside, each through an XmlSerializer made for its type; ReadXml reads
 * the same layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Stardrive_RalreVex.Mods
{
    /// <summary>
    /// A dictionary that writes itself as XML: one item element a pair, key and value each
    /// serialized by type. Called on a fresh writer it writes its own root element.
    /// </summary>
    public class GremlinSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            reader.MoveToContent();
            // An empty container such as <dictionary/> has no end tag, so after stepping past it
            // there is nothing more to read.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                return;
            // Items are read until the next content node is not an element, which is the
            // container's end tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Unlike Add, the indexer lets a repeated key overwrite the earlier value instead
                // of throwing.
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // WriteState.Start means nothing has been written yet, so a standalone dictionary
            // needs its own root. When XmlSerializer calls WriteXml, it has already opened the
            // enclosing element.
            bool ownRoot = writer.WriteState == WriteState.Start;
            if (ownRoot)
                writer.WriteStartElement("dictionary");
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (ownRoot)
                writer.WriteEndElement();
        }
    }
}
