/*
 * Keeps named queues of binary payloads on disk as XML files in the system temp directory and
 * reads them back for upload. Enqueue stores each payload as a Base64 CDATA "payload" element
 * under a "payloadRoot" element. Depending on the action, it replaces the file, appends to it, or
 * removes its first entry. PeekBuffer decodes every payload without removing any. Both are
 * synchronized on the class, so they never interleave with each other, while GetBuffers and
 * UploadBuffer take no lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    ///     Provides methods for buffering records and uploading them.
    /// </summary>
    public static class Upload 
    {
        #region Members

        /// <summary>
        /// Names of buffers written successfully during this process, without duplicates, in
        /// first-write order; not rebuilt from files already on disk.
        /// </summary>
        private static List<String> bufferNames = new List<string>();
        /// <summary>
        /// Every buffer path is this directory plus the name plus ".xml"; GetTempPath ends in a
        /// separator, so the name is joined directly.
        /// </summary>
        private static String targetDir = Path.GetTempPath();

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.Synchronized)]   // one reader or writer of the buffer files at a time, see Network.UploadOutbox
        public static void Enqueue(String bufferName, WriteAction writeAction, Byte[] payload)
        {
            // Rejected before the try, so this is the one failure not wrapped in
            // AppendBufferException.
            if (writeAction == WriteAction.None)
            {
                throw new ArgumentException("None action is not permit.");
            }
            
            FileStream fs = null;
            XmlTextWriter xtw = null; 
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                if (writeAction == WriteAction.Overwrite)
                {
                    try
                    {
                        // FileMode.Create truncates an existing buffer, so all earlier payloads
                        // are lost; a failure here is wrapped twice, since the outer catch wraps
                        // OverwriteBufferException again.
                        fs = new FileStream(targetDir + bufferName + ".xml", FileMode.Create, FileAccess.Write);
                    }
                    catch (Exception ex)
                    {
                        throw new OverwriteBufferException("Can not create buffer xml  file to overwrite, name \"" + bufferName + "\",\n" , ex);
                    }

                    xtw = new XmlTextWriter(fs, Encoding.UTF8);
                    xtw.WriteStartElement("payloadRoot");
                    // Write a node.
                    xtw.WriteStartElement("payload");
                    // Base64 keeps arbitrary bytes valid inside CDATA; for example bytes 1, 2, 3
                    // become "AQID".
                    xtw.WriteCData(Convert.ToBase64String(payload));
                    xtw.WriteEndElement();

                    xtw.WriteEndElement();
                    xtw.Flush();
                }
                else if (writeAction == WriteAction.Append || writeAction == WriteAction.Enqueue)
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    try
                    {
                        // If the file is missing or not parsable XML, doc stays empty, so after
                        // the catch DocumentElement is null and the else branch rewrites the file
                        // with only this payload.
                        doc.Load(targetDir + bufferName + ".xml");
                    }
                    catch (FileNotFoundException)
                    {
                        // This empty root is overwritten right after by the FileMode.Create write
                        // in the else branch below.
                        xtw = new XmlTextWriter(targetDir + bufferName + ".xml", Encoding.UTF8);
                        try
                        {
                            xtw.WriteStartElement("payloadRoot");
                            xtw.WriteEndElement();
                            xtw.Flush();
                        }
                        catch (Exception e)
                        {
                            throw new AppendBufferException("Can't write to enqueue buffer by append.\n" +
                                        "xml exception:\n " + e.Message + "\n\n" + e.Message, e);
                        }
                        finally
                        {
                            xtw.Close();
                        }
                    }
                    catch (XmlException)
                    {
                        xtw = new XmlTextWriter(targetDir + bufferName + ".xml", Encoding.UTF8);
                        try
                        {
                            xtw.WriteStartElement("payloadRoot");
                            xtw.WriteEndElement();
                            xtw.Flush();
                        }
                        catch (Exception e)
                        {
                            throw new AppendBufferException("Can't write to enqueue buffer by append.\n" +
                                        "xml exception:\n " + e.Message + "\n\n" + e.Message, e);
                        }
                        finally
                        {
                            xtw.Close();
                        }
                    }

                    // A well-formed file whose root has another name is also replaced rather than
                    // appended to.
                    if (doc.DocumentElement != null && doc.DocumentElement.Name == "payloadRoot")
                    {
                        root = doc.DocumentElement;
                        XmlElement eleOfCdata = doc.CreateElement("payload");
                        eleOfCdata.AppendChild(doc.CreateCDataSection(Convert.ToBase64String(payload)));
                        root.AppendChild(eleOfCdata);
                        // Save rewrites the whole file, so each append costs time in proportion to
                        // the buffer's size.
                        doc.Save(targetDir + bufferName + ".xml");
                    }
                    else
                    {
                        fs = new FileStream(targetDir + bufferName + ".xml", FileMode.Create, FileAccess.Write);
                        xtw = new XmlTextWriter(fs, Encoding.UTF8);
                        xtw.WriteStartElement("payloadRoot");
                        // Write a node.
                        xtw.WriteStartElement("payload");
                        xtw.WriteCData(Convert.ToBase64String(payload));
                        xtw.WriteEndElement();

                        xtw.WriteEndElement();
                        xtw.Flush();
                    }

                }
                else if (writeAction == WriteAction.EnqueueDropLast)
                {
                    doc = new XmlDocument();
                    doc.Load(targetDir + bufferName + ".xml");
                    // Removes the root's first child, which in an appended buffer is the oldest
                    // payload; a missing file makes Load throw, which the outer catch turns into
                    // AppendBufferException.
                    doc.DocumentElement.RemoveChild(doc.DocumentElement.FirstChild);
                    doc.Save(targetDir + bufferName + ".xml");
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the nested AppendBufferException and
                // OverwriteBufferException, arrives wrapped in this one, and the name below is
                // then not recorded.
                throw new AppendBufferException("Can't write to enqueue buffer.\n" +
                    "exception:\n " , ex);
            }
            finally
            {
                if (xtw != null)
                    xtw.Close();

                if (fs != null)
                    fs.Close();
            }

            // Ordinal, case-sensitive comparison, so names differing only in case are listed as
            // separate buffers.
            int index = bufferNames.FindIndex(delegate(String name)
            {
                if (bufferName.Equals(name))
                    return true;
                else
                    return false;
            });

            if (index == -1)
                bufferNames.Add(bufferName);
        }

        
        /// <summary>
        /// Peeks the XML buffer <paramref name="bufferName"></paramref>, 
        /// reads the bytes.
        /// </summary>
        /// <param name="bufferName">To determine which XML buffer is readed</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static List<Byte[]> PeekBuffer(String bufferName)
        {
            List<Byte[]> payloads = new List<Byte[]>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(targetDir + bufferName + ".xml");
            }
            catch (Exception)
            {
                // A missing or malformed buffer reads as an empty list rather than failing.
                return payloads;
            }

            XmlNodeList nodes;

            try
            {
                // GetElementsByTagName searches the whole tree in document order, so appended
                // payloads come back oldest first; the file itself is left unchanged.
                nodes = doc.GetElementsByTagName("payload");
                foreach (XmlNode node in nodes)
                {
                    payloads.Add(Convert.FromBase64String(node.InnerText));
                }
            }
            catch (Exception ex)
            {
                // Raised when an element's text is not valid Base64, discarding any payloads
                // already decoded.
                throw new FormatException("Error occurs while reading and string data from file to memory",
                    ex);
            }

            return payloads;
        }

        public static List<String> GetBuffers()
        {
            // Returns the field itself rather than a copy, and without the lock used by Enqueue,
            // so callers see later additions.
            return bufferNames;
        }

        /// <summary>
        /// Uploads the buffered records through the web service.
        /// </summary>
        /// <param name="xmlPacket">The string that contains the xml data.</param>
        public static WebServiceReturnValue UploadBuffer(String xmlPacket, DebugInfos debugInfo)
        {
            // Sends the packet as given; the buffer files are neither read nor cleared here.
            return WebService.Invoke.Upload(xmlPacket, debugInfo);
        }

        

        #endregion

    }
}
