/*
 * Holds one meter reading as strings and supplies stateless static helpers that turn raw meter
 * bytes into numbers and turn unit, status and error codes into text. MbusModel is a plain
 * property bag that the decoding side fills one property at a time. The packed-decimal and binary
 * decoders treat the lowest-indexed byte as the least significant. Every code-to-text helper
 * returns the fixed string "错误代码" for a code it does not map, rather than throwing.
 */
namespace MbusInfo
{
    /// <summary>
    /// Each property passes straight through to its backing field with no checks, so callers can
    /// store any string, null included.
    /// </summary>
    public class MbusModel
    {
        /// <summary>
        /// Starts true, so a reading counts as successful unless a caller sets ISSUCCESS to false.
        /// </summary>
        private bool _success = true;
        private string _yjdz = "";
        private string _ejdz = "";
        private string _csh = "";
        /// <summary>
        /// From here on, value fields default to "0" and their paired ...dw unit fields to an empty
        /// string, so a reading left unfilled shows zero with no unit.
        /// </summary>
        private string _gw = "0";
        private string _hw = "0";
        private string _wc = "0";
        private string _ssll = "0";
        private string _sslldw = "";
        private string _ssrl = "0";
        private string _ssrldw = "";
        private string _ljll = "0";
        private string _ljlldw = "";
        private string _ljrl = "0";
        private string _ljrldw = "";
        private string _ljlenl = "0";
        private string _ljlenldw = "";
        private string _ljsl = "0";
        private string _ljsldw = "";
        private string _ljql = "0";
        private string _ljqldw = "";
        private string _jsrrl = "0";
        private string _jsrrldw = "";
        private string _cwdm = "0";
        private string _ljgzsj = "0";
        private string _ljgzsjdw = "";
        private string _ztz = "0";
        private string _ljll1 = "0";
        private string _ljll1dw = "";
        private string _ljll2 = "0";
        private string _ljll2dw = "";
        private string _ljrl1 = "0";
        private string _ljrl1dw = "";
        private string _ljrl2 = "0";
        private string _ljrl2dw = "";
        private string _ljrl3 = "0";
        private string _ljrl3dw = "";

        public MbusModel()
        {

        }

        public bool ISSUCCESS
        {
            get { return _success; }
            set { _success = value; }
        }

        public string YJDZ
        {
            get { return _yjdz; }
            set { _yjdz = value; }
        }

        public string EJDZ
        {
            get { return _ejdz; }
            set { _ejdz = value; }
        }

        public string CSH
        {
            get { return _csh; }
            set { _csh = value; }
        }

        public string GW
        {
            get { return _gw; }
            set { _gw = value; }
        }

        public string HW
        {
            get { return _hw; }
            set { _hw = value; }
        }

        public string WC
        {
            get { return _wc; }
            set { _wc = value; }
        }

        public string SSLL
        {
            get { return _ssll; }
            set { _ssll = value; }
        }

        public string SSLLDW
        {
            get { return _sslldw; }
            set { _sslldw = value; }
        }

        public string SSRL
        {
            get { return _ssrl; }
            set { _ssrl = value; }
        }

        public string SSRLDW
        {
            get { return _ssrldw; }
            set { _ssrldw = value; }
        }

        public string LJLL
        {
            get { return _ljll; }
            set { _ljll = value; }
        }

        public string LJLLDW
        {
            get { return _ljlldw; }
            set { _ljlldw = value; }
        }

        public string LJRL
        {
            get { return _ljrl; }
            set { _ljrl = value; }
        }

        public string LJRLDW
        {
            get { return _ljrldw; }
            set { _ljrldw = value; }
        }

        public string LJLENL
        {
            get { return _ljlenl; }
            set { _ljlenl = value; }
        }

        public string LJLENLDW
        {
            get { return _ljlenldw; }
            set { _ljlenldw = value; }
        }

        public string LJSL
        {
            get { return _ljsl; }
            set { _ljsl = value; }
        }

        public string LJSLDW
        {
            get { return _ljsldw; }
            set { _ljsldw = value; }
        }

        public string LJQL
        {
            get { return _ljql; }
            set { _ljql = value; }
        }

        public string LJQLDW
        {
            get { return _ljqldw; }
            set { _ljqldw = value; }
        }

        public string JSRRL
        {
            get { return _jsrrl; }
            set { _jsrrl = value; }
        }

        public string JSRRLDW
        {
            get { return _jsrrldw; }
            set { _jsrrldw = value; }
        }

        /// <summary>
        /// The CWDW property reads and writes _cwdm, so search for both names when tracing this
        /// value.
        /// </summary>
        public string CWDW
        {
            get { return _cwdm; }
            set { _cwdm = value; }
        }

        public string LJGZSJ
        {
            get { return _ljgzsj; }
            set { _ljgzsj = value; }
        }

        public string LJGZSJDW
        {
            get { return _ljgzsjdw; }
            set { _ljgzsjdw = value; }
        }

        public string ZTZ
        {
            get { return _ztz; }
            set { _ztz = value; }
        }

        public string LJLL1
        {
            get { return _ljll1; }
            set { _ljll1 = value; }
        }

        public string LJLL1DW
        {
            get { return _ljll1dw; }
            set { _ljll1dw = value; }
        }

        public string LJLL2
        {
            get { return _ljll2; }
            set { _ljll2 = value; }
        }

        public string LJLL2DW
        {
            get { return _ljll2dw; }
            set { _ljll2dw = value; }
        }

        public string LJRL1
        {
            get { return _ljrl1; }
            set { _ljrl1 = value; }
        }

        public string LJRL1DW
        {
            get { return _ljrl1dw; }
            set { _ljrl1dw = value; }
        }

        public string LJRL2
        {
            get { return _ljrl2; }
            set { _ljrl2 = value; }
        }

        public string LJRL2DW
        {
            get { return _ljrl2dw; }
            set { _ljrl2dw = value; }
        }

        public string LJRL3
        {
            get { return _ljrl3; }
            set { _ljrl3 = value; }
        }

        public string LJRL3DW
        {
            get { return _ljrl3dw; }
            set { _ljrl3dw = value; }
        }


    }

    /// <summary>
    /// Has no fields, so each helper's result depends only on its arguments and calls can be made
    /// in any order.
    /// </summary>
    class Assistant
    {

        /// <summary>
        /// Converts one packed-decimal byte (two digits, one per nibble) to its value: high*16+low
        /// minus high*6 leaves high*10+low. For example, 0x25 is 37, and 37 - (2*6) = 25.
        /// </summary>
        public static int bcd2char(int ch)
        {
            return ((ch) - (((ch) >> 4) * 6));
        }

        /// <summary>
        /// Reads len packed-decimal bytes from v, with v[0] holding the lowest two digits, and
        /// returns the decimal value. Nine or more digits can exceed int range.
        /// </summary>
        public static int bcd2Hex(int[] v, int len)
        {
            int a = 0;
            int i;
    
	        // Walking from the last element down multiplies earlier results by 100 each step. For
	        // {0x34, 0x12} with len 2, this gives 12, then 12*100+34 = 1234; len 0 returns 0.
	        for (i = len; i > 0; --i)
            {
                a = a * 100 + bcd2char(v[i - 1]);
            }

            return (a);
        }

        /// <summary>
        /// Same as the int[] overload but starts at startByte in a byte array, so the bytes read
        /// are v[startByte] through v[startByte+len-1].
        /// </summary>
        public static int bcd2Hex(byte[] v, int startByte, int len)
        {
            int a = 0;
            int i;

            for (i = len; i > 0; --i)
            {
                a = a * 100 + bcd2char(v[startByte +  i - 1]);
            }

            return (a);
        }

        /// <summary>
        /// Integer power by repeated multiplication. power(10, 3) = 1000, and any times of zero or
        /// less returns 1.
        /// </summary>
        public static int power(int a, int times)
        {
            int cs;
            int resultValue = 1;
    
	        for( cs = 0;cs < times;cs ++)
            {
                resultValue *=  a ;
	        }
    
	        return resultValue;
        }

        /// <summary>
        /// Assembles len bytes little-endian, so bt[StartByte] is the lowest byte. {0x34, 0x12}
        /// gives 0x1234 = 4660.
        /// </summary>
        public static long getBinary(byte[] bt, int StartByte, int len)
        {
            long num = 0;

            for (int h = 0; h < len; h++)
            {
                num = num + ((long)bt[StartByte + h] << (8 * h));
            }
                
            return num;
        }

        /// <summary>
        /// Decodes len packed-decimal bytes, least significant pair first, into a float. {0x78,
        /// 0x56} gives 78 + 56*100 = 5678. Because float keeps about seven significant digits, long
        /// totals come back rounded.
        /// </summary>
        public static float getBCD(byte[] bt, int StartByte, int len)
        {
            float num = 0;
            int tmp = 0;
            float si = 1;
            float tmp1 = 1;
            int si1 = 0;

            for( tmp = 0; tmp < len; tmp++ )
            {
                // When the high nibble is not a decimal digit (10–15), it is ignored and only the
                // low nibble counts, so 0xF3 contributes 3 at its position.
                if( ((bt[tmp + StartByte] >> 4) & 0x0F ) > 9)
                {
                    tmp1 = ((bt[tmp + StartByte]) & 0x0F );
                }
                else
                {
                    tmp1 = ((bt[tmp + StartByte] >> 4) & 0x0F ) * 10 + ((bt[tmp + StartByte]) & 0x0F );
                }

                // si is rebuilt as 100 to the power of the byte index, so byte 0 scales by 1, byte
                // 1 by 100 and byte 2 by 10000.
                si = 1;
                for( si1 = 0; si1 < tmp; si1++ )
                {
                    si =  si * 100 ;
                }
                
                tmp1 =  tmp1 * si ;
                num = num + tmp1;
            }

            return num;
        }

        /// <summary>
        /// The result is whatever DataTo.ByteToFloat returns for data starting at tou. The lines
        /// before it read data[tou] through data[tou+3], so at least four bytes must exist from tou
        /// or an index exception is thrown.
        /// </summary>
        public static float byteToFloat(byte[] data, int tou)
        {
            byte[] bb = new byte[4];
            bb[0] = data[tou + 1];
            bb[1] = data[tou];
            bb[2] = data[tou + 3];
            bb[3] = data[tou + 2];
            return DataTo.ByteToFloat(data, tou);
        }

        /// <summary>
        /// Copies the four bytes at tou into a new array in reverse order, data[tou+3] first, then
        /// hands that array to DataTo.ByteToUInt32 at offset 0.
        /// </summary>
        public static uint byteToUInt32(byte[] data, int tou)
        {
            byte[] bb = new byte[] { data[tou + 3], data[tou + 2], data[tou + 1], data[tou] };
            return DataTo.ByteToUInt32(bb, 0);

        }

        //输入量流
        public static string SSLL_DW(byte dwbh)
        {
            // Flow-rate unit codes 0–5 map to volume per time, from m3/h through GAL/h; any other
            // code returns the error-code text.
            if (dwbh == 0)
            {
                return "m3/h";
            }
            else if (dwbh == 1)
            {
                return "m3/min";
            }
            else if (dwbh == 2)
            {
                return "m3/s";
            }
            else if (dwbh == 3)
            {
                return "L/h";
            }
            else if (dwbh == 4)
            {
                return "GAL/min";
            }
            else if (dwbh == 5)
            {
                return "GAL/h";
            }
            else
            {
                return "错误代码";
            }
        }

        //输入热量
        private static string RL_DW(byte dwbh)
        {
            // Heat-power unit codes 0–5 map to W, Kw, Mw, J/h, KJ/h and GJ/h; other codes return
            // the error-code text.
            if (dwbh == 0)
            {
                return "W";
            }
            else if (dwbh == 1)
            {
                return "Kw";
            }
            else if (dwbh == 2)
            {
                return "Mw";
            }
            else if (dwbh == 3)
            {
                return "J/h";
            }
            else if (dwbh == 4)
            {
                return "KJ/h";
            }
            else if (dwbh == 5)
            {
                return "GJ/h";
            }
            else
            {
                return "错误代码";
            }
        }

        //总量体积
        private static string LJLL_DW(byte dwbh)
        {
            // Volume-total unit codes 0–3 map to m3, L, GAL and ft3; other codes return the
            // error-code text.
            if (dwbh == 0)
            {
                return "m3";
            }
            else if (dwbh == 1)
            {
                return "L";
            }
            else if (dwbh == 2)
            {
                return "GAL";
            }
            else if (dwbh == 3)
            {
                return "ft3";
            }
            else
            {
                return "错误代码";
            }
        }

        //总量热量
        private static string LJRL_DW(byte dwbh)
        {
            // Table lookup for codes 0–6, so code 4 gives "Wh". The table is rebuilt on every
            // call.
            string[] units = new string[] { "J", "KJ", "MJ", "GJ", "Wh", "KWh", "MWh"};
            // A byte cannot be negative, so checking only the upper bound is enough to keep the
            // index in range; 7 and above return the error-code text.
            if (dwbh >= units.Length)
            {
                return "错误代码";
            }
            return units[dwbh];
        }

        //工作时间
        private static string SJ_DW(byte dwbh)
        {
            // Time unit codes 0–3 map to s, min, h and day; other codes return the error-code
            // text.
            if (dwbh == 0)
            {
                return "s";
            }
            else if (dwbh == 1)
            {
                return "min";
            }
            else if (dwbh == 2)
            {
                return "h";
            }
            else if (dwbh == 3)
            {
                return "day";
            }
            else
            {
                return "错误代码";
            }
        }

        /// <summary>
        /// 0 maps to "正常", 1 to "异常", and any other value to the error-code text.
        /// </summary>
        private static string ZTZ(byte dwbh)
        {
            if (dwbh == 0)
            {
                return "正常";
            }
            else if (dwbh == 1)
            {
                return "异常";
            }
            else
            {
                return "错误代码";
            }
        }

        /// <summary>
        /// Ranges are checked in order: 0 gives "无错误", 1–10 DIF Error, 11–20 VIF Error, 22–27
        /// DataError and 29–31 Other Error. Every value not in those ranges returns the error-code
        /// text.
        /// </summary>
        private static string CWDM(byte dwbh)
        {
            if (dwbh == 0)
            {
                return "无错误";
            }
            else if ((dwbh > 0) && (dwbh <= 10))
            {
                return "DIF Error";
            }
            else if ((dwbh >= 11) && (dwbh <= 20))
            {
                return "VIF Error";
            }
            else if ((dwbh > 21) && (dwbh <= 27))
            {
                return "DataError";
            }
            else if ((dwbh > 28) && (dwbh <= 31))
            {
                return "Other Error";
            }
            else
            {
                return "错误代码";
            }
        }

        private void JieXi(byte[] data, int yb_index, int data_tou)
        {
        }
    }
}
