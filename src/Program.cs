using System;
using System.Collections.Generic;
using System.Globalization;

namespace Forex
{
    class Program
    {
        /// <summary>
        /// Reads each report given on the command line and prints one tab-separated line per
        /// record: ticket, open, close, type, swap, profit, commission.
        /// </summary>
        public static void Main(string[] args)
        {
            // Amounts go through double.TryParse(s.Replace('.', ',')): right only under a comma decimal separator, as on the machines this was written for (else 50.00 reads as 5000).
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");

            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: dotnet run --project src -- <report.htm>...");
                return;
            }

            foreach (string path in args)
            {
                List<import_html.html> l_html = new import_html().WczytajHTML(path);
                foreach (import_html.html h in l_html)
                    Console.WriteLine(string.Join("\t", h.ticket, h.open, h.close, h.type, h.swap, h.profit, h.commission));
            }
        }
    }
}
