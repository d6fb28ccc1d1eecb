// Stand-in for the company's "Surveyor" server, for local runs and tests only.
// Protocol: POST /Handshake, /Upload, /Download?guid=..&debugInfo=..,
// body = GZipHelper.XmlToGZip packet, answer = <webServiceReturn errorLevel="..">[<xmlPacketRoot>..]</webServiceReturn>.
// Usage: mono out/SurveyorServer.exe <port> <dataFolder>
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace Seltenix.Stubs.SurveyorServer
{
    internal static class Program
    {
        private static string dataFolder;

        private static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SurveyorServer.exe <port> <dataFolder>");
                return 2;
            }
            dataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(dataFolder);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Log("SurveyorServer stand-in listening on http://127.0.0.1:" + port + "/ data=" + dataFolder);

            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try { Handle(ctx); }
                catch (Exception ex) { Log("ERROR " + ex.GetType().Name + ": " + ex.Message); }
                finally { try { ctx.Response.Close(); } catch (Exception) { } }
            }
        }

        private static void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            string guid = req.QueryString["guid"] ?? "";
            string body;
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                body = r.ReadToEnd();

            string packetName = "-", done, level, answerPacket = null;
            try
            {
                XmlElement packet = LoadXml(body).SelectSingleNode("/xmlPacketRoot/xmlPacket") as XmlElement;
                if (req.HttpMethod != "POST" || packet == null) throw new InvalidDataException("no xmlPacket");
                packetName = packet.GetAttribute("name");
                XmlDocument inner = LoadXml(GZipToText(packet.InnerText));

                if (path == "/Upload" && packetName == "registerUser")
                    level = RegisterUser((XmlElement)inner.SelectSingleNode("/registerUserRoot/registerUser"), out done);
                else if (path == "/Upload" && packetName == "Outbox")
                    level = StoreOutbox(inner, guid, out done);
                else if ((path == "/Handshake" || path == "/Download") && packetName == "patch")
                    level = FindPatch((XmlElement)inner.SelectSingleNode("/patchRoot/patch"), path == "/Download", out answerPacket, out done);
                else
                {
                    level = "ServiceException";
                    done = "unknown packet/path";
                }
            }
            catch (Exception ex)
            {
                level = "ServiceException";
                done = "cannot unpack: " + ex.GetType().Name + ": " + ex.Message.Replace('\n', ' ').Replace('\r', ' ');
            }

            string answer = "<webServiceReturn errorLevel=\"" + level + "\">" + (answerPacket ?? "") + "</webServiceReturn>";
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            Log(req.HttpMethod + " " + path + " guid=" + guid + " packet=" + packetName + " -> " + done + " -> " + level);
        }

        // registerUser: users.txt, one line per user: userName \t hashedPassword \t community \t guid
        private static string RegisterUser(XmlElement user, out string done)
        {
            if (user == null) throw new InvalidDataException("no registerUser element");
            string name = Clean(user.GetAttribute("userName")), hash = Clean(user.GetAttribute("hashedPassword"));
            if (name.Length == 0) throw new InvalidDataException("empty userName");
            string line = name + "\t" + hash + "\t" + Clean(user.GetAttribute("community")) + "\t" + Clean(user.GetAttribute("guid"));

            string file = Path.Combine(dataFolder, "users.txt");
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToList() : new List<string>();
            int index = lines.FindIndex(l => l.Split('\t')[0] == name);
            if (index >= 0 && lines[index].Split('\t')[1] != hash)
            {
                done = "user '" + name + "' exists with another hash";
                return "ServiceException";
            }
            if (index >= 0) lines[index] = line; else lines.Add(line);
            File.WriteAllLines(file, lines);
            done = (index >= 0 ? "updated" : "stored") + " user '" + name + "' in users.txt";
            return "Success";
        }

        // Outbox: outbox-<guid>.txt, one line per payload: bufferName \t payload xml
        private static string StoreOutbox(XmlDocument inner, string guid, out string done)
        {
            if (inner.DocumentElement == null || inner.DocumentElement.Name != "uploadOutboxRoot")
                throw new InvalidDataException("no uploadOutboxRoot");
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach (XmlElement buffer in inner.DocumentElement.SelectNodes("uploadOutbox"))
                foreach (XmlNode node in buffer.ChildNodes)
                {
                    if (!(node is XmlCDataSection)) continue;
                    string payload = StripBom(Encoding.UTF8.GetString(Convert.FromBase64String(node.Value)));
                    sb.Append(Clean(buffer.GetAttribute("name"))).Append('\t').Append(Clean(payload)).Append('\n');
                    count++;
                }
            string file = "outbox-" + SafeName(guid) + ".txt";
            File.AppendAllText(Path.Combine(dataFolder, file), sb.ToString());
            done = "appended " + count + " payload(s) to " + file;
            return "Success";
        }

        // patch: newest <dataFolder>/patches/<productName>-<version>.msi|.msp above the client's version.
        private static string FindPatch(XmlElement patch, bool download, out string answerPacket, out string done)
        {
            answerPacket = null;
            if (patch == null) throw new InvalidDataException("no patch element");
            string product = patch.GetAttribute("productName");
            Version clientVersion = new Version(patch.GetAttribute("version"));
            string patches = Path.Combine(dataFolder, "patches");
            string bestFile = null;
            Version best = clientVersion;
            if (product.Length > 0 && Directory.Exists(patches))
                foreach (string file in Directory.GetFiles(patches))
                {
                    string fileName = Path.GetFileName(file), ext = Path.GetExtension(fileName).ToLowerInvariant();
                    Version v;
                    if ((ext == ".msi" || ext == ".msp")
                        && fileName.StartsWith(product + "-", StringComparison.OrdinalIgnoreCase)
                        && Version.TryParse(Path.GetFileNameWithoutExtension(fileName).Substring(product.Length + 1), out v)
                        && v > best)
                    {
                        best = v;
                        bestFile = file;
                    }
                }
            if (bestFile == null)
            {
                done = product + " " + clientVersion + " is current";
                return "Success";
            }
            done = product + " " + clientVersion + " < " + best + " (" + Path.GetFileName(bestFile) + ")";
            if (download)
            {
                string xml = "<patchRoot><patch fileName=\"" + System.Security.SecurityElement.Escape(Path.GetFileName(bestFile))
                    + "\"><![CDATA[" + Convert.ToBase64String(GZip(File.ReadAllBytes(bestFile))) + "]]></patch></patchRoot>";
                answerPacket = "<xmlPacketRoot><xmlPacket name=\"patch\"><![CDATA["
                    + Convert.ToBase64String(GZip(Encoding.ASCII.GetBytes(xml))) + "]]></xmlPacket></xmlPacketRoot>";
                done += ", sent patch";
            }
            return "VersionConflict";
        }

        private static XmlDocument LoadXml(string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(StripBom(text));
            return doc;
        }

        // Inverse of GZipHelper.XmlToGZip: base64 -> gunzip -> one char per byte (as ConvertReturnToXmlData).
        private static string GZipToText(string base64)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(Convert.FromBase64String(base64.Trim())), CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                gz.CopyTo(ms);
                return new string(ms.ToArray().Select(b => (char)b).ToArray());
            }
        }

        private static byte[] GZip(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                gz.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        // A BOM may survive as U+FEFF, as "?" (ASCII) or as "ï»¿" (byte per char): drop anything before the first '<'.
        private static string StripBom(string s)
        {
            int i = s.IndexOf('<');
            return i > 0 && s.Substring(0, i).All(c => "\uFEFF?\u00EF\u00BB\u00BF \t\r\n".IndexOf(c) >= 0) ? s.Substring(i) : s;
        }

        private static string Clean(string s) { return (s ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '); }

        private static string SafeName(string s)
        {
            string safe = new string((s ?? "").Where(c => char.IsLetterOrDigit(c) || c == '-' || c == '_').ToArray());
            return safe.Length > 0 ? safe : "unknown";
        }

        private static void Log(string line)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
            Console.Out.Flush();
        }
    }
}
