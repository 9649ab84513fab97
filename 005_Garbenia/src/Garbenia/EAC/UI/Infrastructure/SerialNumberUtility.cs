/*
 * Turns decimal serial numbers into MAC address strings by placing the serial's low 24 bits, as
 * three uppercase hex pairs, after a fixed OUI prefix, and also turns hex serial strings back into
 * decimal text. ConvertSerialToMac relies on ToHexString for its digits, and the two conversions
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Garbenia.EAC.UI.Infrastructure
{

    public class SerialNumberUtility
    {
        /// <summary>
        /// The range covers exactly the three bytes that follow the OUI in the MAC.
        /// </summary>
        public const int SerialNumber_Minimum = 0x000000;
        public const int SerialNumber_Maximum = 0xFFFFFF;

        private const string OUI = "00-14-E4";

        private static readonly char[] hexDigits = new char[]
         {
  '0', '1', '2', '3', '4', '5', '6', '7',
  '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
         };

        /// <summary>
        /// Writes each byte as two uppercase hex characters, high nibble first, so 0x3C gives
        /// '3','C' and the result is twice the input length.
        /// </summary>
        internal static char[] ToHexString(byte[] bytes)
        {
            char[] result = new char[bytes.Length * 2];

            for (int iloop = 0; iloop < bytes.Length; iloop++)
            {
                int b = bytes[iloop];
                result[iloop * 2] = hexDigits[b >> 4];
                result[iloop * 2 + 1] = hexDigits[b & 0xF];
            }
            return result;
        }

        /// <summary>
        /// Convert a decimal serial number to a 6-digit (24-bit) hexadecimal MAC addressm with the format OUI-AA-BB-CC
        /// </summary>
        public static string ConvertSerialToMac(string serial)
        {
            uint serialIntValue;

            if (!UInt32.TryParse(serial, out serialIntValue))
            {
                throw new ArgumentException("serial doesn't respresent number", "serial");
            }

            if (serialIntValue < SerialNumber_Minimum || SerialNumber_Maximum < serialIntValue)
            {
                throw new ArgumentOutOfRangeException("serial");
            }

            // On a little-endian machine, 1193046 (0x123456) gives 56 34 12 00; reversing yields
            // 00 12 34 56, and dropping the leading byte leaves 12 34 56, so the result is
            // 00-14-E4-12-34-56.
            byte[] serialIntToByte = BitConverter.GetBytes(serialIntValue);

            List<byte> serialIntToByteActually = new List<byte>(serialIntToByte);
            serialIntToByteActually.Reverse();

            if (serialIntToByteActually.Count > 3)
            {
                serialIntToByteActually.RemoveRange(0, serialIntToByteActually.Count - 3);
            }


            serialIntToByte = serialIntToByteActually.ToArray();

            char[] hexValue = ToHexString(serialIntToByte);

            return String.Format("{0}-{1}{2}-{3}{4}-{5}{6}", OUI, hexValue[0], hexValue[1], hexValue[2],
               hexValue[3], hexValue[4], hexValue[5]);
        }

        /// <summary>
        /// Convert hex string to decimal string, throw exception when invalid input
        /// </summary>
        /// <param name="hexString">should like: 0xFFFFFF</param>
        public static string ConvertSerialNumberHexStringToDecimalString(string hexString)
        {
            if (string.IsNullOrEmpty(hexString))
            {
                return "0";
            }
            //remove prefix 0x
            if (hexString.StartsWith("0x"))
            {
                hexString = hexString.Remove(0, 2);
            }

            int decValue = int.Parse(hexString, NumberStyles.HexNumber);
            return decValue.ToString();
        }

    }

}
