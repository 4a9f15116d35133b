/*
 * Turns raw byte fields of Bluetooth device data into display strings: addresses and
 * class-of-device values become colon-separated hex, friendly names become UTF-8 text,
 * class-of-device bits become service and device-type labels, and manufacturer, version and
 * revision fields become names or decimal numbers. Apart from ToHexString, multi-byte inputs are
 * read with byte 0 as the least significant byte, so the text lists the highest byte first. Every
 * method is static and uses only its arguments, so there is no shared state and no call order to
 * keep. A null array argument, or one shorter than the indices a method reads, throws instead of
 * returning text.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading;

namespace BluStack
{
	class Utils
	{
        /// <summary>
        /// Walks the array from the last index down to 0, so the byte stored first is printed last;
        /// for example {0x01, 0x02, 0x03} gives "03:02:01". A separator is added after every byte
        /// except index 0, so there is no trailing colon, and an empty array returns "".
        /// </summary>
        public static string GetBDADDRStr(byte[] BDADDR)
        {
            string address = "";

            for (int i = BDADDR.Length - 1; i >= 0; i--)
            {
                address += BDADDR[i].ToString("X2");
                if (i > 0)
                {
                    address += ":";
                }
            }

            return address;
        }

        /// <summary>
        /// Same reversed, colon-separated hex layout as GetBDADDRStr; a three-byte value {0x0C,
        /// 0x01, 0x5A} gives "5A:01:0C".
        /// </summary>
        public static string GetClassOfDeviceStr(byte[] CoD)
        {
            string CoDVal = "";

            for (int i = CoD.Length - 1; i >= 0; i--)
            {
                CoDVal += CoD[i].ToString("X2");
                if (i > 0)
                {
                    CoDVal += ":";
                }
            }

            return CoDVal;
        }

        public static string GetFriendlyNameStr(byte[] FriendlyName)
        {
            // The loop leaves cmpLength at the index of the first zero byte, or at the full length
            // if there is none, so only the bytes before the terminator are decoded.
            int cmpLength = 0;
            for (cmpLength = 0; cmpLength < FriendlyName.Length; cmpLength++)
            {
                if (FriendlyName[cmpLength] == 0)
                    break;
            }

            // For example {0x41, 0x42, 0x00, 0x43} decodes just "AB"; an array that starts with 0
            // gives "".
            return Encoding.UTF8.GetString(FriendlyName, 0, cmpLength);
        }

        /// <summary>
        /// Reads the service bits from the third byte and the limited-discoverable bit from the
        /// second, so the array needs at least three bytes. Each set bit appends its own label, so
        /// several labels can combine, and a value with none of the tested bits set returns "".
        /// </summary>
        public static string GetServiceClass(byte[] CoD)
        {
            string ServiceClassStr = "";

            // In the class-of-device layout used here, byte 2 holds bits 16 to 23, so mask 0x80 is
            // bit 23 and mask 0x01 is bit 16.
            byte ServiceClass = CoD[2];

            if ((ServiceClass & 0x80) == 0x80)
            {
                ServiceClassStr += "[Information] ";
            }
            if ((ServiceClass & 0x40) == 0x40)
            {
                ServiceClassStr += "[Telephony] ";
            }
            if ((ServiceClass & 0x20) == 0x20)
            {
                ServiceClassStr += "[Audio] ";
            }
            if ((ServiceClass & 0x10) == 0x10)
            {
                ServiceClassStr += "[Object Transfer] ";
            }
            if ((ServiceClass & 0x08) == 0x08)
            {
                ServiceClassStr += "[Capturing] ";
            }
            if ((ServiceClass & 0x04) == 0x04)
            {
                ServiceClassStr += "[Rendering] ";
            }
            if ((ServiceClass & 0x02) == 0x02)
            {
                ServiceClassStr += "[Networking] ";
            }
            if ((ServiceClass & 0x01) == 0x01)
            {
                ServiceClassStr += "[Positioning] ";
            }

            // Mask 0x20 on byte 1 tests bit 13 of the whole value.
            if ((CoD[1] & 0x20) == 0x20)
            {
                ServiceClassStr += "Limited Discoverable Mode ";
            }

            return ServiceClassStr;
        }

        /// <summary>
        /// Builds one label from the major class and the minor bits. Major classes that no case
        /// matches (0 and 0x09 to 0x1E) leave the result "". For example {0x0C, 0x01} gives Major 1
        /// and Minor 0x0C &gt;&gt; 2 = 3, which is "Laptop".
        /// </summary>
        public static string GetDeviceType(byte[] ClassOfDevice)
        {
            string deviceString = "";

            // The low five bits of byte 1 are bits 8 to 12 of the value, which hold the major
            // class.
            byte Major = (byte)(ClassOfDevice[1] & 0x1F);
            byte Minor = ClassOfDevice[0];

            // The shift drops the two low bits of byte 0 and leaves a six-bit minor field. Cases
            // that compare Minor directly therefore need all six bits to match.
            Minor >>= 2;
            
            switch (Major)
            {
                case 0x01:
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString = "Desktop workstation";
                            break;
                        case 0x02:
                            deviceString = "Server-class computer";
                            break;
                        case 0x03:
                            deviceString = "Laptop";
                            break;
                        case 0x04:
                            deviceString = "Handheld PC/PDA (clam shell)";
                            break;
                        case 0x05:
                            deviceString = "Palm sized PC/PDA";
                            break;
                        case 0x06:
                            deviceString = "Wearable computer (Watch sized)";
                            break;
                        default:
                            deviceString = "Uncategorized";
                            break;
                    }
                    break;

                case 0x02:                    
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString = "Cellular";
                            break;
                        case 0x02:
                            deviceString = "Cordless";
                            break;
                        case 0x03:
                            deviceString = "Smart Phone";
                            break;
                        case 0x04:
                            deviceString = "Wired modem or voice gateway";
                            break;
                        case 0x05:
                            deviceString = "Common ISDN Access";
                            break;
                        default:
                            deviceString = "Uncategorized";
                            break;
                    }
                    break;

                case 0x03:
                    // The label ends in a newline, so the load text appears on the next line.
                    deviceString = "LAN/Network Access Point\n";
                    // Together with the earlier shift this is a shift by five, leaving bits 5 to 7
                    // of byte 0 as a load level from 0 to 7. For example, byte 0x20 gives 0x20 >>
                    // 2 = 8, then 8 >> 3 = 1, so " 1 - 17% utilized" is appended.
                    Minor >>= 3;
                    switch (Minor)
                    {
                        case 0x00:
                            deviceString += " Fully available";
                            break;
                        case 0x01:
                            deviceString += " 1 - 17% utilized";
                            break;
                        case 0x02:
                            deviceString += " 17 - 33% utilized";
                            break;
                        case 0x03:
                            deviceString += " 33 - 50% utilized";
                            break;
                        case 0x04:
                            deviceString += " 50 - 67% utilized";
                            break;
                        case 0x05:
                            deviceString += " 67 - 83% utilized";
                            break;
                        case 0x06:
                            deviceString += " 83 - 99% utilized";
                            break;
                        case 0x07:
                            deviceString += " No service available";
                            break;
                        default:
                            break;
                    }
                    break;
                case 0x04:
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString = "Wearable headset Device";
                            break;
                        case 0x02:
                            deviceString = "Hands-free Device";
                            break;
                        case 0x03:
                            deviceString = "(Reserved)";
                            break;
                        case 0x04:
                            deviceString = "Microphone";
                            break;
                        case 0x05:
                            deviceString = "Loudspeakers";
                            break;
                        case 0x06:
                            deviceString = "Headphones";
                            break;
                        case 0x07:
                            deviceString = "Portable Audio";
                            break;
                        case 0x08:
                            deviceString = "Car Audio";
                            break;
                        case 0x09:
                            deviceString = "Set-top box";
                            break;
                        case 0x0A:
                            deviceString = "HiFi Audio Device";
                            break;
                        case 0x0B:
                            deviceString = "VCR";
                            break;
                        case 0x0C:
                            deviceString = "Video Camera";
                            break;
                        case 0x0D:
                            deviceString = "Camcorder";
                            break;
                        case 0x0E:
                            deviceString = "Video Monitor";
                            break;
                        case 0x0F:
                            deviceString = "Video Display and Loudspeakers";
                            break;
                        case 0x10:
                            deviceString = "Video Conferencing";
                            break;
                        case 0x11:
                            deviceString = "(Reserved)";
                            break;
                        case 0x12:
                            deviceString = "Gaming/Toy";
                            break;
                        default:
                            deviceString = "Uncategorized";
                            break;

                    }
                    break;
                case 0x05:
                    // Together with the earlier shift this is a shift by six, leaving bits 6 to 7,
                    // so the four cases below cover every possible value.
                    Minor >>= 4;
                    switch (Minor)
                    {
                        case 0x00:
                            deviceString = "Not Keyboard / Not Pointing Device ";
                            break;
                        case 0x01:
                            deviceString = "Keyboard ";
                            break;
                        case 0x02:
                            deviceString = "Pointing Device ";
                            break;
                        case 0x03:
                            deviceString = "Combo keyboard/pointing Device ";
                            break;
                    }

                    // Minor was already shifted away, so it is re-read from byte 0. The mask keeps
                    // bits 2 to 5 as the sub-type, which is appended to the label above. For
                    // example, byte 0x44 gives "Keyboard " and then "[Joystick]".
                    Minor = ClassOfDevice[0];
                    Minor >>= 2;
                    Minor &= 0x0F;
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString += "[Joystick]";
                            break;
                        case 0x02:
                            deviceString += "[Gamepad]";
                            break;
                        case 0x03:
                            deviceString += "Remote control";
                            break;
                        case 0x04:
                            deviceString += "Sensing Device";
                            break;
                        case 0x05:
                            deviceString += "Digitilizer tablet";
                            break;
                        case 0x06:
                            deviceString += "Card Reader";
                            break;
                        default:
                            deviceString += "Uncategorized";
                            break;
                    }

                    break;
                case 0x06:
                    // With the earlier shift this leaves bits 4 to 7 of byte 0 as independent
                    // flags, so several words can combine. For example, byte 0x30 gives 3, which
                    // is "Display Camera ".
                    Minor >>= 2;
                    if ((Minor & 0x01) == 0x01)
                    {
                        deviceString += "Display ";
                    }
                    if ((Minor & 0x02) == 0x02)
                    {
                        deviceString += "Camera ";
                    }
                    if ((Minor & 0x04) == 0x04)
                    {
                        deviceString += "Scanner ";
                    }
                    if ((Minor & 0x08) == 0x08) 
                    {
                        deviceString += ""; 
                    }                    
                    break;

                case 0x07:
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString = "Wirst Watch";
                            break;
                        case 0x02:
                            deviceString = "Pager";
                            break;
                        case 0x03:
                            deviceString = "Jacket";
                            break;
                        case 0x04:
                            deviceString = "Helmet";
                            break;
                        case 0x05:
                            deviceString = "Glasses";
                            break;
                        default:
                            deviceString = "Uncategorized";
                            break;
                    }
                    break;

                case 0x08:
                    switch (Minor)
                    {
                        case 0x01:
                            deviceString = "Robot";
                            break;
                        case 0x02:
                            deviceString = "Vehicle";
                            break;
                        case 0x03:
                            deviceString = "Doll/Action Figure";
                            break;
                        case 0x04:
                            deviceString = "Controller";
                            break;
                        case 0x05:
                            deviceString = "Game";
                            break;
                        default:
                            deviceString = "Uncategorized";
                            break;
                    }
                    break;

                case 0x1F:
                    deviceString = "Uncategorized";
                    break;
            }

            return deviceString;
        }

        /// <summary>
        /// The table index is the manufacturer identifier, so each entry's position is its
        /// identifier and entries must not be reordered or removed.
        /// </summary>
        public static string GetManufacturer(byte[] Manufacturer)
        {
             string[] CompIdentifiers = new string[] 
            { 
               	"Ericsson Mobile Communications",
                "Nokia Mobile Phones",
                "Intel Corp",
                "IBM Corp",
                "Toshiba Corp",
                "3Com",
                "Microsoft",
                "Lucent",
                "Motorola",
                "Infineon Technologies AG",
                "Cambridge Silicon Radio",
                "Silicon Wave",
                "Digianswer",
                "Texas Instruments Inc.",
                "Parthus Technologies Inc.",
                "Broadcom Corporation",
                "Mitel Semiconductor",
                "Widcomm Inc.",
                "Telencomm Inc.",
                "Atmel Corporation",
                "Mitsubishi Electric Corporation",
                "RTX Telecom A/S",
                "KC Technology Inc.",
                "Newlogic",
                "Transilica Inc.",
                "Rohde & Schwartz GmbH &Co. KG",
                "TTPCom Limited",
                "Signia Technologies Inc.",
                "Conexant Systems Inc.",
                "Qualcomm",
                "Inventel",
                "AVM Berlin",
                "BrandSpeed Inc.",
                "Mansella Ltd",
                "NEC Corporation",
                "WavePlus Technology Co., Ltd.",
                "Alcatel",
                ""
            };

            // The identifier is little-endian: {0x0A, 0x00} gives 10, while {0x00, 0x01} gives
            // 256.
            int Identifier = (Manufacturer[1] << 8) + Manufacturer[0];

            // Any identifier at or past the end of the table returns "Unknown" instead of
            // throwing.
            return (Identifier < CompIdentifiers.Length) ? CompIdentifiers[Identifier] : "Unknown";
        }

        /// <summary>
        /// Only codes 0 to 3 have names; any other byte returns "Unknown".
        /// </summary>
        public static string GetHCIVersion(byte HCIVersion)
        {
            switch (HCIVersion)
            {
                case 0:               
                    return "1.0B";
                case 1:                    
                    return "1.1";
                case 2:                    
                    return "1.2";
                case 3:
                    return "2.0";
                default:
                    return "Unknown";
            }            
        }
        
        /// <summary>
        /// Uses the same code-to-name mapping as GetHCIVersion, kept as a separate method for the
        /// LMP field.
        /// </summary>
        public static string GetLMPVersion(byte LMPVersion)
        {
            switch (LMPVersion)
            {
                case 0:             
                    return "1.0B";
                case 1:                    
                    return "1.1";
                case 2:                    
                    return "1.2";
                case 3:
                    return "2.0";
                default:
                    return "Unknown";
            }
        }

        public static string GetHCIRevision(byte[] HCIRev)
        {
            // Byte 1 is written first, so the two-byte field is read little-endian.
            string Version = HCIRev[1].ToString("X2") + HCIRev[0].ToString("X2");

            // Parsing the four hex digits gives a number from 0 to 65535 in decimal text; for
            // example {0x34, 0x12} gives "1234", which becomes "4660".
            return Convert.ToInt32(Version, 16).ToString();
        }

        public static string GetLMPSubVersion(byte[] LMPRev)
        {
            // Uses the same little-endian hex-to-decimal conversion as GetHCIRevision; {0xFF,
            // 0xFF} gives "65535".
            string Version = LMPRev[1].ToString("X2") + LMPRev[0].ToString("X2");

            return Convert.ToInt32(Version, 16).ToString();
        }

        /// <summary>
        /// Unlike the colon formats above, bytes are written in array order with no separator, two
        /// upper-case digits each, so {0xAB, 0x01} gives "AB01" and an empty array gives "".
        /// </summary>
        public static String ToHexString(byte[] bytes)
        {
            char[] digits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8'
                , '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            char[] hexChars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int v = bytes[i];
                // The high nibble goes first; v is at most 255, so v >> 4 and v & 0xF always index
                // within the 16-entry table.
                hexChars[i * 2] = digits[v >> 4];
                hexChars[i * 2 + 1] = digits[v & 0xF];
            }
            return new string(hexChars);
        }

        /// <summary>
        /// On a little-endian host the two bytes are swapped, so 0x1234 becomes 0x3412; the cast
        /// drops the bits shifted above 16. On a big-endian host the value is already in that order
        /// and is returned unchanged.
        /// </summary>
        public static ushort ToBigEndian(ushort source)
        {
            if (BitConverter.IsLittleEndian)
                return (ushort)((source >> 8) |
                       (source << 8));
            else
                return source;
        }
    }
}
