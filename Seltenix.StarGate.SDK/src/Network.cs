using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Permissions;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.StarGate.SDK
{
    /// <summary>
    /// Names of Buffers.
    /// </summary>
    public enum BufferName
    {
        /// <summary>
        /// None has no buffer file and is skipped when the outbox is built.
        /// </summary>
        None,
        DeviceInventory,
        PowerState,
        PolicyChoice,
        ApplicationInfo
    }

    /// <summary>
    /// Class to give access to Networking functions inside StarGate API.
    /// </summary>
    public sealed class Network
    {


        /// <summary>
        /// prevent instance of this class.
        /// </summary>
        private Network() { }



        /// <summary>
        /// Adds the device inventory in the buffer of type device inventory.
        /// </summary>
        /// <param name="deviceClass">The device class.</param>
        /// <param name="type">The type.</param>
        /// <param name="manufacturer">The manufacturer.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="suggestedPower">The suggested power.</param>
        /// <param name="driverVersion">The driver version.</param>
        /// <param name="location">The location.</param>
        public static void EnqueueDeviceInventory(string deviceClass, string type,
                                                        string manufacturer, string instance,
                                                        int suggestedPower, string driverVersion,
                                                        string location) {
            //validation assertions
            AssertHelper.NotDefault<string>(deviceClass, type, manufacturer, instance, driverVersion,
                                            location);
            // Like all AssertHelper checks, this does not reject input in release builds.
            AssertHelper.Check(suggestedPower >= 0);

            // Use a memory stream as the underlying stream to the XmlWriter.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

            // Write the device inventory parameters to the xml stream.
            try {
                xmlWriter.WriteStartElement("payload");
                xmlWriter.WriteAttributeString("deviceClass", deviceClass);
                xmlWriter.WriteAttributeString("type", type);
                xmlWriter.WriteAttributeString("manufacturer", manufacturer);
                xmlWriter.WriteAttributeString("instance", instance);
                xmlWriter.WriteAttributeString("suggestedPower", suggestedPower.ToString());
                xmlWriter.WriteAttributeString("driverVersion", driverVersion);
                xmlWriter.WriteAttributeString("location", location);
                xmlWriter.WriteEndElement();

                // Transfer the xml to a byte array.
                xmlWriter.Flush();
                byte[] packet = memoryStream.ToArray();

                // The size test counts the stored payloads plus this packet against
                // StarGateConfiguration.BufferSize.
                if (IsBufferOverMaximum(BufferName.DeviceInventory, packet.Length) == true)
                {
                    Upload.Enqueue(BufferName.DeviceInventory.ToString(), WriteAction.EnqueueDropLast, packet);
                }
                // Enqueue the device inventory data.
                Upload.Enqueue(BufferName.DeviceInventory.ToString(), WriteAction.Enqueue, packet);
                
            }
            catch (BufferSizeException) {
                // A full buffer keeps its own exception type. Any other failure is wrapped in
                // EnqueueException.
                throw;
            }
            catch (Exception ex) {
                throw new EnqueueException("Error in enqeue device inventory", ex);
            }
            finally {
                // Close the xml and memory stream.
                xmlWriter.Close();
                // Closing the writer also closes the memory stream, and closing it a second time
                // does nothing.
                memoryStream.Close();
            }
        }
        /// <summary>
        /// Adds the power state transition in the buffer of type power state.
        /// </summary>
        /// <param name="stateName">Name of the state.</param>
        /// <param name="startDate">The transition date.</param>
        public static void EnqueuePowerStateTransition(string stateName, DateTime startDate) {
            //validation assertions
            AssertHelper.NotNullOrEmpty(stateName);
            AssertHelper.NotDefault(startDate);
            // CompareTo ignores DateTime.Kind, so a UTC startDate is compared as if it were local
            // time.
            AssertHelper.Check(DateTime.Now.CompareTo(startDate) >= 0);

            // Use a memory stream as the underlying stream to the XmlWriter.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

            // Write the power state transition parameters to the xml stream.
            try {
                xmlWriter.WriteStartElement("payload");
                xmlWriter.WriteAttributeString("stateName", stateName);
                // Unspecified or local times are shifted to UTC, then written with the current
                // culture's short date and time patterns, which usually drop seconds. For example,
                // 15:30:45 at UTC+2 is written as 13:30.
                xmlWriter.WriteAttributeString("startDate", startDate.ToUniversalTime().ToShortDateString() + " " + startDate.ToUniversalTime().ToShortTimeString());
                xmlWriter.WriteEndElement();

                // Transfer the xml to a byte array.
                xmlWriter.Flush();
                byte[] packet = memoryStream.ToArray();

                if (IsBufferOverMaximum(BufferName.PowerState, packet.Length) == true)
                {
                    Upload.Enqueue(BufferName.PowerState.ToString(), WriteAction.EnqueueDropLast, packet);
                }

                // Enqueue the power state data.
                Upload.Enqueue(BufferName.PowerState.ToString(), WriteAction.Enqueue, packet);
            }
            catch (BufferSizeException) {
                throw;
            }
            catch (Exception) {
                throw new EnqueueException("Error in enqeue power state transition");
            }
            finally {
                // Close the xml and memory stream.
                xmlWriter.Close();
                memoryStream.Close();
            }
        }
        /// <summary>
        /// Adds the user policy choice in the buffer of type user policy choice.
        /// </summary>
        /// <param name="policyName">Name of the policy.</param>
        /// <param name="policyValue">The policy value.</param>
        public static void EnqueueUserPolicyChoice(string policyName, string policyValue) {
            //validation assertions
            AssertHelper.NotNullOrEmpty(policyName, policyValue);

            // Use a memory stream as the underlying stream to the XmlWriter.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

            // Write the policy choice parameters to the xml stream.
            try {
                xmlWriter.WriteStartElement("payload");
                xmlWriter.WriteAttributeString("policyName", policyName);
                xmlWriter.WriteAttributeString("policyValue", policyValue);
                xmlWriter.WriteEndElement();

                // Transfer the xml to a byte array.
                xmlWriter.Flush();
                byte[] packet = memoryStream.ToArray();

                if (IsBufferOverMaximum(BufferName.PolicyChoice, packet.Length) == true)
                {
                    Upload.Enqueue(BufferName.PolicyChoice.ToString(), WriteAction.EnqueueDropLast, packet);
                }


                // Enqueue the policy choice data.
                Upload.Enqueue(BufferName.PolicyChoice.ToString(), WriteAction.Enqueue, packet);
            }
            catch (BufferSizeException) {
                throw;
            }
            catch (Exception) {
                throw new EnqueueException("Error in enqeue user policy choice");
            }
            finally {
                // Close the xml and memory stream.
                xmlWriter.Close();
                memoryStream.Close();
            }
        }

        /// <summary>
        /// Enqueues the application info.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="applicationVersion">The application version.</param>
        /// <param name="applicationDetails">The application details.</param>
        public static void EnqueueApplicationInfo(string applicationName, string applicationVersion,
                                                    string applicationDetails) {
            //validation assertions
            AssertHelper.NotDefault<string>(applicationDetails);
            AssertHelper.NotNullOrEmpty(applicationName, applicationVersion);

            // Use a memory stream as the underlying stream to the XmlWriter.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

            // Write the application info parameters to the xml stream.
            try {
                xmlWriter.WriteStartElement("payload");
                xmlWriter.WriteAttributeString("name", applicationName);
                xmlWriter.WriteAttributeString("version", applicationVersion);
                xmlWriter.WriteAttributeString("details", applicationDetails);
                xmlWriter.WriteEndElement();

                // Transfer the xml to a byte array.
                xmlWriter.Flush();
                byte[] packet = memoryStream.ToArray();


                if (IsBufferOverMaximum(BufferName.ApplicationInfo, packet.Length) == true)
                {
                    Upload.Enqueue(BufferName.ApplicationInfo.ToString(), WriteAction.EnqueueDropLast, packet);
                }

                // Enqueue the application info data.
                Upload.Enqueue(BufferName.ApplicationInfo.ToString(), WriteAction.Enqueue, packet);
            }
            catch (BufferSizeException) {
                throw;
            }
            catch (Exception ex) {
                throw new EnqueueException("Error in enqeue user policy choice", ex);
            }
            finally {
                // Close the xml and memory stream.
                xmlWriter.Close();
                memoryStream.Close();
            }
        }


        /// <summary>
        /// Returns true when the stored payloads plus the new one would exceed the configured size
        /// in MB.
        /// </summary>
        static private bool IsBufferOverMaximum(BufferName bufferName, int sizeOfAddingPayload)
        {
            int bufferSize = 0;

            // GetTempPath ends with a directory separator, so plain concatenation yields a valid
            // file path.
            if (File.Exists(enqueuedInformationPath + bufferName.ToString() + ".xml") == false)
            {
                // no buffer buil
                return false;
            }
            List<byte[]> buffer = Upload.PeekBuffer(bufferName.ToString());
            // With no stored payloads the answer is false, so a first packet is never reported as
            // too large, however big it is.
            if (buffer.Count == 0)
            {
                // empty builder
                return false;
            }


            foreach (byte[] payload in buffer)
            {
                // Each stored payload is counted with 25 extra bytes of overhead.
                bufferSize += payload.Length + 25;
            }


            int totalBufferSize = bufferSize + sizeOfAddingPayload;

            // One MB here is 1,000,000 bytes. For example, three stored 100-byte payloads plus a
            // new 200-byte packet give 3 × 125 + 200 = 575 bytes, or 0.000575 MB.
            if ((float)totalBufferSize / 1000000 > StarGateConfiguration.BufferSize)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Uploads the outbox.
        /// </summary>
        /// <param name="debugInfo">The debug infos.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>
        public static AsyncOutput<WebServiceReturnValue> UploadOutbox(DebugInfos debugInfo) {
            // With a count of 1 the call is attempted once, with no retry.
            return UploadOutbox(debugInfo, 1);
        }
        /// <summary>
        /// Uploads the outbox.
        /// </summary>
        /// <param name="debugInfo">The debug infos.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>
        public static AsyncOutput<WebServiceReturnValue> UploadOutbox(DebugInfos debugInfo, int retryCount) {
            //validation assertions
            AssertHelper.Check(retryCount >= 0);
            AssertHelper.Check(retryCount < Int32.MaxValue / 2);
            bool isHavePayload = false;
            //convert payload to xml
            string bufferData = null;
            Array bufferNames = Enum.GetValues(typeof(BufferName));
            // Records the base64 form of exactly the payloads sent. Only those are removed after
            // the upload, so payloads enqueued later stay in the buffer files.
            SortedDictionary<BufferName, List<String>> listToDeleteEachBufferType = new SortedDictionary<BufferName, List<String>>();

            // Iterate through the different buffers and write the individual buffers to
            // to the outbox upload file.
            if (Directory.Exists(enqueuedInformationPath))
            {
                // Use a memory stream as the underlying stream to the XmlWriter.
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                StreamReader reader = null;
                try
                {
                    // Write the uploadOutbox payload root element.
                    xmlWriter.WriteStartElement("uploadOutboxRoot");

                    foreach (BufferName bufferName in bufferNames)
                    {
                        if (bufferName != BufferName.None &&
                            File.Exists(enqueuedInformationPath + bufferName.ToString() + ".xml"))
                        {
                            List<byte[]> list = Upload.PeekBuffer(bufferName.ToString());
                            if (list.Count != 0)
                            {
                                listToDeleteEachBufferType.Add(bufferName, new List<string>());
                                isHavePayload = true;
                                xmlWriter.WriteStartElement("uploadOutbox");
                                xmlWriter.WriteAttributeString("name", bufferName.ToString());
                                foreach (byte[] payload in list)
                                {
                                    AssertHelper.Check(payload.Length > 0);
                                    string base64Payload = Convert.ToBase64String(payload);
                                    AssertHelper.NotNullOrEmpty(base64Payload);
                                    listToDeleteEachBufferType[bufferName].Add(base64Payload);
                                    // The base64 alphabet cannot contain "]]>", so a payload can
                                    // never end its CDATA section early.
                                    xmlWriter.WriteCData(base64Payload);
                                }
                                xmlWriter.WriteEndElement();
                            }
                        }
                    }
                    xmlWriter.WriteEndElement();

                    // Transfer the xml to a byte array.
                    xmlWriter.Flush();
                    // The writer is flushed first, then the stream is rewound, so the reader sees
                    // the whole document from the start.
                    memoryStream.Position = 0;

                    reader = new StreamReader(memoryStream);
                    bufferData = reader.ReadToEnd();

                }
                catch (FormatException ex)
                {
                    throw new FormatException("Error while reading data from payload file", ex);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Close the writer, reader and memory stream.
                    xmlWriter.Close();
                    memoryStream.Close();
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }

            
            AsyncOutput<WebServiceReturnValue> toReturn = new AsyncOutput<WebServiceReturnValue>();
            // The outbox snapshot above is taken on the caller's thread. The upload and the
            // pruning of buffer files run on the worker thread.
            AsynchronousExecution(delegate
				{
					if (isHavePayload == true) {
						toReturn.OutputData = Upload.UploadBuffer(GZipHelper.XmlToGZip(bufferData, StarGateXmlSchema.Outbox), debugInfo);
					} else {
						toReturn.OutputData = new WebServiceReturnValue();
						toReturn.OutputData.ErrorLevel = WebServiceErrorLevel.Success;
					}

					// Sent payloads are pruned on Success and also on ServiceException. Any other
					// error level leaves the buffer files unchanged, so the same payloads are sent
					// in the next upload.
					if (toReturn.OutputData.ErrorLevel == WebServiceErrorLevel.Success ||
						toReturn.OutputData.ErrorLevel == WebServiceErrorLevel.ServiceException) {
						if (isHavePayload == true) {
							Stream stream = null;
							XmlDocument xmlDocument = new XmlDocument();
							// With no resolver, loading a buffer file does not fetch external DTDs
							// or entities.
							xmlDocument.XmlResolver = null;
							XmlNode documentElement = null;

							// Open the buffer files
							try {
								// Upload.Enqueue and PeekBuffer take the same lock, so nothing enqueued meanwhile is lost when a file is saved.
								lock (typeof(Upload))
								foreach (BufferName bufferName in bufferNames) {
									if (bufferName != BufferName.None &&
										File.Exists(enqueuedInformationPath + bufferName.ToString() + ".xml")) {
										stream = File.Open(enqueuedInformationPath + bufferName.ToString() + ".xml",
																FileMode.OpenOrCreate,
																FileAccess.ReadWrite);
										// One XmlDocument is reused for every buffer. Load
										// replaces its previous content.
										xmlDocument.Load(stream);
										stream.Close();

										// Buffers that were empty at snapshot time have no entry
										// here and are not rewritten.
										if(listToDeleteEachBufferType.ContainsKey(bufferName) == true) {
											// Remove the uploaded payload from the buffer file
											foreach (string payload in listToDeleteEachBufferType[bufferName]) {
												documentElement = xmlDocument.DocumentElement;
												// Find the payload.
												foreach (XmlNode childNode in documentElement) {
													if (childNode.InnerText == payload) {
														// The payload is found, so remove it.
														documentElement.RemoveChild(childNode);
													}
												}
											}
											xmlDocument.Save(enqueuedInformationPath + bufferName.ToString() + ".xml");
										}
									}
								}
							} catch (Exception) {
								// This replaces the original exception. It is not a
								// StarGateWebServicesException, so it is not retried and ends up
								// recorded as ClientException, overriding the upload's error
								// level.
								throw new Exception("Error while removing uploaded payload from data files or running xml process");
							} finally {
								if (stream != null) {
									stream.Close();
								}
							}
						}
					}
				}, retryCount, toReturn);
        

            //Verifying toReturn is not default.
            AssertHelper.NotDefault<AsyncOutput<WebServiceReturnValue>>(toReturn);
            //return
            return toReturn;
        }




        /// <summary>
        /// Queries the server for updates.
        /// </summary>
        /// <param name="debugInfo">The debug infos.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>
        public static AsyncOutput<WebServiceReturnValue> QueryServer(DebugInfos debugInfo) {
            // One attempt, no retry.
            return QueryServer(debugInfo, 1);
        }
        /// <summary>
        /// Queries the server for updates.
        /// </summary>
        /// <param name="debugInfo">The debug infos.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>
        public static AsyncOutput<WebServiceReturnValue> QueryServer(DebugInfos debugInfo, int retryCount) {
            //validation assertions
            AssertHelper.Check(retryCount >= 0);
            AssertHelper.Check(retryCount < Int32.MaxValue / 2);
            
            AsyncOutput<WebServiceReturnValue> toReturn = new AsyncOutput<WebServiceReturnValue>();
            AsynchronousExecution(delegate {
                toReturn.OutputData = StarGateConfiguration.HandshakeServer(debugInfo);
            }, retryCount, toReturn);
            AssertHelper.NotDefault<AsyncOutput<WebServiceReturnValue>>(toReturn);
            return toReturn;
        }

        /// <summary>
        /// Downloads the patch.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="productVersion">The product version.</param>
        /// <param name="downloadPath">The download path.</param>
        /// <param name="debugInfo">The debug infos.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around 
        /// outputs: Thread of execution, results of WebServiceReturnValue of 
        /// calling Service and path to downloaded patch.</returns>
        public static AsyncOutput<WebServiceReturnValue> DownloadPatch(string productName, 
                                                                        string productVersion, 
                                                                        string downloadPath,
                                                                        DebugInfos debugInfo) {
            // One attempt, no retry.
            return DownloadPatch(productName, productVersion, downloadPath, debugInfo, 1);
        }
        /// <summary>
        /// Downloads the patch.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="productVersion">The product version.</param>
        /// <param name="downloadPath">The download path.</param>
        /// <param name="debugInfo">The debug infos.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around 
        /// outputs: Thread of execution, results of WebServiceReturnValue of 
        /// calling Service and path to downloaded patch.</returns>
        public static AsyncOutput<WebServiceReturnValue> DownloadPatch(string productName,
                                                                        string productVersion, 
                                                                        string downloadPath,
                                                                        DebugInfos debugInfo,
                                                                        int retryCount) {
            //validation assertions
            AssertHelper.NotNullOrEmpty(productName, productVersion, downloadPath);
            AssertHelper.Check(retryCount >= 0);
            AssertHelper.Check(retryCount < Int32.MaxValue / 2);

            AsyncOutput<WebServiceReturnValue> toReturn = new AsyncOutput<WebServiceReturnValue>();

            AsynchronousExecution(delegate {
                toReturn.OutputData = Download.DownloadPatch(productName, productVersion,
                                                    downloadPath, debugInfo);
            }, retryCount, toReturn);

            AssertHelper.NotDefault<AsyncOutput<WebServiceReturnValue>>(toReturn);
            return toReturn;
        }

        /// <summary>
        /// Runs the patch.
        /// </summary>
        /// <param name="patchPath">The patch path.</param>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted=true)]
        public static void RunPatch(string patchPath) {
            AssertHelper.NotNullOrEmpty(patchPath);
            // GetFullPath resolves against the current working directory, not the folder holding
            // this assembly.
            string patchHelperPath = Path.GetFullPath(
                "Seltenix.StarGate.PatchHelper.exe");
            AssertHelper.NotNullOrEmpty(patchHelperPath);
            if (File.Exists(patchPath) == false) {
                throw new StarGatePatchFileNotFoundException("File " + patchPath + " not found");
            }
            if (File.Exists(patchHelperPath) == false) {
                throw new StarGatePatchHelperFileNotFoundException(
                    "PatchHelper File " + patchHelperPath + " not found");
            }
            // The patch is validated before anything is launched. A file that fails validation is
            // never passed to the helper.
            if (PatchUtils.ValidatePatch(patchPath) == false) {
                throw new StarGateException("Patch file: " + patchPath + " did not pass validation");
            }
            // Disposing only releases the Process handle. The helper keeps running, and RunPatch
            // does not wait for it.
            using (System.Diagnostics.Process process = new System.Diagnostics.Process()) {
                try {
                    process.StartInfo.FileName = Path.GetFullPath(patchHelperPath);
                    // Arguments are the quoted full patch path, this process's id, and the quoted
                    // full path of this process's name. ProcessName has no extension, and that
                    // path is also resolved against the working directory.
                    process.StartInfo.Arguments = "\"" + Path.GetFullPath(patchPath) + "\" " +
                                                   System.Diagnostics.Process.GetCurrentProcess().Id +
                                                   " \"" + Path.GetFullPath(System.Diagnostics.Process.GetCurrentProcess().ProcessName) + "\"";
                    process.Start();
                }
                catch (PlatformNotSupportedException ex) {
                    // Cannot use resource call in constructor.
                    throw new StarGateCallProcessException("This platform does not support this process [HelperPatch.exe] ", ex);
                }
                catch (InvalidOperationException ex) {
                    throw new StarGateCallProcessException("This process [HelperPatch.exe] isn't able to invoke  ", ex);
                }
            }
        }


        /// <summary>
        /// Registers a new user for networking.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="communityName">Name of the community.</param>
        /// <param name="debugInfo">The debug infos.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>
        /// <exception cref="NullException">Exception thrown when userName is null or empty</exception>
        /// <exception cref="NullException">Exception thrown when Password is null or empty</exception>
        public static AsyncOutput<WebServiceReturnValue> RegisterUser(string userName, string password,
                                                                        string communityName,
                                                                        DebugInfos debugInfo) {
            // One attempt, no retry.
            return RegisterUser(userName, password, communityName, debugInfo, 1);
        }

		/// <summary>
		/// Registers a new user for networking.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		/// <param name="communityName">Name of the community.</param>
		/// <param name="debugInfo">The debug infos.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <returns>Returns AsyncOutput which act as a wrapper around outputs: Thread 
        /// of execution and outputs of WebServiceReturnValue of calling Service.</returns>    
		public static AsyncOutput<WebServiceReturnValue> RegisterUser(string userName, string password, 
		                                                                string communityName, 
		                                                                DebugInfos debugInfo,
		                                                                int retryCount) {
			//Validate insert
			AssertHelper.NotDefault<string>(userName, password);
			AssertHelper.Check(retryCount >= 0);
			AssertHelper.Check(retryCount <= Int32.MaxValue / 2);
			//Checking for empty or null strings.
			if (String.IsNullOrEmpty(userName)) {
				string errorMsg = "Username ";
				if (String.IsNullOrEmpty(password)) {
					errorMsg += "and password can not be null or empty.";
				} else {
					errorMsg += "can not be null or empty.";
				}
				throw new NullException(errorMsg);
			}
			if (String.IsNullOrEmpty(password)) {
				throw new NullException("Password can not be null or empty.");
			}
			//Getting unique guid for this PC
			Guid guid = StarGateConfiguration.ClientGuid;
			AssertHelper.NotDefault<Guid>(guid);
			//This will hash the password using MD5.
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// Encoding.ASCII turns each non-ASCII character into '?', so such characters all add
			// the same byte to the hash.
			byte[] passwordChars = System.Text.Encoding.ASCII.GetBytes(password);
			passwordChars = md5.ComputeHash(passwordChars);
			string hashedPassword = "";
			for (int i = 0; i < passwordChars.Length; i++) {
				// The 16-byte digest becomes 32 lowercase hex characters. For example, byte 0x0A
				// becomes "0a".
				hashedPassword += passwordChars[i].ToString("x2").ToLower();
			}
			AssertHelper.NotNullOrEmpty(hashedPassword);
			//call the static function to register the user but 
			//in asynchronous way.
			AsyncOutput<WebServiceReturnValue> toReturn = new AsyncOutput<WebServiceReturnValue>();
			AsynchronousExecution(delegate {
				toReturn.OutputData = StarGateConfiguration.RegisterUser(userName,
				                                                         hashedPassword, guid.ToString(),
				                                                         communityName, debugInfo);
				// Credentials are written to the ini file only after the server reports Success.
				if (toReturn.OutputData.ErrorLevel == WebServiceErrorLevel.Success) {
					//Set the credentials for future use.
					try {
						IniFile file = new IniFile();
						file.ReadValue("userInfo", "userName");
						file.WriteValue("userInfo", "userName", userName);
						file.WriteValue("userInfo", "password", hashedPassword);
						file.WriteValue("userInfo", "communityName", communityName);
					}catch (IOException) {
						// This exception leaves the worker thread's delegate and is recorded in
						// toReturn as ClientException.
						throw new RegisterUserException("UserInfo.ini file is read only");
					}
				}
			}, retryCount, toReturn);
			//Verifying toReturn is not default.
			AssertHelper.NotDefault<AsyncOutput<WebServiceReturnValue>>(toReturn);
			//return
			return toReturn;
		}



        /// <summary>
        /// Gets the registered user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="passwordHash">The password hash.</param>
        /// <param name="communityName">Name of the community.</param>
        /// <param name="clientGuid">The client GUID.</param>
        public static void GetRegisteredUser(out string userName, out string passwordHash,
                                        out string communityName, out Guid clientGuid) {
            // Results are checked only by debug assertions. A release build returns whatever the
            // configuration holds.
            StarGateConfiguration.GetRegisteredUser(out userName, out passwordHash,
                                                    out communityName, out clientGuid);
            AssertHelper.NotNullOrEmpty(userName, passwordHash);
            AssertHelper.NotDefault<Guid>(clientGuid);
            AssertHelper.NotDefault<String>(communityName);
        }
        
        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="serverUrl">The server URL.</param>
        /// <param name="bufferSizeMB">The buffer size MB.</param>
        /// <param name="currentVersion">The current version.</param>
		public static void SetConfiguration(string serverUrl, float bufferSizeMB, PatchInfo currentVersion) {
            //validation assertions
            AssertHelper.NotNullOrEmpty(serverUrl);
			// The buffer size is in MB and must lie between the configured minimum and maximum.
			AssertHelper.Check(bufferSizeMB >= StarGateConfiguration.MinimumBufferValue);
			AssertHelper.Check(bufferSizeMB <= StarGateConfiguration.MaximumBufferValue);
            AssertHelper.NotDefault(currentVersion);
            AssertHelper.NotNullOrEmpty(currentVersion.ProductName);
            AssertHelper.NotNullOrEmpty(currentVersion.ProductVersion);
            AssertHelper.NotNullOrEmpty(currentVersion.FilePath);
            //Set the config
            StarGateConfiguration.SetConfiguration(serverUrl, bufferSizeMB, currentVersion);
        }

        /// <summary>
        /// Returns the configuration.
        /// </summary>
        /// <param name="serverUrl">url of server to return</param>
        /// <param name="bufferSizeMB">size of buffer to return</param>
        /// <param name="currentVersion">last version patched to return</param>
		public static void GetConfiguration(out string serverUrl, out float bufferSizeMB, 
                                            out PatchInfo currentVersion) {
            StarGateConfiguration.GetConfiguration(out serverUrl, out bufferSizeMB, out currentVersion);
            AssertHelper.NotNullOrEmpty(serverUrl);
			AssertHelper.Check(bufferSizeMB >= StarGateConfiguration.MinimumBufferValue);
			AssertHelper.Check(bufferSizeMB <= StarGateConfiguration.MaximumBufferValue);
            AssertHelper.NotDefault(currentVersion);
            AssertHelper.NotNullOrEmpty(currentVersion.ProductName);
            AssertHelper.NotNullOrEmpty(currentVersion.ProductVersion);
            AssertHelper.NotNullOrEmpty(currentVersion.FilePath);
        }

        

        /// <summary>
        /// Asynchronouses the execution.
        /// </summary>
        /// <param name="callFunction">The delegate to call.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <param name="toReturn">The return results.</param>
        private static void AsynchronousExecution
            (CallFunction callFunction, int retryCount,AsyncOutput<WebServiceReturnValue> toReturn) {
            //asynchronously call back
            Thread executionThread = Asynchronous.Exec (
                delegate
					{
						// Every caller passes this same anonymous method with isSingleton true, so
						// Exec gives them all one lock. An upload, query, download or registration
						// started while another runs fails at once with ClientException.
						while (true) {
							try {
								callFunction();
							} catch (StarGateWebServicesException ex) {
								//retry retryCount -1 times
								retryCount--;
								// retryCount is the total number of attempts. For example, 3 means
								// up to three calls, while 1 or 0 means one call. Only
								// StarGateWebServicesException is retried, with no delay.
								if (retryCount > 0) {
									continue;
								} else {
									throw ex;
								}
							}
							// Reached only when callFunction completes, which ends the loop.
							return;
						}
					}, true, toReturn);

            // The thread is started before this assignment, but it happens before the caller gets
            // toReturn back.
            toReturn.Execution = executionThread;
        }

        /// <summary>
        /// Read once when the type initializes. Every buffer lives here as a file named after its
        /// BufferName with ".xml" appended.
        /// </summary>
        private static string enqueuedInformationPath = Path.GetTempPath();
    }
}
