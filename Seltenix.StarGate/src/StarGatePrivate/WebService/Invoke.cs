/*
 * Calls the server's web service over HTTP. Each public method ends in Call, which posts an xml
 * packet as UTF-8 to ServerUrl plus the method name, adding the client GUID and debug set to the
 * query string. Call then reads the webServiceReturn answer into a WebServiceReturnValue.
 * Handshake builds its own packet from the configured product name and version and compresses it
 * with GZipHelper.XmlToGZip. Upload and Download send the packet they are given without changing
 * it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Seltenix.StarGate.StarGatePrivate.WebService
{
    /// <summary>
    /// Client of the Surveyor server's web service at StarGateConfiguration.ServerUrl:
    /// each call posts an xml packet and reads back a webServiceReturn answer.
    /// </summary>
    public static class Invoke
    {
        /// <summary>
        /// Asks the server whether a newer version of the configured product exists.
        /// </summary>
        public static WebServiceReturnValue Handshake(DebugInfos debugInfo)
        {
            string serverUrl;
            float bufferSizeMB;
            PatchInfo currentVersion;
            // Only currentVersion is read afterwards. It supplies the product name and version for
            // the packet.
            StarGateConfiguration.GetConfiguration(out serverUrl, out bufferSizeMB, out currentVersion);

            // This writes <patchRoot><patch productName=".." version=".."/></patchRoot>. There is
            // no xml declaration, because WriteStartDocument is never called.
            StringWriter patchInfo = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(patchInfo);
            xtw.WriteStartElement("patchRoot");
            xtw.WriteStartElement("patch");
            xtw.WriteAttributeString("productName", currentVersion.ProductName);
            xtw.WriteAttributeString("version", currentVersion.ProductVersion);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            // Close flushes the writer into patchInfo. Without it, ToString below could return
            // incomplete xml.
            xtw.Close();

            return Call("Handshake", GZipHelper.XmlToGZip(patchInfo.ToString(), StarGateXmlSchema.patch), debugInfo);
        }

        /// <summary>
        /// Uploads a packet (registered user or outbox) to the server.
        /// </summary>
        public static WebServiceReturnValue Upload(string xmlPacket, DebugInfos debugInfo)
        {
            return Call("Upload", xmlPacket, debugInfo);
        }

        /// <summary>
        /// Requests a patch packet from the server.
        /// </summary>
        public static WebServiceReturnValue Download(string xmlPacket, DebugInfos debugInfo)
        {
            return Call("Download", xmlPacket, debugInfo);
        }

        private static WebServiceReturnValue Call(string method, string xmlPacket, DebugInfos debugInfo)
        {
            // Trimming the slash avoids a double slash. For example, a ServerUrl ending in "svc/"
            // gives "…svc/Handshake?guid=<ClientGuid>&debugInfo=ALL", where the enum's name
            // becomes the debugInfo text. The values are appended as they are, without URL
            // encoding.
            string url = StarGateConfiguration.ServerUrl.TrimEnd('/') + "/" + method +
                         "?guid=" + StarGateConfiguration.ClientGuid + "&debugInfo=" + debugInfo;
            string answer;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes(xmlPacket);
                // The request stream must be disposed before GetResponse, so that the full body is
                // sent first.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
                // The answer is always decoded as UTF-8, whatever charset the response declares.
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                // Closing the error response frees its connection before the exception is
                // rethrown.
                if (ex.Response != null)
                    ex.Response.Close();
                // Only WebException is wrapped. Failures while parsing the answer below, such as
                // an XmlException or an ArgumentException from Enum.Parse, reach the caller as
                // they are.
                throw new StarGateWebServicesException("Call to " + url + " failed: " + ex.Message, ex);
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(answer);
            WebServiceReturnValue result = new WebServiceReturnValue();
            // The match is case-sensitive. For example, "VersionConflict" parses,
            // "versionconflict" throws, and a missing attribute, read as an empty string, also
            // throws.
            result.ErrorLevel = (WebServiceErrorLevel)Enum.Parse(typeof(WebServiceErrorLevel),
                                                                 doc.DocumentElement.GetAttribute("errorLevel"));
            // The path is relative to the root, so it finds
            // webServiceReturn/xmlPacketRoot/xmlPacket.
            XmlElement packet = (XmlElement)doc.DocumentElement.SelectSingleNode("xmlPacketRoot/xmlPacket");
            // "HasOutput" is always present, as the text "true" or "false", so callers can test
            // for it before looking up "name" or "CDATA".
            result.ParsedData.Add("HasOutput", packet != null ? "true" : "false");
            if (packet != null)
            {
                // OutputXml keeps the whole xmlPacketRoot element, wrapper included, not only the
                // packet.
                result.OutputXml = packet.ParentNode.OuterXml;
                result.ParsedData.Add("name", packet.GetAttribute("name"));
                // InnerText gives the CDATA content without its markers, for example the base64
                // text of a compressed packet.
                result.ParsedData.Add("CDATA", packet.InnerText);
            }
            return result;
        }
    }
}
