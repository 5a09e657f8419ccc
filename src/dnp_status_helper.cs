/*
 * Queries a native printer-status library and writes what it finds to standard output as
 * NAME=value lines. Main sets a filter, fills a 64-byte buffer with printer entries, and reports
 * on the first entry whose first byte equals Ds620PrinterType, using per-port calls on
 * DnpPrinterInfo. If no entry matches, or an exception is thrown, only DNPAVAILABLE=0 is written,
 * and the exit code is 1 only on an exception.
 */
using System;
using System.Runtime.InteropServices;

static class Program {
    const byte Ds620PrinterType = 20;

    static int Main() {
        try {
            DnpPrinterInfo.SetPrinterFilter(1);
            var data = new byte[64];
            // Each printer entry is 2 bytes.
            int count = DnpPrinterInfo.GetPrinterPortNum(data);
            // The entry index i doubles as the port index for the per-port calls. The offset check
            // skips entries past the 64-byte buffer if count exceeds 32.
            for (int i = 0; i < count; i++) {
                int offset = i * 2;
                if (offset < data.Length && data[offset] == Ds620PrinterType) {
                    int initialCount = DnpPrinterInfo.GetInitialMediaCount(i);
                    int status = DnpPrinterInfo.GetStatus(i);
                    int remaining = DnpPrinterInfo.GetMediaCounter(i);
                    int life = DnpPrinterInfo.GetCounterL(i);

                    WriteField("DNPAVAILABLE", "1");
                    WriteField("DNPSTATUS", status.ToString());
                    WriteField("DNPMEDIATYPE", MediaTypeFromInitialCount(initialCount));
                    WriteField("DNPREMAINING", remaining.ToString());
                    WriteField("DNPINITIAL", initialCount.ToString());
                    WriteField("DNPLIFE", life.ToString());
                    // Only the first matching entry is reported; any later ones are ignored.
                    return 0;
                }
            }
            WriteField("DNPAVAILABLE", "0");
            return 0;
        } catch (Exception ex) {
            WriteField("DNPAVAILABLE", "0");
            Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// For example, 400 maps to "4x6"; any count not listed gives an empty string, written as
    /// "DNPMEDIATYPE=".
    /// </summary>
    static string MediaTypeFromInitialCount(int initialCount) {
        switch (initialCount) {
            case 230:
                return "5x7";
            case 200:
                return "6x8";
            case 400:
                return "4x6";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Null becomes empty and CR or LF become spaces, so "a\r\nb" prints as "a  b" and each field
    /// stays on one line.
    /// </summary>
    static void WriteField(string name, string value) {
        Console.WriteLine(name + "=" + (value ?? string.Empty).Replace("\r", " ").Replace("\n", " "));
    }
}

/// <summary>
/// If the DLL at this fixed path cannot be loaded, the first call throws, and Main reports
/// DNPAVAILABLE=0.
/// </summary>
static class DnpPrinterInfo {
    const string DllPath = @"C:\DNPPIA\PrinterInfo\cspstat.dll";

    [DllImport(DllPath, EntryPoint = "SetPrinterFilter", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int SetPrinterFilter(int filter);

    [DllImport(DllPath, EntryPoint = "GetPrinterPortNum", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int GetPrinterPortNum([Out] byte[] data);

    [DllImport(DllPath, EntryPoint = "GetStatus", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int GetStatus(int port);

    [DllImport(DllPath, EntryPoint = "GetMediaCounter", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int GetMediaCounter(int port);

    [DllImport(DllPath, EntryPoint = "GetInitialMediaCount", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int GetInitialMediaCount(int port);

    [DllImport(DllPath, EntryPoint = "GetCounterL", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int GetCounterL(int port);
}
