/*
 * These tests pin down the serial number and plugin name helpers, one case per row.
 * ConvertSerialToMac turns a decimal serial in the 24-bit range into a MAC address under a fixed
 * prefix. The hex-to-decimal conversion, the byte-to-hex writer and the case-insensitive
 * device-type mapping each get their own table of inputs.
 */
using System;
using Garbenia.EAC.UI.Infrastructure;
using Garbenia.EAC.Utilities.Controllers;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class SerialNumberAndPluginNamesTests
    {
        [Fact]
        public void ConvertSerialToMac_puts_the_24_bit_serial_behind_the_OUI()
        {
            // 1193046 is 0x123456, so its three bytes follow the fixed 00-14-E4 prefix as
            // 12-34-56.
            Assert.Equal("00-14-E4-12-34-56", SerialNumberUtility.ConvertSerialToMac("1193046"));
        }

        /// <summary>
        /// Rows cover both edges of the range (0 and 16777215, which is 0xFFFFFF) and 16777216, one
        /// past the top.
        /// </summary>
        [Theory]
        [InlineData("0", "00-14-E4-00-00-00", null)]
        [InlineData("16777215", "00-14-E4-FF-FF-FF", null)]
        [InlineData("16777216", null, typeof(ArgumentOutOfRangeException))]
        [InlineData("-1", null, typeof(ArgumentException))]
        [InlineData("12ab", null, typeof(ArgumentException))]
        public void ConvertSerialToMac_accepts_only_0_to_FFFFFF(string serial, string mac, Type error)
        {
            // A null error type marks a success row. Assert.IsType demands the exact type, so the
            // "-1" and "12ab" rows fail if they throw the derived ArgumentOutOfRangeException
            // instead of ArgumentException.
            if (error == null)
                Assert.Equal(mac, SerialNumberUtility.ConvertSerialToMac(serial));
            else
                Assert.IsType(error, Record.Exception(() => SerialNumberUtility.ConvertSerialToMac(serial)));
        }

        /// <summary>
        /// Input works with or without the 0x prefix: "1e" is 0x1E, which is 30. Empty and null
        /// both give "0".
        /// </summary>
        [Theory]
        [InlineData("0xFFFFFF", "16777215")]
        [InlineData("1e", "30")]
        [InlineData("", "0")]
        [InlineData(null, "0")]
        public void ConvertSerialNumberHexStringToDecimalString_drops_the_0x_prefix(string hex, string expected)
        {
            Assert.Equal(expected, SerialNumberUtility.ConvertSerialNumberHexStringToDecimalString(hex));
        }

        [Fact]
        public void ToHex_writes_two_uppercase_digits_per_byte_high_nibble_first()
        {
            // 0x0A and 0x00 keep their leading zero, so each byte is always two characters.
            Assert.Equal("3C0AFF00", new byte[] { 0x3C, 0x0A, 0xFF, 0x00 }.ToHex());
        }

        /// <summary>
        /// "eidcplus" shows matching ignores case. "EIDC+" and "" are not mapped, so the default
        /// comes back.
        /// </summary>
        [Theory]
        [InlineData("eidcplus", "Engage", "EIDCPlus")]
        [InlineData("EIDC", null, "eIDC")]
        [InlineData("ZEUS", null, "Zeus")]
        [InlineData("Engage", null, "Engage")]
        [InlineData("EIDC+", "Engage", "Engage")]
        [InlineData("", "Zeus", "Zeus")]
        [InlineData("unknown", null, null)]
        public void AsPluginName_maps_device_types_case_insensitively_else_the_default(string name, string defaultName, string expected)
        {
            // A null default calls the one-argument overload. For an unknown name that overload is
            // expected to give an empty string, so the null in the expected column becomes "".
            if (defaultName == null)
                Assert.Equal(expected ?? string.Empty, PluginNames.AsPluginName(name));
            else
                Assert.Equal(expected, PluginNames.AsPluginName(name, defaultName));
        }
    }
}
