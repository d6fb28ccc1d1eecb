using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using NUnit.Framework;
using Seltenix.StarGate;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool.Tests
{
    /// <summary>
    /// The StarGate SDK's calls against the Surveyor stand-in. Runs before the EcoTool tests:
    /// the user registered here is the one EcoTool logs in with.
    /// </summary>
    [TestFixture, Order(2)]
    public class StarGateTests
    {
        /// <summary>
        /// Builds product info with a fixed name, the given version and "/" as file path. ToString
        /// joins these with dots, so a null version gives "SeltenixPowerManager" + "." + "" + "." +
        /// "/".
        /// </summary>
        private static PatchInfo Product(string version)
        {
            PatchInfo product = new PatchInfo();
            product.ProductName = "SeltenixPowerManager";
            product.ProductVersion = version;
            product.FilePath = "/";
            return product;
        }

        /// <summary>
        /// Waits up to 30 seconds for the call's worker to end, fails if it does not, then returns
        /// its result.
        /// </summary>
        private static WebServiceReturnValue Finish(AsyncOutput<WebServiceReturnValue> call)
        {
            Assert.IsTrue(call.Execution.Join(30000), "the call did not end");
            return call.OutputData;
        }

        [SetUp]
        public void Configure()
        {
            Network.SetConfiguration(Surveyor.Url, 1f, Product("1.0.0.0"));
        }

        [Test]
        public void ConfigurationIsKeptAndAnInvalidUrlRefused()
        {
            string url;
            float bufferSize;
            PatchInfo version;
            Network.GetConfiguration(out url, out bufferSize, out version);
            Assert.AreEqual(Surveyor.Url, url);
            Assert.AreEqual(1f, bufferSize);
            Assert.AreEqual("1.0.0.0", version.ProductVersion);
            Assert.AreEqual("SeltenixPowerManager../", Product(null).ToString(), "a product without a version");

            // A URL that is not a valid URL expression is rejected with an exception as soon as it
            // is set.
            Assert.Throws<InvalidStarGateUrlExpressionException>(() => Network.SetConfiguration("surveyor at home", 1f, Product("1.0.0.0")));
        }

        [Test, Order(1)]
        public void RegisterUserStoresTheUserAndRefusesAnotherPassword()
        {
            // The server stores name, password hash, community and client GUID, separated by tabs,
            // and the SDK returns the same values.
            Assert.AreEqual(WebServiceErrorLevel.Success, Finish(Network.RegisterUser("tester", "secret1", "eco", DebugInfos.ALL)).ErrorLevel);
            StringAssert.Contains("tester\t" + "e5e86212b9af265ceaa0d65f329d0f32" + "\teco\t" + StarGateConfiguration.ClientGuid, Surveyor.Stored("users.txt"));
            string userName, passwordHash, community;
            Guid guid;
            Network.GetRegisteredUser(out userName, out passwordHash, out community, out guid);
            Assert.AreEqual(new[] { "tester", "e5e86212b9af265ceaa0d65f329d0f32", "eco" }, new[] { userName, passwordHash, community });

            // Registering the same name with another password fails on the server. An empty
            // password throws at once instead of starting a call.
            Assert.AreEqual(WebServiceErrorLevel.ServiceException, Finish(Network.RegisterUser("tester", "another1", "eco", DebugInfos.ALL)).ErrorLevel);
            Assert.Throws<NullException>(() => Network.RegisterUser("tester", "", "eco", DebugInfos.ALL));
        }

        [Test]
        public void EnqueuedPayloadsReachTheServerAndLeaveTheBuffers()
        {
            // One payload of each of the four kinds is enqueued before a single upload.
            Network.EnqueueDeviceInventory("Processor", "", "Test CPU", "1", 0, "", "");
            DateTime monitorOff = new DateTime(2026, 1, 2, 3, 4, 0, DateTimeKind.Local);
            Network.EnqueuePowerStateTransition("MonitorOff", monitorOff);
            Network.EnqueueUserPolicyChoice("slider", "7");
            Network.EnqueueApplicationInfo("OperatingSystem", "Test OS", "");

            Assert.AreEqual(WebServiceErrorLevel.Success, Finish(Network.UploadOutbox(DebugInfos.ALL)).ErrorLevel);
            string outbox = Surveyor.Stored("outbox-<guid>.txt");
            StringAssert.Contains("DeviceInventory\t<payload deviceClass=\"Processor\" type=\"\" manufacturer=\"Test CPU\"", outbox);
            // The power state reaches the server as UTC short date and time.
            DateTime utc = monitorOff.ToUniversalTime();
            StringAssert.Contains("PowerState\t<payload stateName=\"MonitorOff\" startDate=\"" + utc.ToShortDateString() + " " + utc.ToShortTimeString() + "\"", outbox);
            StringAssert.Contains("PolicyChoice\t<payload policyName=\"slider\" policyValue=\"7\"", outbox);
            StringAssert.Contains("ApplicationInfo\t<payload name=\"OperatingSystem\" version=\"Test OS\"", outbox);
            // A successful upload empties every buffer it sent.
            foreach (string buffer in new[] { "DeviceInventory", "PowerState", "PolicyChoice", "ApplicationInfo" })
                Assert.IsEmpty(Upload.PeekBuffer(buffer), buffer);
        }

        [Test]
        public void PayloadsEnqueuedDuringAnUploadAreKept()
        {
            // Enqueues while uploads are running, then uploads once more after the thread ends.
            // All 100 states must reach the server, none lost between sending and clearing.
            Thread enqueuer = new Thread(delegate()
            {
                for (int i = 0; i < 100; i++)
                    Network.EnqueuePowerStateTransition("during" + i, DateTime.Now);
            });
            enqueuer.Start();
            while (enqueuer.IsAlive)
                Finish(Network.UploadOutbox(DebugInfos.ALL));
            Finish(Network.UploadOutbox(DebugInfos.ALL));

            string outbox = Surveyor.Stored("outbox-<guid>.txt");
            for (int i = 0; i < 100; i++)
                StringAssert.Contains("stateName=\"during" + i + "\"", outbox);
        }

        [Test]
        public void AFullBufferDropsItsOldestPayload()
        {
            // A tiny buffer size makes the policy buffer overflow. Of 200 choices, at least 100
            // and fewer than 200 remain: the oldest, "0", is gone and the newest, "199", is last.
            // The upload clears the buffer for later tests.
            Network.SetConfiguration(Surveyor.Url, 0.01f, Product("1.0.0.0"));
            for (int i = 0; i < 200; i++)
                Network.EnqueueUserPolicyChoice("fill", i.ToString());

            List<string> payloads = Upload.PeekBuffer("PolicyChoice").ConvertAll(p => Encoding.UTF8.GetString(p));
            Assert.That(payloads.Count, Is.InRange(100, 199));
            Assert.That(payloads, Has.None.Contains("policyValue=\"0\""));
            StringAssert.Contains("policyValue=\"199\"", payloads[payloads.Count - 1]);
            Finish(Network.UploadOutbox(DebugInfos.ALL));
        }

        [Test]
        public void ANewerPatchIsDownloadedThenRefusedForItsSignature()
        {
            // The server holds a newer version, so the query reports a version conflict.
            string patch = Surveyor.AddPatch("SeltenixPowerManager-9.0.0.0.msi");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
            Directory.CreateDirectory(folder);
            try
            {
                Assert.AreEqual(WebServiceErrorLevel.VersionConflict, Finish(Network.QueryServer(DebugInfos.ALL)).ErrorLevel);
                // The download copies the file byte for byte but ends in ClientException, because
                // validation rejects the file. A second download finds that file and rejects it
                // again.
                WebServiceReturnValue download = Finish(Network.DownloadPatch("SeltenixPowerManager", "1.0.0.0", folder, DebugInfos.ALL));
                Assert.AreEqual(WebServiceErrorLevel.ClientException, download.ErrorLevel);
                Assert.AreEqual(File.ReadAllBytes(patch), File.ReadAllBytes(folder + "SeltenixPowerManager-9.0.0.0.msi"));
                Assert.That(() => PatchUtils.ValidatePatch(folder + "SeltenixPowerManager-9.0.0.0.msi"), Throws.Exception);
                Assert.AreEqual(WebServiceErrorLevel.ClientException, Finish(Network.DownloadPatch("SeltenixPowerManager", "1.0.0.0", folder, DebugInfos.ALL)).ErrorLevel,
                    "the file left from the first download is checked again");

                // Once configured as the newest version, the query succeeds and the download
                // succeeds without creating the target folder.
                Network.SetConfiguration(Surveyor.Url, 1f, Product("9.0.0.0"));
                Assert.AreEqual(WebServiceErrorLevel.Success, Finish(Network.QueryServer(DebugInfos.ALL)).ErrorLevel);
                Assert.AreEqual(WebServiceErrorLevel.Success, Finish(Network.DownloadPatch("SeltenixPowerManager", "9.0.0.0", folder + "none/", DebugInfos.ALL)).ErrorLevel);
                Assert.IsFalse(Directory.Exists(folder + "none/"));
            }
            finally
            {
                File.Delete(patch);
            }
        }

        [Test]
        public void AnUnreachableServerAnInvalidPacketAndAMissingPatchAreReported()
        {
            // Nothing listens on port 1, so the exception is reported in the result instead of
            // being thrown.
            Network.SetConfiguration("http://127.0.0.1:1", 1f, Product("1.0.0.0"));
            Assert.IsInstanceOf<StarGateWebServicesException>(Finish(Network.QueryServer(DebugInfos.ALL)).thrownException);

            // A registerUser element missing its other attributes fails schema validation before
            // compression.
            Assert.Throws<XmlValidationException>(() => GZipHelper.XmlToGZip("<registerUserRoot><registerUser userName=\"x\"/></registerUserRoot>", StarGateXmlSchema.registerUser));
            // Running a patch that does not exist throws at once.
            Assert.Throws<StarGatePatchFileNotFoundException>(() => Network.RunPatch("/no/such/patch.msi"));
        }
    }
}
