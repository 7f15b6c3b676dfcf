/*
 * Builds request frames and decodes meter replies for three protocol choices, selected by the same
 * YBCS strings. S_Data, S_Data2 and S_Data3 return byte frames in which a checksum byte holds the
 * low byte of a sum of earlier bytes and is followed by 0x16. R_Data creates a fresh MbusModel and
 * hands the reply to JX_1_4 for the two 欧标 choices or to JX_7 for 中国(通用). JX_1_4 walks
 * variable-length records from offset 19, calling KBBF_DeCode for each one until a record fails or
 * the frame ends. Two temperature fields persist on the instance between records and calls, so the
 * sign of WC depends on temperatures decoded earlier through the same object.
 */
using System;
namespace MbusInfo
{
    public class Mbus_Info
    {


        /// <summary>
        /// Hold the last temperatures that the 0x0b group stored into GW and HW; the 0x0c group
        /// compares them to choose the sign of WC. They start at 0 and are never reset, so a reply
        /// without temperature records reuses values from an earlier reply decoded by this
        /// instance.
        /// </summary>
        private double In_Temp_Data = 0;
        private double Out_Temp_Data = 0;


        /// <summary>
        /// 生成要写通讯的数据
        /// </summary>
        /// <param name="YBCS">协议类型</param>
        /// <param name="YBType">表类型</param>
        /// <param name="PX">位序原反</param>
        /// <param name="YBAddress">新表地址</param>
        public byte[] S_Data(string YBCS, string YBType, string PX, string YBAddress)
        {
            // An unknown YBCS falls to default and returns this empty array rather than throwing.
            byte[] YBData = new byte[0];
            byte sum = 0;
            int i;

            switch (YBCS)
            {
                case "欧标一级地址(通用5B)":
                    YBData = new byte[5] { 0x10, 0x5b, 0x00, 0x00, 0x16 };
                    // The address is decimal text. The byte cast keeps only the low 8 bits in an
                    // unchecked context, so "300" becomes 44 and "-1" becomes 255. Text outside
                    // the Int16 range makes Convert.ToInt16 throw.
                    YBData[2] = (byte)(Convert.ToInt16(YBAddress.Trim(), 10));
                    sum = 0;
                    // The checksum covers bytes 1 and 2 only, and byte addition wraps: address 1
                    // gives 0x5b + 0x01 = 0x5c, while address 200 gives 0x123, stored as 0x23.
                    for (i = 1; i < 3; i++) { sum += YBData[i]; }
                    YBData[3] = sum;
                    YBData[4] = 0x16;
                    break;
                case "欧标二级地址(通用5B)":
                    YBData = new byte[17] { 0x68, 0x0b, 0x0b, 0x68, 0x53, 0xfd, 0x52,
                        0x00, 0x00, 0x00, 0x00, 0xff, 0xff, 0xff, 0xff, 0x00, 0x00 };
                    // YBAddress needs at least 8 hex characters, written pair by pair in reverse,
                    // so "12345678" fills bytes 7–10 with 78 56 34 12. Shorter text makes
                    // Substring throw, and non-hex pairs throw FormatException.
                    YBData[7] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(6, 2), 16));
                    YBData[8] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(4, 2), 16));
                    YBData[9] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(2, 2), 16));
                    YBData[10] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(0, 2), 16));
                    YBData[11] = 0xff; YBData[12] = 0xff; YBData[13] = 0xff; YBData[14] = 0xff;
                    // The checksum is the wrapped sum of bytes 4 through 14: everything after the
                    // four-byte 0x68 header and before the checksum itself.
                    sum = 0; for (i = 4; i <= 14; i++) { sum += YBData[i]; }
                    YBData[15] = sum; YBData[16] = 0x16;
                    break;
                case "中国(通用)":
                    // Layout: five 0xfe bytes, 0x68 at index 5, the meter-type byte at 6 and a
                    // seven-byte address at 7–13. These are followed by 0x01, 0x03, two
                    // order-dependent bytes, 0x12, the checksum and 0x16.
                    YBData = new byte[21] {
                        0xfe, 0xfe, 0xfe, 0xfe, 0xfe, 0x68,
                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                        };
                    // An unrecognised YBType falls back to 0x20, the same byte as 热量表(计热量).
                    switch (YBType)
                    {
                        case "冷水水表":
                            YBData[6] = 0x10;

                            break;
                            case "生活热水水表":
                            YBData[6] = 0x11;
                            break;
                            case "直饮水水表":
                                YBData[6] = 0x12;
                                break;
                        case "中水水表":
                            YBData[6] = 0x13;
                            break;
                        case "热量表(计热量)":
                            YBData[6] = 0x20;
                            break;
                        case "热量表(计冷量)":
                            YBData[6] = 0x21;
                            break;
                        case "燃气表":
                            YBData[6] = 0x30;
                            break;
                        case "电度表":
                            YBData[6] = 0x40;
                            break;
                        default:
                            YBData[6] = 0x20;
                            break;
                    }
                    // The address must be at least 14 hex characters and is reversed pair by pair:
                    // "11223344556677" yields 77 66 55 44 33 22 11 at indexes 7–13.
                    YBData[7] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(12, 2), 16));
                    YBData[8] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(10, 2), 16));
                    YBData[9] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(8, 2), 16));
                    YBData[10] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(6, 2), 16));
                    YBData[11] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(4, 2), 16));
                    YBData[12] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(2, 2), 16));
                    YBData[13] = (byte)(Convert.ToInt16(YBAddress.Trim().Substring(0, 2), 16));
                    YBData[14] = 0x01; YBData[15] = 0x03;
                    //位序原反处理
                    switch (PX)
                    {
                        // "1" swaps the two bytes to 0x1f, 0x90; "0" and any other value, null
                        // included, keep 0x90, 0x1f.
                        case "0"://原码
                            YBData[16] = 0x90; YBData[17] = 0x1f;
                            break;
                        case "1"://反码
                            YBData[16] = 0x1f; YBData[17] = 0x90;
                            break;
                        default:
                            YBData[16] = 0x90; YBData[17] = 0x1f;
                            break;
                    }
                    YBData[18] = 0x12;
                    // Summing starts at the 0x68 at index 5, so the five 0xfe lead bytes are
                    // excluded; bytes 5 through 18 are added with byte wrap-around.
                    sum = 0; for (i = 5; i <= 18; i++) { sum += YBData[i]; }
                    YBData[19] = sum; YBData[20] = 0x16;
                    break;
                default:
                    break;
            }

            return YBData;
        }
        /// <summary>
        /// 生成写通讯后要回复表的数据
        /// </summary>
        /// <param name="YBCS">协议类型</param>
        public byte[] S_Data2(string YBCS)
        {
            // For any YBCS other than 欧标二级地址 this returns five zero bytes, not the empty array
            // that S_Data returns.
            byte[] YBData = new byte[5];
            switch (YBCS)
            {
               
                case "欧标二级地址(通用5B)":
                    // The fourth byte follows the checksum rule used in S_Data: 0x5b + 0xFD =
                    // 0x158, whose low byte is 0x58.
                    YBData = new byte[5] { 0x10, 0x5b, 0xFD, 0x58, 0x16 };
                    break;
                default:
                    break;
            }

            return YBData;
        }

        /// <summary>
        /// 生成读通讯的数据
        /// </summary>
        /// <param name="YBCS">协议类型</param>
        public byte[] S_Data3(string YBCS)
        {
            byte[] YBData = new byte[5];
            switch (YBCS)
            {
                
                case "欧标二级地址(通用5B)":
                    // Same rule as above: 0x40 + 0xFD = 0x13D, whose low byte 0x3D is the fourth
                    // byte.
                    YBData = new byte[5] { 0x10, 0x40, 0xFD, 0x3D, 0x16 };
                    break;
                default:
                    break;
            }

            return YBData;
        }


        /// <summary>
        /// 读到表回的数据
        /// </summary>
        /// <param name="YBCS">协议类型</param>
        public MbusModel R_Data(string YBCS, byte[] _r_Data, uint len)
        {
            // An unrecognised YBCS returns this model untouched.
            MbusModel mbum = new MbusModel();
            switch (YBCS)
            {
                case "欧标一级地址(通用5B)":
                    JX_1_4(mbum, _r_Data, len);
                    break;
                case "欧标二级地址(通用5B)":
                    JX_1_4(mbum, _r_Data, len);
                    break;
                case "中国(通用)":
                    JX_7(mbum, _r_Data);
                    break;
            }


            return mbum;
        }





        /// <summary>
        /// 解析欧标1和4(通用5b)
        /// </summary>
        public void JX_1_4(MbusModel MM, byte[] bt, uint len)
        {
            // Only a frame with 0x68 at bytes 0 and 3 and matching length bytes is parsed;
            // anything else just clears ISSUCCESS. An array shorter than four bytes throws
            // IndexOutOfRangeException.
            if (bt[0] == 0x68 && bt[1] == bt[2] && bt[3] == 0x68)
            {
                // length counts the bytes after the four-byte header, so records end before index
                // length + 4, where the checksum sits, as in the 0x0b-length frame S_Data builds
                // with its checksum at 15. Example: length 0x3C limits records to indexes 19–63.
                int length = bt[1];

                // YJDZ is byte 5 in decimal. EJDZ reverses bytes 7–10 into hex, undoing the order
                // S_Data writes. CSH keeps bytes 11 and 12 in frame order.
                MM.YJDZ = bt[5].ToString();
                MM.EJDZ = bt[10].ToString("X2") + bt[9].ToString("X2") + bt[8].ToString("X2") + bt[7].ToString("X2");
                MM.CSH = bt[11].ToString("X2") + bt[12].ToString("X2");

                // Each KBBF_DeCode call returns the number of bytes its record used. A return of 0
                // happens only for an overlong header chain, which has already cleared ISSUCCESS,
                // and it stops the walk.
                int i = 19;
                while (i < length + 4)
                {
                    int skipByte = KBBF_DeCode(i, bt, MM);
                    if (skipByte == 0)
                    {
                        break;
                    }
                    else
                    {
                        i += skipByte;
                    }
                }
            }
            else
            {
                MM.ISSUCCESS = false;
            }

        }

        /// <summary>
        /// Decodes one record starting at touIndex and returns its length from there, header bytes
        /// included. The first byte chain (jsFeiLeiZu, tou) chooses the data length and coding. The
        /// second chain (jsweizuncishu) chooses the quantity and decimal exponent. Results go into
        /// mm and into the temperature fields.
        /// </summary>
        private int KBBF_DeCode(int touIndex, byte[] bt, MbusModel mm)
        {
            int tou1 = 0;//字节偏移量
            int feileishuzu = 0;
            int tou = 0;
            int ljrl = 0;
            int ljll = 0;

            // A byte above 0x7f has its top bit set and is followed by another byte of the same
            // chain. tou keeps the first byte only if a follow-on exists, jsFeiLeiZu ends as the
            // last byte, and feileishuzu counts the follow-ons. Example: 0x84 0x10 gives tou 0x84,
            // jsFeiLeiZu 0x10 and feileishuzu 1; a lone 0x04 leaves tou at 0.
            byte jsFeiLeiZu = bt[touIndex + tou1];
            while (jsFeiLeiZu > 0x7f)
            {
                tou1++;
                if (feileishuzu == 0)
                {
                    tou = jsFeiLeiZu;
                }
                jsFeiLeiZu = bt[touIndex + tou1];

                feileishuzu++;
                // Reaching ten follow-on bytes marks the record as malformed.
                if (feileishuzu > 9)
                {
                    mm.ISSUCCESS = false;
                    return 0;
                }
            }
            tou1++;
            int weizunjishu = 0;
            // The second chain uses the same top-bit rule and jsweizuncishu ends as its last byte,
            // so for 0x83 0x13 the parsing below sees 0x13. jsweizunshou keeps the first byte, so a
            // 0xFB VIF reaches the 0xfb branch below with jsweizuncishu as its extension byte.
            byte jsweizunshou = bt[touIndex + tou1];
            byte jsweizuncishu = bt[touIndex + tou1];
            while (jsweizuncishu > 0x7f)
            {
                tou1++;
                jsweizuncishu = bt[touIndex + tou1];

                weizunjishu++;
                if (weizunjishu > 9)
                {
                    mm.ISSUCCESS = false;
                    return 0;
                }
            }
            // tou1 now points at the first data byte, relative to touIndex.
            tou1++;
            double value = 0;
            #region//设定字节偏移量
            // Taken only when the first chain had a follow-on byte and its last byte is non-zero.
            // tou1 skips the data length coded in the first byte's low nibble; only the 0x04 case
            // reads its four bytes as 32-bit binary. The record then ends unless it flags ljrl or ljll.
            if (tou > 0x7f && (jsFeiLeiZu & 0xff) > 0)//压缩帧
            {
                // Skip lengths by nibble: 1–4 and 9–0x0c skip 1–4 bytes, 5 skips 4, 6 and 0x0e
                // skip 6, and 7 skips 8. 0, 8 and 0x0d skip none, and 0x0f ends the record walk.
                switch (tou & 0x0f)
                {
                    case 0x01:
                        tou1 += 1;
                        break;
                    case 0x02:
                        tou1 += 2;
                        break;
                    case 0x03:
                        tou1 += 3;
                        break;
                    case 0x04:
                        value = Assistant.getBinary(bt, touIndex + tou1, 4);
                        tou1 += 4;
                        // The first byte's high nibble must be 0x80 and the last second-chain byte
                        // below 0x10. The high nibble 0x10, 0x20 or 0x40 then picks LJRL1, LJRL2
                        // or LJRL3. Resetting jsFeiLeiZu to 0x04 clears bits 4–6 so the group-1
                        // test below passes.
                        if ((jsweizuncishu & 0xff) < 0x10 && ((tou & 0xF0) == 0x80))
                        {
                            switch (jsFeiLeiZu & 0xF0)
                            {
                                case 0x10:
                                    jsFeiLeiZu = 0x04;
                                    ljrl = 1;
                                    break;
                                case 0x20:
                                    jsFeiLeiZu = 0x04;
                                    ljrl = 2;
                                    break;
                                case 0x40:
                                    jsFeiLeiZu = 0x04;
                                    ljrl = 3;
                                    break;
                                default:
                                    ljrl = 0x00;
                                    break;
                            }
                        }
                        // A second-chain high nibble of 0x10 with the first byte's high nibble at
                        // 0x80 picks LJLL1 or LJLL2 from the follow-on count, 1 or 2.
                        if ((jsweizuncishu & 0x17) < 0x18 && ((tou & 0xF0) == 0x80) && ((jsweizuncishu & 0xF0) == 0x10))
                        {
                            switch (feileishuzu)
                            {
                                case 0x01:
                                    jsFeiLeiZu = 0x04;
                                    ljll = 1;
                                    break;
                                case 0x02:
                                    jsFeiLeiZu = 0x04;
                                    ljll = 2;
                                    break;
                                default:
                                    ljll = 0x00;
                                    break;
                            }
                        }
                        break;
                    case 0x05:
                        tou1 += 4;
                        break;
                    case 0x06:
                        tou1 += 6;
                        break;
                    case 0x07:
                        tou1 += 8;
                        break;
                    case 0x08:
                        break;
                    case 0x09:
                        tou1 += 1;
                        break;
                    case 0x0a:
                        tou1 += 2;
                        break;
                    case 0x0b:
                        tou1 += 3;
                        break;
                    case 0x0c:
                        tou1 += 4;
                        break;
                    case 0x0d:
                        break;
                    case 0x0e:
                        tou1 += 6;
                        break;
                    case 0x0f:
                        // Returning bt.Length makes JX_1_4 add the whole array length to its
                        // index, moving it past the end of the array and ending the walk.
                        tou1 = bt.Length;
                        return tou1;
                }
                // With no LJRL or LJLL slot flagged, the record ends here without touching mm.
                if (ljll == 0 && ljrl == 0)
                {
                    return tou1;
                }
            }
            else//非压缩帧
            {
                // Reached when the first chain had no follow-on byte, or when its last byte is 0.
                // jsFeiLeiZu's low nibble then picks the coding.
                switch (jsFeiLeiZu & 0x0f)
                {
                    // Nibble 0 reads nothing. The skip comes from the first byte's low nibble,
                    // which is 0 when there was no follow-on byte, so only the header is consumed.
                    case 0://无数据
                        switch (tou & 0x0f)
                        {
                            case 0x01:
                                tou1 += 1;
                                break;
                            case 0x02:
                                tou1 += 2;
                                break;
                            case 0x03:
                                tou1 += 3;
                                break;
                            case 0x04:
                                tou1 += 4;
                                break;
                            case 0x05:
                                tou1 += 4;
                                break;
                            case 0x06:
                                tou1 += 6;
                                break;
                            case 0x07:
                                tou1 += 8;
                                break;
                            case 0x08:
                                break;
                            case 0x09:
                                tou1 += 1;
                                break;
                            case 0x0a:
                                tou1 += 2;
                                break;
                            case 0x0b:
                                tou1 += 3;
                                break;
                            case 0x0c:
                                tou1 += 4;
                                break;
                            case 0x0d:
                                break;
                            case 0x0e:
                                tou1 += 6;
                                break;
                            case 0x0f:
                                tou1 = bt.Length;
                                return tou1;
                        }
                        break;
                    case 0x01://8位二进制
                        // Integer codings read 1, 2, 3, 4, 6 or 8 bytes through
                        // Assistant.getBinary; nibble 5 reads a float through
                        // Assistant.byteToFloat.
                        value = Assistant.getBinary(bt, touIndex + tou1, 1);
                        tou1 += 1;
                        break;
                    case 0x02://16位二进制
                        value = Assistant.getBinary(bt, touIndex + tou1, 2);
                        tou1 += 2;
                        break;
                    case 0x03://24位二进制
                        value = Assistant.getBinary(bt, touIndex + tou1, 3);
                        tou1 += 3;
                        break;
                    case 0x04://32位二进制
                        value = Assistant.getBinary(bt, touIndex + tou1, 4);
                        tou1 += 4;
                        break;
                    case 0x05://float32位
                        value = Assistant.byteToFloat(bt, touIndex + tou1);
                        tou1 += 4;
                        break;
                    case 0x06://48位二进制
                        value = Assistant.getBinary(bt, touIndex + tou1, 6);
                        tou1 += 6;
                        break;
                    case 0x07://64位二进制
                        value = Assistant.getBinary(bt, touIndex + tou1, 8);
                        tou1 += 8;
                        break;
                    // Nibbles 8 and 0x0d consume no data bytes and leave value at 0.
                    case 0x08:
                        break;
                    case 0x09:
                        // BCD codings read 1–4 or 6 bytes through Assistant.getBCD, not through
                        // this class's getBCD.
                        value = Assistant.getBCD(bt, touIndex + tou1, 1);
                        tou1 += 1;
                        break;
                    case 0x0a:
                        value = Assistant.getBCD(bt, touIndex + tou1, 2);
                        tou1 += 2;
                        break;
                    case 0x0b:
                        value = Assistant.getBCD(bt, touIndex + tou1, 3);
                        tou1 += 3;
                        break;
                    case 0x0c:
                        value = Assistant.getBCD(bt, touIndex + tou1, 4);
                        tou1 += 4;
                        break;
                    case 0x0d:
                        break;
                    case 0x0e:
                        value = Assistant.getBCD(bt, touIndex + tou1, 6);
                        tou1 += 6;
                        break;
                    case 0x0f:
                        tou1 = bt.Length;
                        return tou1;
                }
            }
            #endregion

            #region//数值解析
            // The quantity group is bits 3–6 of jsweizuncishu and the exponent e is its low three
            // bits. For example, 0x13 gives group 2 with e = 3, and 0x2A gives group 5 with e = 2.
            if (jsweizunshou != 0xfb && (jsweizuncishu & 0x7f) >= 0x00 && (jsweizuncishu & 0x7f) < 0x7b)
            {
                switch ((jsweizuncishu >> 3) & 0x0f)
                {
                    case 0x00:
                        // Group 0 multiplies by Assistant.power(10, e) and divides by 1000 before
                        // storing in wh, and only when bits 4–6 of jsFeiLeiZu are zero.
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 1000;
                        if (((jsFeiLeiZu >> 4) & 0x07) == 0)
                        {
                            mm.LJRL = Convert.ToString(value);
                            mm.LJRLDW = "wh";
                        }
                        break;
                    case 0x01:
                        // Group 1 multiplies by Assistant.power(10, e). ljrl, set only in the
                        // branch above, routes the result to LJRL1–3; otherwise it goes to LJRL.
                        value *= Assistant.power(10, jsweizuncishu & 7);
                        if (((jsFeiLeiZu >> 4) & 0x07) == 0)
                        {
                            if (ljrl == 1)
                            {
                                mm.LJRL1 = Convert.ToString(value);
                                mm.LJRL1DW = "J";
                            }
                            else if (ljrl == 2)
                            {
                                mm.LJRL2 = Convert.ToString(value);
                                mm.LJRL2DW = "J";
                            }
                            else if (ljrl == 3)
                            {
                                mm.LJRL3 = Convert.ToString(value);
                                mm.LJRL3DW = "J";
                            }
                            else
                            {
                                mm.LJRL = Convert.ToString(value);
                                mm.LJRLDW = "J";
                            }
                        }
                        break;
                    case 0x02://l
                        // Group 2 multiplies by Assistant.power(10, e) and divides by 1,000,000
                        // before storing in m3; ljll selects LJLL1, LJLL2 or LJLL.
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 1000000;
                        if (((jsFeiLeiZu >> 4) & 0x07) == 0)
                        {
                            if (ljll == 1)
                            {
                                mm.LJLL1 = Convert.ToString(value);
                                mm.LJLL1DW = "m3";
                            }
                            else if (ljll == 2)
                            {
                                mm.LJLL2 = Convert.ToString(value);
                                mm.LJLL2DW = "m3";
                            }
                            else
                            {
                                mm.LJLL = Convert.ToString(value);
                                mm.LJLLDW = "m3";
                            }
                        }
                        break;
                    case 0x03:
                        break;
                    case 0x04://sec
                        // Group 4 takes its unit from the low two bits, ignoring bit 2: 0 is
                        // seconds, 1 minutes, 2 hours and 3 days. The value is stored unscaled.
                        if ((jsweizuncishu & 0x07) == 0x04 || (jsweizuncishu & 0x07) == 0x00)
                        {
                            mm.LJGZSJ = Convert.ToString(value);
                            mm.LJGZSJDW = "秒";
                        }
                        else if ((jsweizuncishu & 0x07) == 0x05 || (jsweizuncishu & 0x07) == 0x01)
                        {
                            mm.LJGZSJ = Convert.ToString(value);
                            mm.LJGZSJDW = "分钟";
                        }
                        else if ((jsweizuncishu & 0x07) == 0x06 || (jsweizuncishu & 0x07) == 0x02)
                        {
                            mm.LJGZSJ = Convert.ToString(value);
                            mm.LJGZSJDW = "小时";
                        }
                        else if ((jsweizuncishu & 0x07) == 0x07 || (jsweizuncishu & 0x07) == 0x03)
                        {
                            mm.LJGZSJ = Convert.ToString(value);
                            mm.LJGZSJDW = "日";
                        }
                        break;
                    case 0x05://W
                        // Groups 5 to 9 test only bits 4–5 of jsFeiLeiZu, whereas groups 0–2 test
                        // bits 4–6. Each multiplies by Assistant.power(10, e), then divides by
                        // 1000 for group 5, nothing for 6, 1,000,000 for 7, 10,000,000 for 8 and
                        // 1,000,000,000 for 9.
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 1000;
                        if (((jsFeiLeiZu >> 4) & 0x03) == 0)
                        {
                            mm.SSRL = Convert.ToString(value);
                            mm.SSRLDW = "W";
                        }
                        break;
                    case 0x06://j/h
                        value *= Assistant.power(10, jsweizuncishu & 7);
                        if (((jsFeiLeiZu >> 4) & 0x03) == 0)
                        {
                            mm.SSRL = Convert.ToString(value);
                            mm.SSRLDW = "j/h";
                        }
                        break;
                    case 0x07://m3/h
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 1000000;
                        if (((jsFeiLeiZu >> 4) & 0x03) == 0)
                        {
                            mm.SSLL = Convert.ToString(value);
                            mm.SSLLDW = "m3/h";
                        }
                        break;
                    case 0x08://m3/min
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 10000000;
                        if (((jsFeiLeiZu >> 4) & 0x03) == 0)
                        {
                            mm.SSLL = Convert.ToString(value);
                            mm.SSLLDW = "m3/min";
                        }
                        break;
                    case 0x09:
                        value = value * Assistant.power(10, jsweizuncishu & 7) / 1000000000;
                        if (((jsFeiLeiZu >> 4) & 0x03) == 0)
                        {
                            mm.SSLL = Convert.ToString(value);
                            mm.SSLLDW = "m3/s";
                        }
                        break;
                    case 0x0a:
                        break;
                    case 0x0b:
                        // Group 0x0b uses bit 2 to choose HW plus Out_Temp_Data, or GW plus
                        // In_Temp_Data, with only the low two bits as exponent before dividing by
                        // 1000. Example: 0x5A stores GW with exponent 2, and 0x5E stores HW.
                        if ((jsweizuncishu & 0x04) == 0x04)
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000;
                            Out_Temp_Data = value;
                            mm.HW = Convert.ToString(value);
                        }
                        else
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000;
                            In_Temp_Data = value;
                            mm.GW = Convert.ToString(value);
                        }
                        break;
                    case 0x0c:
                        if ((jsweizuncishu & 0x04) == 0x04)
                        {
                        }
                        else
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000;
                            // WC keeps its decoded sign when In_Temp_Data is at least
                            // Out_Temp_Data and is made negative otherwise. Those fields come from
                            // earlier 0x0b records or earlier calls, so GW and HW must precede WC
                            // in the reply: GW 45 and HW 50 turn a decoded 5 into -5.
                            if (In_Temp_Data > Out_Temp_Data || Out_Temp_Data == In_Temp_Data)
                            {
                                mm.WC = value.ToString();
                            }
                            else
                            {
                                value = Math.Abs(value) * -1;
                                mm.WC = value.ToString();
                            }
                        }
                        break;
                }
            }

            else if (jsweizunshou == 0xfb)
            {
                switch ((jsweizuncishu >> 3) & 0x0f)
                {
                    case 0x00:
                        value = value * Assistant.power(10, jsweizuncishu & 1) / 10;
                        if ((jsweizuncishu >> 1 & 0xf7) == 0)
                        {
                            mm.LJRL = Convert.ToString(value);
                            mm.LJRLDW = "mwh";
                        }
                        break;
                    case 0x01:
                        value = value * Assistant.power(10, jsweizuncishu & 1) / 10;
                        if ((jsweizuncishu >> 1 & 0xf7) == 4)
                        {
                            mm.LJRL = Convert.ToString(value);
                            mm.LJRLDW = "GJ";
                        }
                        break;
                    case 0x02:
                        value = value * Assistant.power(10, jsweizuncishu & 1) * 100;
                        if ((jsweizuncishu >> 1 & 0xf7) == 8)
                        {
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "m3";
                        }
                        break;
                    case 0x03:
                        break;
                    case 0x04:
                        if ((jsweizuncishu & 0x7f) == 0x21)
                        {
                            value = value / 10;
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "ft3";
                        }
                        else if ((jsweizuncishu & 0x7f) == 0x22)
                        {
                            value = value / 10;
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "GAL";
                        }
                        else if ((jsweizuncishu & 0x7f) == 0x23)
                        {
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "GAL";
                        }
                        else if ((jsweizuncishu & 0x7f) == 0x24)
                        {
                            value = value / 1000;
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "GAL/min";
                        }
                        else if ((jsweizuncishu & 0x7f) == 0x25)
                        {
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "GAL/min";
                        }
                        else if ((jsweizuncishu & 0x7f) == 0x26)
                        {
                            mm.LJLL = Convert.ToString(value);
                            mm.LJLLDW = "GAL/min";
                        }
                        break;
                    case 0x05:
                        value = value * Assistant.power(10, jsweizuncishu & 1) / 10;
                        if ((jsweizuncishu >> 1 & 0xf7) == 0x14)
                        {
                            mm.SSRL = Convert.ToString(value);
                            mm.SSRLDW = "mwh";
                        }
                        break;
                    case 0x06:
                        value = value * Assistant.power(10, jsweizuncishu & 1) / 10;
                        if ((jsweizuncishu >> 1 & 0xf7) == 0x18)
                        {
                            mm.SSRL = Convert.ToString(value);
                            mm.SSRLDW = "GJ/h";
                        }
                        break;
                    case 0x0b:
                        if ((jsweizuncishu & 0x04) == 0x04)
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000 - 273.13;
                            In_Temp_Data = value;
                            mm.HW = Convert.ToString(value);
                        }
                        else
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000 - 273.13;
                            Out_Temp_Data = value;
                            mm.GW = Convert.ToString(value);
                        }
                        break;
                    case 0x0c:
                        if ((jsweizuncishu & 0x04) == 0x04)
                        {
                        }
                        else
                        {
                            value = value * Assistant.power(10, jsweizuncishu & 0x03) / 1000;
                            if (In_Temp_Data > Out_Temp_Data || Out_Temp_Data == In_Temp_Data)
                            {
                                mm.WC = value.ToString();
                            }
                            else
                            {
                                value = Math.Abs(value) * -1;
                                mm.WC = value.ToString();
                            }
                        }
                        break;
                }
            }
            #endregion

            // JX_1_4 adds this record length, header included, to reach the next record.
            return tou1;
        }



        /// <summary>
        /// Decodes len packed BCD bytes, least significant byte first: byte i adds (high nibble ×
        /// 10 + low nibble) × 100^i, so 0x78 0x56 0x34 0x12 gives 12345678. The float result can
        /// round for values above 16,777,216.
        /// </summary>
        public static float getBCD(byte[] bt, int StartByte, int len)
        {
            float value = 0;
            int i = 0;
            float scale = 1;
            float byteValue = 1;
            int j = 0;
            for (i = 0; i < len; i++)
            {
                // A high nibble above 9 is dropped and only the low nibble counts, so 0xF5
                // contributes 5.
                if (((bt[i + StartByte] >> 4) & 15) > 9)
                {
                    byteValue = bt[i + StartByte] & 0x0f;
                }
                else
                {
                    byteValue = ((bt[i + StartByte] >> 4) & 15) * 10 + (bt[i + StartByte] & 15);
                }
                scale = 1;
                for (j = 0; j < i; j++)
                {
                    scale *= 100;
                }
                byteValue *= scale;

                value += byteValue;
            }
            return value;
        }




        /// <summary>
        /// The reply must start with 0x68 at index 0. Byte 1 selects the 0x10 layout or the
        /// 0x20/0x25 layout; any other value only clears ISSUCCESS.
        /// </summary>
        public void JX_7(MbusModel MM, byte[] bt)
        {
            if (bt[0] != 0x68)
            {
                MM.ISSUCCESS = false;
                return;
            }
            if (bt[1] == 0x10)
            {

                // Accepted only when byte 9 is 0x81. EJDZ is bytes 6 down to 2 in hex, CSH is
                // bytes 7 and 8 in order, and LJSL is the four BCD bytes at 14–17, read by getBCD
                // above.
                if (bt[9] == 0x81)
                {
                    MM.EJDZ = bt[6].ToString("X2") + bt[5].ToString("X2") + bt[4].ToString("X2") + bt[3].ToString("X2") + bt[2].ToString("X2");
                    MM.CSH = bt[7].ToString("X2") + bt[8].ToString("X2");
                    MM.LJSL = getBCD(bt, 14, 4).ToString();
                }
                else
                {
                    MM.ISSUCCESS = false;
                }


            }
            else if (bt[1] == 0x20 || bt[1] == 0x25)
            {
                int index = 2;
                //ID  表号
                string id = "";
                // Bytes 8 down to 2 give the seven-byte address in hex, the reverse of the order
                // in which S_Data writes it.
                for (int i = 8; i > 1; i--)
                {
                    id += bt[i].ToString("X2");
                }
                MM.EJDZ = id;


                // Steps past the address and the bytes at 9–13: 2 + 7 + 1 + 1 + 2 + 1 = 14, where
                // LJLENL begins.
                index += 7;
                index += 1;
                index += 1;

                index += 2;
                index += 1;




                // Each reading is four bytes through Assistant.bcd2Hex followed by one unit byte.
                // This fixes LJLENL at 14–18, LJRL at 19–23, SSRL at 24–28, SSLL at 29–33 and LJLL
                // at 34–38, unit bytes included.
                MM.LJLENL = Convert.ToString(Assistant.bcd2Hex(bt, index, 4));




                index += 4;
                string LJLENLDW = "KWh";
                // Unit bytes are matched as two-digit uppercase hex text; any unlisted code keeps
                // the preset default, so 0x07 leaves KWh.
                string dwbh = bt[index++].ToString("X2");

                switch (dwbh)
                {
                    case "00":
                        LJLENLDW = "J";
                        break;
                    case "01":
                        LJLENLDW = "KJ";
                        break;
                    case "02":
                        LJLENLDW = "MJ";
                        break;
                    case "03":
                        LJLENLDW = "GJ";
                        break;
                    case "04":
                        LJLENLDW = "Wh";
                        break;
                    case "05":
                        LJLENLDW = "KWh";
                        break;
                    case "06":
                        LJLENLDW = "MWh";
                        break;
                    default:
                        break;
                }
                MM.LJLENLDW = LJLENLDW;


                MM.LJRL = Convert.ToString(Assistant.bcd2Hex(bt, index, 4));
                index += 4;
                string LJRLDW = "KWh";
                dwbh = bt[index++].ToString("X2");

                switch (dwbh)
                {
                    case "00":
                        LJRLDW = "J";
                        break;
                    case "01":
                        LJRLDW = "KJ";
                        break;
                    case "02":
                        LJRLDW = "MJ";
                        break;
                    case "03":
                        LJRLDW = "GJ";
                        break;
                    case "04":
                        LJRLDW = "Wh";
                        break;
                    case "05":
                        LJRLDW = "KWh";
                        break;
                    case "06":
                        LJRLDW = "MWh";
                        break;
                    default:
                        break;
                }
                MM.LJRLDW = LJRLDW;

                MM.SSRL = Convert.ToString(Assistant.bcd2Hex(bt, index, 4));
                index += 4;
                string SSRLDW = "Kw";
                dwbh = bt[index++].ToString("X2");

                switch (dwbh)
                {
                    case "00":
                        SSRLDW = "W";
                        break;
                    case "01":
                        SSRLDW = "Kw";
                        break;
                    case "02":
                        SSRLDW = "Mw";
                        break;
                    case "03":
                        SSRLDW = "J/h";
                        break;
                    case "04":
                        SSRLDW = "KJ/h";
                        break;
                    case "05":
                        SSRLDW = "GJ/h";
                        break;

                    default:
                        break;
                }
                MM.SSRLDW = SSRLDW;

                MM.SSLL = Convert.ToString(Assistant.bcd2Hex(bt, index, 4));
                index += 4;
                string SSLLDW = "m3/h";
                dwbh = bt[index++].ToString("X2");

                switch (dwbh)
                {
                    case "00":
                        SSLLDW = "m3/h";
                        break;
                    case "01":
                        SSLLDW = "m3/min";
                        break;
                    case "02":
                        SSLLDW = "m3/s";
                        break;
                    case "03":
                        SSLLDW = "L/h";
                        break;
                    case "04":
                        SSLLDW = "GAL/min";
                        break;
                    case "05":
                        SSLLDW = "GAL/h";
                        break;

                    default:
                        break;
                }
                MM.SSLLDW = SSLLDW;



                MM.LJLL = Convert.ToString(Assistant.bcd2Hex(bt, index, 4));
                index += 4;

                string LJLLDW = "m3";
                dwbh = bt[index++].ToString("X2");
                switch (dwbh)
                {
                    case "00":
                        LJLLDW = "m3";
                        break;
                    case "01":
                        LJLLDW = "L";
                        break;
                    case "02":
                        LJLLDW = "GAL";
                        break;
                    case "03":
                        LJLLDW = "ft3";
                        break;

                    default:
                        break;
                }
                MM.LJLLDW = LJLLDW;
                // GW and HW are three bytes each, at 39–41 and 42–44, divided by 100.0. WC
                // subtracts their raw integers first: 7050 and 5025 give (7050 - 5025) / 100.0 =
                // 20.25.
                int qt = Assistant.bcd2Hex(bt, index, 3);
                MM.GW = Convert.ToString(qt / 100.0);
                index += 3;


                int ht = Assistant.bcd2Hex(bt, index, 3);
                MM.HW = Convert.ToString(ht / 100.0);
                index += 3;

                MM.WC = Convert.ToString((qt - ht) / 100.0);
                // LJGZSJ is the three bytes at 45–47, stored unscaled; the seven bytes at 48–54
                // are then stepped over.
                MM.LJGZSJ = Convert.ToString(Assistant.bcd2Hex(bt, index, 3));
                index += 3;

                index += 7;
                // ZTZ is the two bytes at 55–56. Byte 57 is stepped over and byte 58 must be 0x16,
                // so the array needs at least 59 bytes or an IndexOutOfRangeException is thrown.
                MM.ZTZ = Convert.ToString(Assistant.bcd2Hex(bt, index, 2));
                index += 2;
                index += 1;

                if (bt[index++] != 0x16)
                {
                    MM.ISSUCCESS = false;
                }

            }
            else
            {
                MM.ISSUCCESS = false;
            }
        }
    }
}
