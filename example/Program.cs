using System;
using System.Threading.Tasks;
using MacMBoxExport;

namespace Example
{
    public static class Program
    {
        // Passes its arguments (mode, then up to three fields) to DllFunc and prints what it returns.
        public static async Task Main(string[] args)
        {
            string[] fields = new string[4];
            // Missing arguments stay null and extra ones are dropped, so DllFunc always gets four
            // fields.
            Array.Copy(args, fields, Math.Min(args.Length, fields.Length));
            Console.WriteLine(await new MSWinClass1().DllFunc(fields[0], fields[1], fields[2], fields[3]));
        }
    }
}
