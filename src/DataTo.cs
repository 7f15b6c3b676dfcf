/*
 * Converts between byte arrays, numbers and hex text using static helpers that keep no state. The
 * plain readers take bytes in BitConverter's host order. The names ending in an underscore first
 * copy the bytes reversed into a scratch array, so they read big-endian data on a little-endian
 * host.
 */
using System;
using System.Text;

namespace MbusInfo
{
    class DataTo
    {
        public static Int16 ByteToInt16(byte[] data, int tou)//小端
        {
            return BitConverter.ToInt16(data, tou);
        }



        public static Int16 ByteToInt16_(byte[] data, int tou)//大端
        {
            // Example: bytes 0x12 0x34 at tou become {0x34, 0x12}, which a little-endian host
            // reads as 0x1234 = 4660.
            byte[] data2 = new byte[2] { data[tou + 1], data[tou] };
            return BitConverter.ToInt16(data2, 0);
        }



        public static Int32 ByteToInt32(byte[] data, int tou)//小端
        {


            return BitConverter.ToInt32(data, tou);
        }

        public static UInt32 ByteToUInt32(byte[] data, int tou)//小端
        {

            return BitConverter.ToUInt32(data, tou);
        }


        public static Int32 ByteToInt32_(byte[] data, int tou)//大端
        {
            byte[] data2 = new byte[4] { data[tou + 3], data[tou + 2], data[tou + 1], data[tou] };
            return BitConverter.ToInt32(data2, 0);
        }

        public static float ByteToFloat(byte[] data, int tou)//小端
        {
            return BitConverter.ToSingle(data, tou);
        }


        public static float ByteToFloat_(byte[] data, int tou)//大端
        {
            byte[] data2 = new byte[4] { data[tou + 3], data[tou + 2], data[tou + 1], data[tou] };
            return BitConverter.ToSingle(data2, 0);
        }
        public static byte IntToByte_DZJ(int data)//低字节
        {
            return (byte)(data & 0xff);
        }

        public static byte[] IntToByte(Int16 data)//小端
        {

            return BitConverter.GetBytes(data);
        }

        public static byte[] IntToByte(UInt16 data)
        {
            return BitConverter.GetBytes(data);
        }
        public static byte[] IntToByte(int data)
        {

            return BitConverter.GetBytes(data);
        }
        public static byte[] IntToByte(Int64 data)
        {
            return BitConverter.GetBytes(data);
        }



        public static string ByteToString(byte[] data, int tou, int lenft, string jiange)
        {
            string str = "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lenft; i++)
            {
                // The separator goes before every byte, including the first: {0x0A, 0xFF} with " "
                // gives " 0A FF", and lenft 0 gives an empty string.
                sb.Append(jiange);
                str = Convert.ToString(data[tou + i], 16);
                if (str.Length < 2)
                    sb.Append("0");
                sb.Append(str);
            }
            return sb.ToString().ToUpper();


        }
        public static byte[] Byte16StringToByte(string data)
        {

            char[] fgf = { ' ', ',' };
            // Only surrounding spaces and commas are trimmed, and only lowercase "0x" is removed,
            // so the rest must be contiguous hex digits: "0x1A2B" yields {0x1A, 0x2B}. An odd
            // final digit is dropped by the integer division.
            data = data.Trim(fgf).Replace("0x", "");
            byte[] redata = new byte[data.Length / 2];
            for (int i = 0; i < redata.Length; i++)
            {
                redata[i] = Convert.ToByte(data[2 * i] + "" + data[2 * i + 1], 16);
            }
            return redata;
        }
    }
}
