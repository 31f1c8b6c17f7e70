/*
 * Converts between T and a string with XmlSerializer. MakeXML writes UTF-8 XML into a memory
 * stream, decodes it back into a string and trims leading whitespace. MakeClass encodes the string
 * as UTF-8 and deserialises it through a reader configured with DTD processing prohibited and no
 * external resolver.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Peltezo.Naturdata.Domain.Impl
{
    public class XMLize<T>
    {
        private string UTF8ByteArrayToString(byte[] characters)
        {
            var encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public string MakeXML(T data)
        {
            var memoryStream = new MemoryStream();
            var xs = new XmlSerializer(typeof(T));
            var xtw = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xs.Serialize(xtw, data);
            memoryStream = (MemoryStream)xtw.BaseStream;
            string xmlizedString = UTF8ByteArrayToString(memoryStream.ToArray()).TrimStart();
            return xmlizedString;
        }

        public T MakeClass(string xml)
        {
            var memoryStream = new MemoryStream(Encoding.GetEncoding("utf-8").GetBytes(xml));
            var xs = new XmlSerializer(typeof(T));
            // Prohibiting DTDs and setting the resolver to null stop the reader from processing
            // document type declarations or loading external resources.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(memoryStream, settings))
            {
                var obj = (T)xs.Deserialize(reader);
                return obj;
            }
        }
    }
}
