/*
 * Checks two Utils helpers on the running machine: the MD5 hex string of a fixed input, and the
 * MAC address taken from the first network interface that is up.
 */
using System.Linq;
using System.Net.NetworkInformation;
using TriggerRun;
using Xunit;

namespace TriggerRun.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void CreateMD5_GivesTheUpperCaseHexDigestThatTheLoginSends()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Utils.CreateMD5("abc"));
        }

        [Fact]
        public void GetMacAddress_GivesTheFirstUpInterfaceAsSixDashSeparatedPairs()
        {
            // First throws if no interface is up, so on such a machine the test fails instead of
            // passing with nothing to compare.
            var firstUp = NetworkInterface.GetAllNetworkInterfaces()
                .First(nic => nic.OperationalStatus == OperationalStatus.Up)
                .GetPhysicalAddress().ToString();

            var mac = Utils.GetMacAddress();

            Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", mac);
            // PhysicalAddress.ToString gives the bytes as bare upper-case hex, so removing the
            // dashes must match it exactly.
            Assert.Equal(firstUp, mac.Replace("-", ""));
        }
    }
}
