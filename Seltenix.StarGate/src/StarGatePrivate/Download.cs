using System;
using System.Text;
using System.IO;
using System.Xml;
using Seltenix.StarGate;
using Seltenix.StarGate.StarGatePrivate.WebService;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// Supports an API that downloads a patch file and validates it,
    /// used internally by the API for software update
    ///
    /// quick process diagram
    /// 1) First the xml packet of XmlPatchInfo is create.The xml packet is compressed by GZip class.
    /// 2) Send request to the server to get xml packet of file patching.
    /// 3) The return data from server is xml packet of patching data and the compression of file patching binary data.
    /// 4) The class that support function to decrpessed and save data to local.
    /// </summary>
    public static class Download
    {
        /// <summary>
        /// 1) First the xml packet of XmlPatchInfo is create.The xml packet is compress by GZip class.
        /// 2) Send request to the server to get xml packet of file patching.
        /// 3) The return data from server is xml packet of patching data and the compression of file patching binary data.
        /// 4) The class that support function to decrpessed and save data to local.
        /// </summary>
        /// <param name="productName">Name of the product</param>
        /// <param name="productVersion">Current product version</param>
        /// <param name="downloadPath">Location to download patch files to</param>
        /// <param name="debugInfo">Debug Information set to pass to the server and for error reporting</param>
        /// <returns>A Web Service Return value containing a status and any data returned</returns>
        public static WebServiceReturnValue DownloadPatch(string productName, string productVersion, string downloadPath, DebugInfos debugInfo)
        {
            // Each stage wraps its failure in its own exception type, so callers can tell request
            // building, compression, transfer and file writing apart. The original exception is
            // kept as the inner one.
            string stringXmlPacketPatchInfo = null;
            try
            {
                stringXmlPacketPatchInfo = GetStringXmlPatchInfo(productName, productVersion);
            }
            catch (Exception ex)
            {
                throw new XmlPacketCreationException(@"Can't create dowload patch information that is xml data of xml packet data for upload to server.,
 " + ex.Message, ex);
            }

            string gZipOutput = null;
            try
            {
                gZipOutput = GZipHelper.XmlToGZip(stringXmlPacketPatchInfo, StarGateXmlSchema.patch);
            }
            catch (Exception ex)
            {
                throw new CompressionException(@"Can't compress dowload patch information that is xml data of xml packet data for upload to server.,
 " + ex.Message, ex);
            }

            WebServiceReturnValue result = Invoke.Download(gZipOutput, debugInfo);

            // Only a VersionConflict result carries a patch. Every other level is returned
            // unchanged without touching the disk.
            if (result.ErrorLevel == WebServiceErrorLevel.VersionConflict)
            {
                if (result.OutputXml == null)
                {
                    throw new StarGateWebServicesException("Download success but xml output return from server is null.");
                }

                // Both values are compared as exact strings, so "True" fails.
                if (!(result.ParsedData["HasOutput"] == "true") || !(result.ParsedData["name"] == "patch"))
                {
                    throw new XmlValidationException("Xml output from download patch do not right format!");
                }

                string stringXMLOutput = null;
                string localPath = null;
                bool dataPatchIsExist;
                byte[] outputPatchData = null;

                try
                {
                    // Decompress to get xml output .
                    stringXMLOutput = GZipHelper.ConvertReturnToXmlData(result.ParsedData["CDATA"]);
                    // The schema check runs first, so the XPath lookups below work on a known
                    // shape. An invalid packet throws XmlValidationException.
                    SchemaVerify.VerifyXml(StarGateXmlSchema.patch, stringXMLOutput, true);

                    // This is the CDATA text of the patch element, i.e. the base64 of the gzipped
                    // patch, which is decoded at the else branch.
                    localPath = GetXMLOutputFile(stringXMLOutput);   // Get data file path location in xml file.
                    // GetFileName strips any directories from the server-supplied name, so
                    // "..\\a\\p.msp" becomes "p.msp". No separator is added, so downloadPath must
                    // already end with one, as in "C:\\Updates\\" + "p.msp".
                    downloadPath = downloadPath + Path.GetFileName(GetXMLOutputFileName(stringXMLOutput)); // Assign download path to result, kept inside the download folder.
                    result.ParsedData.Add("downloadedFilePath", downloadPath);

                    dataPatchIsExist = File.Exists(downloadPath);    // Result of check data patch file in local.

                    // A file that is already present and valid is reused without decoding. A wrong
                    // extension makes ValidatePatch throw here, outside the catches below, before
                    // anything is written.
                    if (dataPatchIsExist == true && PatchUtils.ValidatePatch(downloadPath))
                    {
                        return result;
                    }
                    else
                    {// Decompress data patching
                        outputPatchData = GZipHelper.ConvertReturnToBytes(localPath);
                    }

                }
                catch (ArgumentNullException ex)
                {
                    // Raised when an expected value is null, for example no CDATA text to decode.
                    throw new XmlValidationException("Don't have file data from server , " + ex.Message, ex);
                }
                catch (FormatException ex)
                {
                    // Raised by Convert.FromBase64String when the payload is not valid base64.
                    throw new DecompressionException(" Can not decompress data file from server . , " + ex.Message, ex);
                }
                catch (InvalidOperationException ex)
                {
                    throw new DecompressionException("Can not decompress data file from server . , " + ex.Message, ex);
                }
                catch (XmlValidationException ex)
                {
                    throw new XmlValidationException(ex.Message);
                }
                // Create patching data to data path
                BinaryWriter writer = null;
                try
                {
                    // FileMode.Create truncates an existing file, so a present but invalid patch
                    // is overwritten.
                    writer = new BinaryWriter(File.Open(downloadPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite));
                    writer.Write(outputPatchData);
                }
                catch (Exception ex)
                {
                    throw new FileCreationException(@"Can't create file patch in location """ + downloadPath + @""".
" + ex.Message, ex);
                }
                finally
                {
                    // The writer is closed before validation so that ValidatePatch can open the
                    // file.
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }

                // Verify file patch
                if (!PatchUtils.ValidatePatch(downloadPath))
                {
                    throw new StarGateException("Patch file: " + downloadPath + " did not pass validation");
                }
            }
            // "downloadedFilePath" is added to ParsedData only on the VersionConflict path.
            return result;
        }

        /// <summary>
        /// Get structure string of xml patch info by combine Productname and ProductVersion
        /// </summary>
        /// <param name="productName">Productname of software that download</param>
        /// <param name="productVersion">Version number of software that download</param>
        /// <returns>string , that contain strucure of xml packet patch info</returns>
        private static string GetStringXmlPatchInfo(string productName, string productVersion)
        {
            // Produces <patchRoot><patch productName="..." version="..."/></patchRoot>. The writer
            // escapes the attribute values.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(ms, System.Text.Encoding.UTF8);

            xtw.WriteStartElement("patchRoot");
            xtw.WriteStartElement("patch");
            xtw.WriteAttributeString("productName", productName);
            xtw.WriteAttributeString("version", productVersion);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            // Flush pushes the buffered output into ms. Without it the reader could get a
            // truncated document.
            xtw.Flush();

            ms.Position = 0;
            // StreamReader drops the UTF-8 byte order mark that the writer emits, so the string
            // begins at "<".
            System.IO.StreamReader reader = new System.IO.StreamReader(ms);
            string xmlPatchInfo = reader.ReadToEnd();

            xtw.Close();
            ms.Close();
            reader.Dispose();

            return xmlPatchInfo;
        }

        /// <summary>
        /// Get output patch file that data contain in CDATA section
        /// </summary>
        /// <param name="xmlData">string of xml data</param>
        /// <returns>string tag that referent to data in payload</returns>
        private static string GetXMLOutputFile(string xmlData)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xmlData);
            string x_path_of_CDATA = @"/child::patchRoot/child::patch/child::text()";

            System.Xml.XmlNode node = doc.SelectSingleNode(x_path_of_CDATA);
            
            //if a null node was returned thow internal code exception
            if (node == null)
            {
                throw new XmlValidationException("Can not get CDATA from xml output patch!.");
            }

            // The first text child must be a CDATA section. A plain text node makes this cast
            // throw InvalidCastException, which the caller does not wrap.
            System.Xml.XmlCDataSection textNode = (XmlCDataSection)node;

            return textNode.Value;
        }

        /// <summary>
        /// Get name by get attribute in attribute :fileName in xmlData
        /// </summary>
        /// <param name="xmlDatapatch">string of xml data</param>
        /// <returns>string, that contain name for data patching</returns>
        private static string GetXMLOutputFileName(string xmlDatapatch)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xmlDatapatch);
            string x_path_of_fileName_attribute = @"/child::patchRoot/child::patch/attribute::fileName";

            System.Xml.XmlNode node = doc.SelectSingleNode(x_path_of_fileName_attribute);
            
            //if a null node was returned thow internal code exception
            if (node == null)
            {
                throw new XmlValidationException("Can not get file name from xml output patch!.");
            }
            
            System.Xml.XmlAttribute attr = (XmlAttribute)node;

            return attr.Value;
        }
    }
}
