/*
 * Checks that after LoadSettings the singleton EcoTool holds nonzero AC idle, video and disk
 * timeouts.
 */
using NUnit.Framework;

namespace Seltenix.EcoTool {
	[TestFixture]
	public class TestEcoTool {
		private EcoTool ecoTool;

		[SetUp]
		public void Setup() {
			ecoTool = EcoTool.Instance;
		}

		[Test]
		public void TestLoadedDiskSettings() {
			ecoTool.LoadSettings();
			Assert.IsTrue(ecoTool.IdleMinutesAC != 0);
			Assert.IsTrue(ecoTool.VideoMinutesAC != 0);
			Assert.IsTrue(ecoTool.DiskMinutesAC != 0);
		}
	}
}
