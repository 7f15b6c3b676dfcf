/*
 * Tests drive Mbus_Info through its public surface. S_Data, S_Data2 and S_Data3 are checked
 * against exact request bytes for three protocol names. R_Data is checked against hand-built
 * replies: EuFrame wraps record bytes in a checksummed long frame, and HeatReply supplies a fixed
 * heat-meter reply that one test corrupts byte by byte to force rejection. Every test builds its
 * own Mbus_Info, so no state is shared between them.
 */
using System;
using System.Linq;
using MbusInfo;
using Xunit;

public class Mbus_InfoTests
{
    const string YiJi = "欧标一级地址(通用5B)";
    const string ErJi = "欧标二级地址(通用5B)";
    const string ZhongGuo = "中国(通用)";

    /// <summary>
    /// Strips spaces so expected frames can be written as grouped hex.
    /// </summary>
    static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

    // 欧标长帧: 68 L L 68, C, A(5), CI, ID(7-10), CSH(11-12), 13-18, 记录从 19 开始, 校验和, 16
    static byte[] EuFrame(string records)
    {
        byte[] body = Hex("08 05 72 78 56 34 12 AB CD 01 07 00 00 00 00 " + records);
        // The checksum is the byte sum, wrapping at 256, of everything between the second 0x68 and
        // the checksum itself.
        byte sum = 0;
        foreach (byte b in body) { sum += b; }
        return new byte[] { 0x68, (byte)body.Length, (byte)body.Length, 0x68 }
            .Concat(body).Concat(new byte[] { sum, 0x16 }).ToArray();
    }

    static MbusModel Read(string YBCS, byte[] reply) => new Mbus_Info().R_Data(YBCS, reply, (uint)reply.Length);

    [Fact]
    public void S_Data_BuildsEachProtocolsRequest()
    {
        Mbus_Info info = new Mbus_Info();
        // Address "200" is 0xC8, and the checksum is 5B+C8 = 0x123, kept as 0x23.
        Assert.Equal(Hex("10 5B C8 23 16"), info.S_Data(YiJi, "", "", "200"));
        // The secondary address is sent low byte first (78 56 34 12), followed by four FF bytes.
        Assert.Equal(Hex("68 0B 0B 68 53 FD 52 78 56 34 12 FF FF FF FF B2 16"), info.S_Data(ErJi, "", "", "12345678"));
        Assert.Equal(Hex("FE FE FE FE FE 68 10 77 66 55 44 33 22 11 01 03 90 1F 12 19 16"),
            info.S_Data(ZhongGuo, "冷水水表", "0", "11223344556677"));
        // PX "1" swaps the two identifier bytes from 90 1F to 1F 90; everything else is unchanged.
        Assert.Equal(Hex("FE FE FE FE FE 68 10 77 66 55 44 33 22 11 01 03 1F 90 12 19 16"),
            info.S_Data(ZhongGuo, "冷水水表", "1", "11223344556677"));
        // Index 6 follows five FE bytes and 0x68; an unrecognised meter type yields 0x20 there
        // instead of the cold-water 0x10.
        Assert.Equal(0x20, info.S_Data(ZhongGuo, "未知", "0", "11223344556677")[6]);
        Assert.Empty(info.S_Data("未知", "", "", "1"));
    }

    [Fact]
    public void S_Data2_And_S_Data3_AnswerOnlyForSecondaryAddress()
    {
        Mbus_Info info = new Mbus_Info();
        Assert.Equal(Hex("10 5B FD 58 16"), info.S_Data2(ErJi));
        Assert.Equal(Hex("10 40 FD 3D 16"), info.S_Data3(ErJi));
        // Other protocols get five zero bytes, not an empty array.
        Assert.Equal(new byte[5], info.S_Data2(YiJi));
        Assert.Equal(new byte[5], info.S_Data3(ZhongGuo));
    }

    [Fact]
    public void R_Data_Eu_DecodesLongFrameRecords()
    {
        MbusModel mm = Read(YiJi, EuFrame(
            "04 13 39 30 00 00  0C 06 78 56 34 12  02 22 10 00  02 5A C8 00  02 5E 2C 01  02 62 64 00"
            + "  02 3B 10 27  06 2B 00 00 00 80 01 00"));
        Assert.True(mm.ISSUCCESS);
        Assert.Equal("5", mm.YJDZ);
        Assert.Equal("12345678", mm.EJDZ);
        Assert.Equal("ABCD", mm.CSH);
        Assert.Equal(("12.345", "m3"), (mm.LJLL, mm.LJLLDW));
        Assert.Equal(("12345678000", "wh"), (mm.LJRL, mm.LJRLDW));
        Assert.Equal(("10", "m3/h"), (mm.SSLL, mm.SSLLDW));
        Assert.Equal(("6442450944", "W"), (mm.SSRL, mm.SSRLDW));
        Assert.Equal(("16", "小时"), (mm.LJGZSJ, mm.LJGZSJDW));
        Assert.Equal(("20", "30", "-10"), (mm.GW, mm.HW, mm.WC));
    }

    [Fact]
    public void R_Data_Eu_WithoutHeaderFails()
    {
        // A frame without the 68 L L 68 header is not decoded.
        Assert.False(Read(ErJi, Hex("10 5B FD 58 16")).ISSUCCESS);
    }

    [Fact]
    public void R_Data_Eu_ReadsTariffRecordValue()
    {
        // DIF 0x84 sets the extension bit, so DIFE 0x10 follows; 0x4E20 = 20000 lands in the LJRL1
        // slot rather than LJRL.
        MbusModel mm = Read(YiJi, EuFrame("84 10 0E 20 4E 00 00"));
        Assert.Equal(("20000000000", "J"), (mm.LJRL1, mm.LJRL1DW));
    }

    [Theory]
    [InlineData("04 FB 00 10 27 00 00", "mwh")]
    [InlineData("04 FB 08 10 27 00 00", "GJ")]
    public void R_Data_Eu_DecodesFbExtensionEnergy(string record, string unit)
    {
        MbusModel mm = Read(YiJi, EuFrame(record));
        // Both rows carry 0x2710 = 10000 and decode to 1000; only the unit changes with the FB
        // extension byte.
        Assert.Equal(("1000", unit), (mm.LJRL, mm.LJRLDW));
    }

    [Fact]
    public void R_Data_China_DecodesWaterReply()
    {
        // Address bytes sit at 2-8; this water reply yields EJDZ from bytes 2-6 reversed and CSH
        // from bytes 7-8 in order.
        MbusModel mm = Read(ZhongGuo, Hex("68 10 11 22 33 44 55 66 77 81 16 90 1F 00 78 56 34 12 2C 16"));
        Assert.True(mm.ISSUCCESS);
        Assert.Equal("5544332211", mm.EJDZ);
        Assert.Equal("6677", mm.CSH);
        Assert.Equal("12345678", mm.LJSL);
    }

    // 热量表回复: 地址 2-8, 读数各 4 字节加 1 个单位字节从 14 开始, 温度 39-44, 工作时间 45-47, 状态 55-56, 58 为 16
    static byte[] HeatReply() => Hex("68 20 11 22 33 44 55 66 77 81 2E 90 1F 00"
        + " 34 12 00 00 02  78 56 00 00 03  11 00 00 00 02  22 00 00 00 03  33 00 00 00 01"
        + " 50 70 00  25 50 00  56 34 12  00 00 00 00 00 00 00  34 12  00 16");

    [Fact]
    public void R_Data_China_DecodesHeatReply()
    {
        MbusModel mm = Read(ZhongGuo, HeatReply());
        Assert.True(mm.ISSUCCESS);
        Assert.Equal("77665544332211", mm.EJDZ);
        Assert.Equal(("1234", "MJ"), (mm.LJLENL, mm.LJLENLDW));
        Assert.Equal(("5678", "GJ"), (mm.LJRL, mm.LJRLDW));
        Assert.Equal(("11", "Mw"), (mm.SSRL, mm.SSRLDW));
        Assert.Equal(("22", "L/h"), (mm.SSLL, mm.SSLLDW));
        Assert.Equal(("33", "L"), (mm.LJLL, mm.LJLLDW));
        // Temperatures are 3-byte BCD with two decimals: 50 70 00 reads 70.50, and WC is the 20.25
        // difference.
        Assert.Equal(("70.5", "50.25", "20.25"), (mm.GW, mm.HW, mm.WC));
        Assert.Equal("123456", mm.LJGZSJ);
        Assert.Equal("1234", mm.ZTZ);
    }

    [Fact]
    public void R_Data_China_RejectsBadReplies()
    {
        // Control byte 0x01 in place of 0x81 must fail.
        Assert.False(Read(ZhongGuo, Hex("68 10 11 22 33 44 55 66 77 01 16 90 1F 00 78 56 34 12 2C 16")).ISSUCCESS);
        byte[] heat = HeatReply();
        // Clearing the closing 0x16 must fail.
        heat[58] = 0x00;
        Assert.False(Read(ZhongGuo, heat).ISSUCCESS);
        heat = HeatReply();
        // Index 1 is 0x10 in the water reply and 0x20 here; 0x30 must be rejected.
        heat[1] = 0x30;
        Assert.False(Read(ZhongGuo, heat).ISSUCCESS);
    }

    [Fact]
    public void GetBCD_ReadsLowPairFirstAndDropsBadHighNibble()
    {
        // Bytes are read low pair first, so 78 56 34 12 gives 12345678.
        Assert.Equal(12345678f, Mbus_Info.getBCD(Hex("78 56 34 12"), 0, 4));
        // An invalid high nibble F is dropped, leaving 5.
        Assert.Equal(5f, Mbus_Info.getBCD(Hex("F5"), 0, 1));
    }
}
