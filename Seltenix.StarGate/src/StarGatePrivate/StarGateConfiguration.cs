using System;
using System.Text.RegularExpressions;
using Seltenix.StarGate.StarGatePrivate.WebService;
using Microsoft.Win32;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// StarGateConfiguration is a public class that describes
    /// methods to set and get StarGate variables, such as the
    /// server URL, buffer size, the current product name,
    /// version and registered user.
    /// </summary>
    public static class StarGateConfiguration
    {
        /// <summary>
        /// Holds the current patch used for messaging.
        /// </summary>
        private static PatchInfo currentVersion;

        /// <summary>
        /// Holds the user name used for messaging.
        /// </summary>
        private static string userName;

        /// <summary>
        /// Holds the password used for messaging.
        /// </summary>
        private static string password;

        /// <summary>
        /// Holds a unique GUID identifying the machine GUIDgenerated once at startup then saved in Registry and assigned in a static var at all other times to avoid Registry read/write.
        /// </summary>
        private static Guid guid;

        /// <summary>
        /// Holds the community used for messaging.
        /// </summary>
        private static string community;

        /// <summary>
        /// Gets the GUID identifying this machine, reading it from the
        /// registry or creating and storing a new one if none exists.
        /// </summary>
        public static Guid ClientGuid
        {
            get
            {
                // Guid.Empty marks "not yet loaded"; after the first successful call the registry
                // is not touched again for the life of the process.
                if( guid == Guid.Empty )
                {
                    #region Get a handle to the registry key

                    // Opened read-only first; it is reopened with write access only when a new
                    // value must be stored. Access under LocalMachine needs matching rights, and a
                    // denied access throws from here.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Seltenix\PowerManager" ) ;

                    if( key != null )    // Key already exists
                    {
                        object o = key.GetValue( "GUID" ) ;
                        key.Close() ;

                        // A value that is present but is not a valid Guid string makes the Guid
                        // constructor throw FormatException; it is not replaced.
                        if( o != null && o.ToString() != string.Empty )
                        {
                            guid = new Guid( o.ToString() ) ;

                            return guid ;
                        }
                        else    // Value does not exist or is emptry string, so create it and assign a new Guid value to it
                        {
                            // Reopened writable because the handle above was read-only and is
                            // already closed.
                            key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Seltenix\PowerManager", true ) ;
                        }
                    }
                    else    // Key needs created
                    {
                        key = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Seltenix\PowerManager" ) ;
                    }

                    #endregion

                    #region Write a new Guid to Registry

                    // Reached when the key or the value is missing or empty. The value is written
                    // before it is cached, so later runs of the process reuse the same Guid.
                    Guid g = Guid.NewGuid() ;   // Create a new Guid value
                    key.SetValue("GUID", g.ToString());     // Write it to the registry
                    // Flush writes the value to the registry store before the handle is closed.
                    key.Flush() ;
                    key.Close() ;

                    guid = g ;  // Assign it to the return value

                    return guid ;

                    #endregion
                }
                return guid ;
            }
        }

        /// <summary>
        /// Holds an internal var variable that keeps
        /// track whether or not the Configuration was set
        /// before an internal method was called.
        /// </summary>
        private static bool _isConfigurationSet = false;

        /// <summary>
        /// Holds the server url default value.
        /// Default Server name is now surveyor
        /// </summary>
        private static string serverUrl = "https://surveyor.example";

        /// <summary>
        /// Holds the minimum buffer value allowed
        /// 10KB in Megabyte measurement (0.01 MB)
        /// </summary>
        public static float MinimumBufferValue = 0.01f;

        /// <summary>
        /// Holds the maximum buffer value allowed
        /// 100 TB in Megabyte measurement (100 000 000.00 MB)
        /// </summary>
        public static float MaximumBufferValue = 100000000f;

        /// <summary>
        /// Holds the current buffer value for
        /// float input = MegaBytes (1024 KB)
        /// </summary>
        private static float BufferSizeMB = 20.0f;

        /// <summary>
        /// Public accessor for the bufferSize private var
        /// </summary>
        public static float BufferSize
        {
            get
            {
                return StarGateConfiguration.BufferSizeMB;
            }
        }


        /// <summary>
        /// Internal method to check
        /// the status of the configuration
        /// before calling further methods
        /// that need these set first.
        /// </summary>
        public static void CheckConfigurationSet()
        {
            if (!_isConfigurationSet)
            {
                throw new InvalidStarGateConfigurationException("Configuration is not complete or called before");
            }
        }

        /// <summary>
        /// Sets the configuration information.
        /// </summary>
        /// <param name="serverUrl">Server URL information.</param>
        /// <param name="bufferSizeMB">Buffer size in megabytes.</param>
        /// <param name="currentVersion">Information on the product
        /// name and current product version.</param>
        /// <exception cref="InvalidStarGateConfigurationException">
        /// Thrown if the Url is not a valid Url following a regular expression.
        /// </exception>
        public static void SetConfiguration(string serverUrl, float bufferSizeMB, PatchInfo currentVersion)
        {
            // The URL is set first, so an invalid URL throws before anything else changes. A valid
            // URL followed by a bad buffer size leaves the new URL in place and the flag
            // unchanged.
            StarGateConfiguration.ServerUrl = serverUrl;

            // Inclusive at the low end and exclusive at the top: 0.01 is accepted, 100000000 is
            // rejected.
            if (bufferSizeMB < StarGateConfiguration.MinimumBufferValue)
            {
                throw new ArgumentException("BufferSize argument should be more than or equal to 0.01f MB (10KB)");
            }
            else if (bufferSizeMB >= StarGateConfiguration.MaximumBufferValue)
            {
                throw new ArgumentException("BufferSize argument should be less than 100,000,000f (100,000,000 MB)");
            }
            else
            {
                StarGateConfiguration.BufferSizeMB = bufferSizeMB;
            }

            StarGateConfiguration.currentVersion = currentVersion;

            // Set last, so the flag becomes true only after every value has passed its check.
            _isConfigurationSet = true;
        }


        /// <summary>
        /// Gets the current StarGate configuration values.
        /// </summary>
        /// <param name="serverUrl">Server URL information.</param>
        /// <param name="bufferSizeMB">Buffer size in megabytes.</param>
        /// <param name="currentVersion">Information on the product
        /// name and current product version.</param>
        public static void GetConfiguration(out string serverUrl,
                                            out float bufferSizeMB,
                                            out PatchInfo currentVersion)
        {
            // Throws until SetConfiguration has succeeded once, even though serverUrl and
            // BufferSizeMB carry defaults.
            CheckConfigurationSet();

            serverUrl = StarGateConfiguration.serverUrl;
            bufferSizeMB = StarGateConfiguration.BufferSizeMB;
            currentVersion = StarGateConfiguration.currentVersion;
        }

        /// <summary>
        /// Gets the registered user information
        /// and allows those values to be passed back
        /// as out parameters.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="hashedPassword"></param>
        /// <param name="guid"></param>
        public static void GetRegisteredUser(out string userName,
                                                out string hashedPassword,
                                                out string community,
                                                out Guid guid)
        {
            // The ini file is read only while the cached user name or password is empty. Once both
            // are filled, the cached values are returned without another read. Each read replaces
            // all three values.
            if (string.IsNullOrEmpty(StarGateConfiguration.userName) || string.IsNullOrEmpty(password))
            {
                try
                {
                    IniFile ini = new IniFile();
                    StarGateConfiguration.userName = ini.ReadValue("UserInfo", "userName");
                    password = ini.ReadValue("UserInfo", "password");
                    StarGateConfiguration.community = ini.ReadValue("UserInfo", "communityName");
                }
                catch (System.IO.IOException ex)
                {
                    // Appends to Source and rethrows the same IOException, so callers can still
                    // catch it as IOException.
                    ex.Source += " ... Additional : this error occur while reading the UserInfo.ini file";
                    throw ex;
                }

            }

            userName = StarGateConfiguration.userName;
            hashedPassword = password;
            community = StarGateConfiguration.community;
            guid = StarGateConfiguration.ClientGuid;

            // Blank values become null. A blank community is allowed, but a blank user name or
            // password ends in RegisterUserException after every out value has been assigned.
            bool shouldWeThrowException = false;
            if (string.IsNullOrEmpty(userName))
            {
                userName = null;
                shouldWeThrowException = true;
            }

            if (string.IsNullOrEmpty(hashedPassword))
            {
                hashedPassword = null;
                shouldWeThrowException = true;
            }

            if (string.IsNullOrEmpty(community))
            {
                community = null;
            }

            if (shouldWeThrowException)
            {
                throw new RegisterUserException("Either username or password were blank, was .RegisterUser() called first?");
            }
        }


        public static void GetRegisteredUser(out string userName,
                                        out string password,
                                        out Guid guid)
        {
            //added another overload so that there is backwards compatability
            //since a community name is now returned from the method
            //existing calls to GetRegisteredUser must still succeed without community
            string community = null;
            // The community value is read and then discarded; this overload throws the same
            // exceptions as the four-argument one.
            GetRegisteredUser(out userName, out password, out community, out guid);
        }

        /// <summary>
        /// Handshake with the server to ensure this client is up to date with the latest updates
        /// </summary>
        /// <param name="debugInfo">Debug Information set to pass to the server and for error reporting</param>
        /// <exception cref="MalformedXmlPacketException">
        /// Thrown if a message format is incorrect and unable to be parsed
        /// </exception>>
        /// <exception cref="StarGateException">
        /// Thrown if a problem at the message level occurs, and a response was unable to parse
        /// </exception>>
        /// <exception cref="StarGateWebServicesException">
        /// Thrown if an error occured while attempting to send the download request
        /// </exception>>
        /// <returns>
        /// A Web Service Return value containing a status and any data returned
        /// </returns>
        public static WebServiceReturnValue HandshakeServer(DebugInfos debugInfo)
        {
            return WebService.Invoke.Handshake(debugInfo);
        }

        /// <summary>
        /// Private method to set the URL after
        /// being checked to follow the regular
        /// expression defined for URL validation.
        /// </summary>
        /// <param name="url">Server url to verify.</param>
        /// <exception cref="InvalidStarGateUrlExpressionException">
        /// Thrown if the Url is not a valid Url following a regular expression.
        /// </exception>
        private static void SetServerUrl(string url)
        {
            const string STR_RegularExpressionURL = @"^(ht|f)tp(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\,\'\/\\\+&amp;%\$#_]*)?$";

            Regex expression = new Regex(STR_RegularExpressionURL);

            // Checked before IsMatch, which would otherwise throw ArgumentNullException instead of
            // the StarGate exception.
            if (url == null)
            {
                throw new InvalidStarGateUrlExpressionException("Url is null!");
            }

            // On a failed match the previous URL stays in effect.
            if (expression.IsMatch(url))
            {
                StarGateConfiguration.serverUrl = url;
            }
            else
            {
                throw new InvalidStarGateUrlExpressionException("Url doesn't validate through expression-checking");
            }
        }


        /// <summary>
        /// Accessor property for the server URL.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                return StarGateConfiguration.serverUrl;
            }
            set
            {
                // Every assignment, including the one from SetConfiguration, goes through the
                // expression check.
                SetServerUrl(value);
            }
        }

        /// <summary>
        ///  Sets the buffer size in MB overriding any previously set
        /// </summary>
        public static void SetBufferSizeMB(int inSize)
        {
            // Assigns the whole-number size directly; the range checks in SetConfiguration are not
            // applied here.
            StarGateConfiguration.BufferSizeMB = inSize;
        }

        /// <summary>
        /// Registers the current user with the local StarGate config object.
        /// Also sends the Xml creation and sends the Xml + array bytes to
        /// the server to be verified.
        /// </summary>
        /// <param name="userName">User name to save to StarGateConfig and send in Soap message to server</param>
        /// <param name="password">Password to save to StarGateConfig and send in Soap message to server</param>
        /// <param name="guid">Unique GUID for this machine that identifies it on the server</param>
        /// <param name="community">Community messages are part of</param>
        /// <param name="debugInfo">Debug Information set to pass to the server and for error reporting</param>
        /// <returns>Returns the Web Service Return value.</returns>
        /// <exception cref="CompressionException">
        /// Thrown if the message failed to compress correctly
        /// </exception>
        /// <exception cref="StarGateWebServicesException">
        /// Thrown if an error occured while attempting to send the download request
        /// </exception>>
        /// <exception cref="StarGateException">
        /// Thrown if an error occured while creating the register user packet
        /// </exception>>
        public static WebServiceReturnValue RegisterUser(string userName, string password, string guid, string community, DebugInfos debugInfo)
        {
            string dataToUpload = null;

            System.IO.MemoryStream msUpload = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter xtwUpload = new System.Xml.XmlTextWriter(msUpload, System.Text.Encoding.UTF8);
            System.IO.StreamReader reader = null;

            try
            {
                xtwUpload.WriteStartElement("registerUserRoot");

                xtwUpload.WriteStartElement("registerUser");

                xtwUpload.WriteAttributeString("userName", userName);
                xtwUpload.WriteAttributeString("hashedPassword", password);
                xtwUpload.WriteAttributeString("community", community);
                xtwUpload.WriteAttributeString("guid", guid);
                xtwUpload.WriteEndElement();

                xtwUpload.WriteEndElement();

                // The writer buffers its output, so Flush must come before the stream is read.
                xtwUpload.Flush();

                reader = new System.IO.StreamReader(msUpload);
                // The reader reads nothing until ReadToEnd, so creating it before this reset is
                // harmless; without the reset ReadToEnd would start at the end and return an empty
                // string.
                msUpload.Position = 0;

                string dataFromUpload = reader.ReadToEnd();

                try
                {
                    dataToUpload = GZipHelper.XmlToGZip(dataFromUpload, StarGateXmlSchema.registerUser);
                }
                catch (Exception ex)
                {
                    throw new CompressionException(@"Call to XmlToGZip failed,
 ", ex);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the CompressionException above, reaches the caller as a
                // plain Exception with the original as InnerException.
                throw new Exception("Register user packet creation raised an error", ex);
            }
            finally
            {
                if (xtwUpload != null)
                {
                    // Closing the writer also closes msUpload; MemoryStream accepts the second
                    // Close below.
                    xtwUpload.Close();
                }
                if (msUpload != null)
                {
                    msUpload.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // Reached only when the packet was built; a build failure throws before any network
            // call.
            return WebService.Invoke.Upload(dataToUpload, debugInfo);

        }

    }
}
