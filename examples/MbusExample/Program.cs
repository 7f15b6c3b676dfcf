// 示例: 按协议生成请求帧, 并解析表的回复
// 用法: MbusExample <YBCS> <YBType> <PX> <YBAddress> [回复帧十六进制]
using System;
using System.Linq;
using MbusInfo;

class Program
{
    static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // The first four arguments are all required to build a request; the reply hex is optional.
        if (args.Length < 4)
        {
            Console.WriteLine("用法: MbusExample <YBCS> <YBType> <PX> <YBAddress> [回复帧十六进制]");
            return;
        }

        Mbus_Info info = new Mbus_Info();
        Console.WriteLine("S_Data:  " + Convert.ToHexString(info.S_Data(args[0], args[1], args[2], args[3])));
        // Unlike S_Data, these two requests are built from the protocol name alone.
        Console.WriteLine("S_Data2: " + Convert.ToHexString(info.S_Data2(args[0])));
        Console.WriteLine("S_Data3: " + Convert.ToHexString(info.S_Data3(args[0])));
        if (args.Length < 5)
        {
            return;
        }

        // Removing spaces lets grouped hex parse; other separators or an odd digit count make
        // FromHexString throw.
        byte[] reply = Convert.FromHexString(args[4].Replace(" ", ""));
        MbusModel mm = info.R_Data(args[0], reply, (uint)reply.Length);
        // 每个值后面跟着它的单位 (同名加 DW 的属性)
        var props = typeof(MbusModel).GetProperties();
        // Names ending in DW are skipped only when their base property exists, so a unit never
        // prints twice.
        foreach (var p in props.Where(p => !(p.Name.EndsWith("DW") && props.Any(v => v.Name + "DW" == p.Name))))
        {
            var dw = typeof(MbusModel).GetProperty(p.Name + "DW");
            Console.WriteLine(p.Name + " = " + p.GetValue(mm) + (dw == null ? "" : " " + dw.GetValue(mm)));
        }
    }
}
