/*
 * Checks the report importer against two sample statements and a missing path, then checks Main's
 * printed output. Wczytaj sets the pl-PL culture before each import, matching what Main sets.
 * CurrentCulture and Console.Out are both shared, so the output test puts Console.Out back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

namespace Forex.Tests
{
    public class import_htmlTests
    {
        /// <summary>
        /// Sample reports are found in a data folder beside the test binaries, not beside the
        /// source.
        /// </summary>
        static readonly string s_mt4 = Path.Combine(AppContext.BaseDirectory, "data", "mt4.htm");
        static readonly string s_mt5 = Path.Combine(AppContext.BaseDirectory, "data", "mt5.htm");

        static List<import_html.html> Wczytaj(string path)
        {
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
            return new import_html().WczytajHTML(path);
        }

        /// <summary>
        /// Both sides go in as seven-element arrays, so a failure shows every field together; the
        /// swap, profit and commission doubles must match exactly.
        /// </summary>
        static void Sprawdz(import_html.html h, string s_ticket, string s_open, string s_close, string s_type, double d_swap, double d_profit, double d_commission)
        {
            Assert.Equal(new object[] { s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission },
                new object[] { h.ticket, h.open, h.close, h.type, h.swap, h.profit, h.commission });
        }

        [Fact]
        public void Mt4Statement()
        {
            List<import_html.html> l_html = Wczytaj(s_mt4);

            // header, 1001, 1002 (line starting with a quote), fee 1004; cancelled 1003 and 1005 after Open Trades: are not returned
            Assert.Equal(4, l_html.Count);
            // The first record carries report header data rather than a trade: the open field
            // holds the account number, close the name, and type the currency, with all amounts
            // zero.
            Sprawdz(l_html[0], "header", "2089012345", "Jan Kowalski", "USD", 0, 0, 0);
            Sprawdz(l_html[1], "1001", "2020.01.02 10:00:00", "2020.01.02 12:00:00", "buy", -0.15, 50, -0.7);
            Assert.Equal(s_mt4, l_html[1].path);
            Sprawdz(l_html[2], "1002", "2020.01.05 11:00:00", "2020.01.06 15:00:00", "sell", -2.1, -1234.5, -7);
            Sprawdz(l_html[3], "1004", "2020.01.07 08:00:00", "2020.01.07 08:00:00", "balance", 0, -2.5, 0);
        }

        [Fact]
        public void Mt5Report()
        {
            List<import_html.html> l_html = Wczytaj(s_mt5);

            // the position 1999 before Deals is skipped; the short row 2002 ends reading, so 2003 is not returned
            Assert.Equal(2, l_html.Count);
            Sprawdz(l_html[0], "header", "12345678", "Jan Kowalski", "EUR", 0, 0, 0);
            Sprawdz(l_html[1], "2001", "2020.02.03 10:00:00", "2020.02.03 10:00:00", "buy", -0.12, 12.4, -0.35);
            Assert.Equal(s_mt5, l_html[1].path);
        }

        [Fact]
        public void MissingFileGivesEmptyList()
        {
            // A path that does not exist is expected to give an empty list rather than throw.
            Assert.Empty(Wczytaj(Path.Combine(AppContext.BaseDirectory, "data", "missing.htm")));
        }

        [Fact]
        public void StartPrintsRecordsUnderPolishCulture()
        {
            // Main starts under the invariant culture, so the comma decimals expected below (for
            // example "-0,15") prove that Main switches to pl-PL itself.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            TextWriter tw_out = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                Program.Main(new string[] { s_mt4 });
            }
            finally
            {
                Console.SetOut(tw_out);
            }

            // RemoveEmptyEntries drops the empty string after the last newline, so exactly four
            // record lines remain.
            string[] lines = sw.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            Assert.Equal("header\t2089012345\tJan Kowalski\tUSD\t0\t0\t0", lines[0]);
            Assert.Equal("1001\t2020.01.02 10:00:00\t2020.01.02 12:00:00\tbuy\t-0,15\t50\t-0,7", lines[1]);
        }
    }
}
