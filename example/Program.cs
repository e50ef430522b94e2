#region Using directives

using System;
using System.Collections;

using DataDynamics.ActiveReports.Converter;

#endregion

namespace ConvertReports
{
    /// <summary>
    /// ConvertReports cs|vb &lt;rpx&gt; &lt;code file&gt; [&lt;rpx&gt; &lt;code file&gt; ...]:
    /// converts the given reports in place.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3 || args.Length % 2 == 0 || (args[0] != "cs" && args[0] != "vb"))
            {
                Console.Error.WriteLine("usage: ConvertReports cs|vb <rpx> <code file> [<rpx> <code file> ...]");
                return 1;
            }

            ArrayList list = new ArrayList();
            for (int i = 1; i < args.Length; i += 2)
            {
                MisterDRPX rpx;
                rpx.rpxFileName = args[i];
                rpx.codeFileName = args[i + 1];
                list.Add(rpx);
            }

            new ARReportConverter().GoMisterD(list, args[0] == "cs" ? ARReportConverter.CSHARP_LANG : ARReportConverter.VB_LANG);
            return 0;
        }
    }
}
