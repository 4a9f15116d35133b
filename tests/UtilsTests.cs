/*
 * Checks that the Utils decoders turn raw Bluetooth class-of-device, manufacturer and
 * service-class bytes into readable text, by passing byte arrays to each static method and
 * comparing the exact string returned.
 */
using System;
using Xunit;

namespace BluStack.Tests
{
    public class UtilsTests
    {
        // Class of device bytes as the stack hands them: minor class, major class (with the Limited
        // Discoverable bit), service classes.
        [Theory]
        [InlineData(new byte[] { 0x0C, 0x21, 0x00 }, "Laptop")]
        [InlineData(new byte[] { 0x60, 0x03, 0x00 }, "LAN/Network Access Point\n 33 - 50% utilized")]
        [InlineData(new byte[] { 0x04, 0x04, 0x00 }, "Wearable headset Device")]
        [InlineData(new byte[] { 0x48, 0x05, 0x00 }, "Keyboard [Gamepad]")]
        [InlineData(new byte[] { 0x60, 0x06, 0x00 }, "Camera Scanner ")]
        [InlineData(new byte[] { 0x04, 0x07, 0x00 }, "Wirst Watch")]
        [InlineData(new byte[] { 0x08, 0x08, 0x00 }, "Vehicle")]
        [InlineData(new byte[] { 0x00, 0x1F, 0x00 }, "Uncategorized")]
        [InlineData(new byte[] { 0x7C, 0x01, 0x00 }, "Uncategorized")]
        public void TheDeviceTypeIsDecodedFromTheMajorAndMinorClass(byte[] classOfDevice, String deviceType)
        {
            // The comparison is exact, so the line break, brackets and trailing space in the
            // expected texts are checked too.
            Assert.Equal(deviceType, Utils.GetDeviceType(classOfDevice));
        }

        // Manufacturer identifiers as the stack hands them, least significant byte first
        [Theory]
        [InlineData(new byte[] { 0x0F, 0x00 }, "Broadcom Corporation")]
        [InlineData(new byte[] { 0x2D, 0x01 }, "Unknown")]
        public void TheManufacturerIsNamedFromItsSixteenBitIdentifier(byte[] manufacturer, String name)
        {
            // An identifier with no known name is expected to give "Unknown".
            Assert.Equal(name, Utils.GetManufacturer(manufacturer));
        }

        [Fact]
        public void EachServiceClassBitIsNamed()
        {
            // Each name is bracketed and followed by a space, including the last, and the order of
            // the names is part of the check.
            Assert.Equal("[Information] [Audio] [Rendering] [Positioning] ", Utils.GetServiceClass(new byte[] { 0x0C, 0x01, 0xA5 }));
        }
    }
}
