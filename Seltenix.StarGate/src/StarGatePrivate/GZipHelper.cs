using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Xml;
using System.IO.Compression;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// A packet is the xml gzipped, then base64 encoded, then placed in a CDATA section of
    /// &lt;xmlPacketRoot&gt;&lt;xmlPacket name="..."&gt;.
    /// </summary>
    public static class GZipHelper
    {
        /// <summary>
        /// Creates xml packet data from data of xml and compress to GZIP.
        /// use with packet that contain array of bytes.
        /// </summary>
        /// <param name="xmlSource">xml data source</param>
        /// <param name="packetType">data packet type</param>
        /// <returns>string of xml data that contain CDATA tag of compress data</returns>
        public static string XmlToGZip(string xmlSource, StarGateXmlSchema packetType)
        {
            SchemaVerify.VerifyXml(packetType, xmlSource, true);

            string packetName = packetType.ToString();

            // ASCII encoding turns every non-ASCII character into '?'. Since the decoder maps
            // bytes back one to one, only ASCII text survives the round trip unchanged.
            byte[] dataBuffer = System.Text.Encoding.ASCII.GetBytes(xmlSource);

            System.IO.MemoryStream msCompresion = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the gzip stream is closed.
            GZipStream gzipStream = new GZipStream(msCompresion, CompressionMode.Compress, true);

            gzipStream.Write(dataBuffer, 0, dataBuffer.Length);
            // Closing the gzip stream writes the last block and the gzip trailer. It must happen
            // before ToArray, or the data is incomplete.
            gzipStream.Close();
            msCompresion.Position = 0;
            
            string cdataBase64 = System.Convert.ToBase64String(msCompresion.ToArray());
            
            msCompresion.Close();

            msCompresion = new System.IO.MemoryStream();
            XmlTextWriter xtw = new System.Xml.XmlTextWriter(msCompresion, System.Text.Encoding.UTF8);
            xtw.WriteStartElement("xmlPacketRoot");
            xtw.WriteStartElement("xmlPacket");
            xtw.WriteAttributeString("name", packetName);
            // Base64 never contains "]]>", so the payload cannot end the CDATA section early.
            xtw.WriteCData(cdataBase64);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.Flush();

            msCompresion.Position = 0;
            System.IO.StreamReader reader = new System.IO.StreamReader(msCompresion);
            string returnString = reader.ReadToEnd();

            reader.Close();

            msCompresion.Close();
            xtw.Close();
            return returnString;
        }
        /// <summary>
        /// Read bytes from stream that compress by GZip.
        /// The order of array byte data same as order of data add in stream.
        /// </summary>
        /// <param name="stream">compress stream data</param>
        /// <returns>byte[]</returns>
        public static byte[] ReadAllBytesFromStream(Stream stream)
        {
            List<byte> bytes = new List<byte>();

            // Reads one byte at a time until ReadByte returns -1 at the end of the stream. An
            // empty stream gives an empty array.
            for (int i = stream.ReadByte(); i != -1; i = stream.ReadByte())
            {
                bytes.Add((byte)i);
            }

            return bytes.ToArray();
        }
        /// <summary>
        /// Convert of base 64 string to xml data string.
        /// each decompressed byte is converted to one character.
        /// </summary>
        /// <param name="dataOnBase64">string, full data base64 string</param>
        /// <returns>string, xml data</returns>
        public static string ConvertReturnToXmlData(string dataOnBase64)
        {
            byte[] decompressBytes = ConvertReturnToBytes(dataOnBase64);

            // Each byte becomes one char, so a two-byte UTF-8 sequence turns into two characters
            // rather than one.
            char[] xmlDataBytes = new char[decompressBytes.Length];

            for (int i = 0; i < xmlDataBytes.Length; i++)
            {
                xmlDataBytes[i] = (char)decompressBytes[i];
            }

            return new string(xmlDataBytes);
        }
        /// <summary>
        /// convert base64 data to array bytes data that decompress by GZip
        /// </summary>
        /// <param name="dataOnBase64">string, data on base64</param>
        /// <returns>array of bytes data</returns>
        public static Byte[] ConvertReturnToBytes(string dataOnBase64)
        {
            // Invalid base64 throws FormatException here. Corrupt gzip data throws when it is read
            // below.
            Byte[] compressByte = System.Convert.FromBase64String(dataOnBase64);
            System.IO.MemoryStream msGZipInput = new System.IO.MemoryStream(compressByte);
            msGZipInput.Position = 0;
            // Without leaveOpen, closing gzipStream also closes msGZipInput.
            GZipStream gzipStream = new GZipStream(msGZipInput, CompressionMode.Decompress);
            Byte[] decompressBytes = ReadAllBytesFromStream(gzipStream);
            gzipStream.Close();
            return decompressBytes;
        }
        /// <summary>
        /// creates xml packet data from data of xml, and compress to GZIP.
        ///
        /// for tester only
        /// </summary>
        /// <param name="xmlSource">xml data source</param>
        /// <returns>string of GZip string that base on 64</returns>
        public static string XmlToGZipTester(string xmlSource)
        {
            // Produces the same base64 payload as XmlToGZip, but without the schema check or the
            // xmlPacket wrapper.
            byte[] dataBuffer = System.Text.Encoding.ASCII.GetBytes(xmlSource);

            System.IO.MemoryStream msCompresion = new MemoryStream();
            GZipStream gzipStream = new GZipStream(msCompresion, CompressionMode.Compress, true);

            gzipStream.Write(dataBuffer, 0, dataBuffer.Length);
            gzipStream.Close();
            msCompresion.Position = 0;

            string returnString = System.Convert.ToBase64String(msCompresion.ToArray());

            msCompresion.Close();

            return returnString;
        }
    }
}
