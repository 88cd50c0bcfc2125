/*
 * Turns account statement HTML files into a flat list of html entries: header entries with
 * account, name and currency, plus one entry per fee or trade row. WczytajHTML is the entry point;
 * it scans line by line for header labels, fee rows and closed-trade rows, and stops at "Open
 * Trades:". On a "MetaTrader 5" line it closes the file and returns what WczytajHTML_Meta5 reads
 * from the same path instead. Both readers cut each line on '<', take cells at fixed piece
 * indices, and swap '.' for ',' before parsing numbers. Any exception ends the read, and the
 * entries gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Forex
{
    /// <summary>
    /// Holds no state; each method opens, reads and closes its own file, so one instance can parse
    /// any number of files.
    /// </summary>
    class import_html
    {
        /// <summary>
        /// One parsed entry. Fee and trade rows fill the fields as named, with path set to the
        /// source file. Header entries reuse this shape: ticket is the literal "header", open holds
        /// the account, close the name, type the currency, the numbers are 0 and path is empty.
        /// </summary>
        public class html
        {
            public string ticket = "";
            public string open = "";
            public string close = "";
            public string type = "";
            public double swap = 0;
            public double profit = 0;
            public double commission = 0;
            public string path;

            public html(string s_ticket, string s_open, string s_close,string s_type, double d_swap, double d_profit, double d_commission, string s_path)
            {
                ticket = s_ticket;
                open = s_open;
                close = s_close;
                type = s_type;
                swap = d_swap;
                profit = d_profit;
                commission = d_commission;
                path = s_path;
            }
        }

        public import_html()
        {
        }

        /// <summary>
        /// Header values come from the line after each label. Rows are only considered once a line
        /// containing "Deals" has been seen, and from then on fee and deal rows become entries in
        /// file order. If the file cannot be opened, the list comes back empty.
        /// </summary>
        public List <html> WczytajHTML_Meta5(string path)
        {
            List<html> l_html = new List<html>();
            try
            {
                using TextReader html = new StreamReader(path);
                string line = html.ReadLine();

                string s_account = "";
                string s_name = "";
                string s_currency = "";

                int i = 0;

                bool b_meta4 = false;
                bool b_deals = false;
                while (line != null)
                {
                    if (line.Contains("Account:"))
                    {
                        // The value sits on the next line, which the later checks in this pass
                        // then also test. If the label is the last line, ReadLine returns null,
                        // Split throws, and the handler ends the read.
                        line = html.ReadLine();
                        string[] parts = line.Split(new string[] { "<b>", "&nbsp;" }, StringSplitOptions.RemoveEmptyEntries);
                        s_account = parts[1].Trim();
                        // Piece 1 is the account and piece 2 the currency with its first and last
                        // character cut off, so a piece "(X)" yields "X".
                        s_currency = parts[2].Substring(1, parts[2].Length - 2);
                    }

                    if (line.Contains("Name:"))
                    {
                        line = html.ReadLine();
                        string[] parts = line.Split(new string[] { "<b>", "</b>" }, StringSplitOptions.RemoveEmptyEntries);
                        s_name = parts[1].Trim();
                    }

                    // A header entry is added once all three values are set, in any order of
                    // labels, then they are cleared so a later label block yields its own header.
                    if (s_account != "" && s_name != "" && s_currency != "")
                    {
                        html h = new html("header", s_account, s_name, s_currency, 0, 0, 0, "");
                        l_html.Add(h);

                        s_account = "";
                        s_name = "";
                        s_currency = "";
                    }

                    // The flag is never cleared, so this line and every later one are treated as
                    // possible rows.
                    if (line.Contains("Deals"))
                    {
                        b_deals = true;

                    }

                    // The line is advanced here because continue skips the read at the bottom of
                    // the loop.
                    if (!b_deals)
                    {
                        line = html.ReadLine();
                        continue;
                    }

                    // Fee and bank-withdrawal rows have no swap or commission columns. Those are
                    // fixed at 0, the close time equals the open time, and the profit is taken from
                    // cell 10.
                    if (line.Contains("Withdrawal Fee") || line.Contains("Bank wdrl") || (line.Contains("Withdrawal #") && line.Contains("Fee")))
                    {
                   string s_ticket = "";
                   string s_open = "";
                   string s_close = "";
                   string s_type = "";
                   string s_swap = "";
                   string s_profit = "";
                   string s_commission = "";

                    // Every cut falls at a '<', so cells sit at even piece indices: for
                    // "<tr><td>7</td><td>buy</td>" piece 2 is "td>7" and piece 4 is "td>buy", and
                    // the text after the first '>' gives "7" and "buy". A cell with nested tags
                    // adds pieces and shifts every later index.
                    string[] parts = line.Split(new string[] { "<", "</td>" }, StringSplitOptions.None);

                    // A piece with no '>' gives IndexOf -1, so the whole piece is kept. Too few
                    // pieces throw and end the read through the handler.
                    s_ticket = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
                    s_open = parts[4].Substring(parts[4].IndexOf('>') + 1, parts[4].Length - parts[4].IndexOf('>') - 1);
                    s_type = parts[6].Substring(parts[6].IndexOf('>') + 1, parts[6].Length - parts[6].IndexOf('>') - 1);
                    s_close = s_open;
                    s_commission = "0";
                    s_swap = "0";
                    s_profit = parts[10].Substring(parts[10].IndexOf('>') + 1, parts[10].Length - parts[10].IndexOf('>') - 1);

                    double d_swap = 0, d_profit = 0, d_commission = 0;
                    // The swap assumes the current culture uses ',' as decimal separator; then
                    // "-3.20" becomes "-3,20" and parses to -3.2. The fixed "0" strings always
                    // parse.
                    bool bb_sw=double.TryParse(s_swap.Replace('.',','),out d_swap);
                    bool bb_pr =double.TryParse(s_profit.Replace('.', ','), out d_profit);
                    bool bb_cm=double.TryParse(s_commission.Replace('.', ','), out d_commission);

                    // A row is kept only if profit and swap both parse. A commission that fails to
                    // parse stays 0 and does not drop the row.
                    if (bb_pr && bb_sw)
                    {
                        html h = new html(s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission,path);
                        l_html.Add(h);
                    }

                }

        // deals
                if ((line.Contains("sell")  || line.Contains("buy"))  && (!line.Contains("cancelled") && !line.Contains("deleted") && !line.Contains("expiration")) && b_deals)
                {
                    string s_ticket = "";
                    string s_open = "";
                    string s_close = "";
                    string s_type = "";
                    string s_swap = "";
                    string s_profit = "";
                    string s_commission = "";

		 // Reached for lines mentioning buy or sell, unless they also mention cancelled, deleted
		 // or expiration.
		 string[] parts = line.Split(new string[] { "<", "</td>" }, StringSplitOptions.None);
		
		
                    // b_meta4 stays false in this method, so any such line with fewer than 28
                    // pieces ends the loop and later lines are never read.
                    if (parts.Length < 28 && !b_meta4)
                        break;

			// In this layout the time comes before the ticket, so open and close both take cell 2.
			// Type is in cell 8, and commission, swap and profit are in cells 18, 20 and 22.
			s_ticket = parts[4].Substring(parts[4].IndexOf('>') + 1,parts[4].Length - parts[4].IndexOf('>') - 1);
            		s_open = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
            		s_type = parts[8].Substring(parts[8].IndexOf('>') + 1, parts[8].Length - parts[8].IndexOf('>') - 1);
            		s_close = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
            		s_commission = parts[18].Substring(parts[18].IndexOf('>') + 1, parts[18].Length - parts[18].IndexOf('>') - 1);
            		s_swap = parts[20].Substring(parts[20].IndexOf('>') + 1, parts[20].Length - parts[20].IndexOf('>') - 1);
            		s_profit = parts[22].Substring(parts[22].IndexOf('>') + 1, parts[22].Length - parts[22].IndexOf('>') - 1);

                    double d_swap = 0, d_profit = 0, d_commission = 0;
                    bool bb_sw = double.TryParse(s_swap.Replace('.', ','), out d_swap);
                    bool bb_pr = double.TryParse(s_profit.Replace('.', ','), out d_profit);
                    bool bb_cm = double.TryParse(s_commission.Replace('.', ','), out d_commission);

                    // A row whose swap or profit cell is not numeric adds nothing.
                    if (bb_sw && bb_pr)
                    {
                        html h = new html(s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission, path);
                        l_html.Add(h);
                    }
                }

                    // A line that matched the fee test still reaches the deal test above, so both
                    // branches can act on one line.
                    line = html.ReadLine();

                    i++;
                }

                html.Close();
            }
            catch (Exception e)
            {
                // A failed open, a missing value line or a short row ends up here; the entries
                // added before the failure are returned below.
                string error = e.Message + ", " + e.StackTrace;
            }

            return l_html;
        }
        /// <summary>
        /// Reads header labels, fee rows and closed-trade rows until "Open Trades:" or the end of
        /// file. A "MetaTrader 5" line seen first switches to WczytajHTML_Meta5, whose list
        /// replaces any entries gathered here.
        /// </summary>
        public List<html> WczytajHTML(string path)
        {
            List<html> l_html = new List<html>();
            try
            {
                using TextReader html = new StreamReader(path);
                string line = html.ReadLine();

                string s_account = "";
                string s_name = "";
                string s_currency = "";

                int i = 0;

                bool b_meta4 = false;
                bool b_deals = false;
                while (line != null)
                {
                    // Rows after this marker never become entries.
                    if (line.Contains("Open Trades:"))
                    {
                        html.Close();
                        return l_html;
                    }
                    // The reader is closed before the other method reopens the same path; the
                    // using declaration disposes it again on return, which StreamReader allows.
                    if (line.Contains("MetaTrader 5"))
                    {
                        b_meta4 = true;
                        html.Close();
                        l_html = WczytajHTML_Meta5(path);

                        return l_html;
                    }


                    if (line.Contains("Account:"))
                    {
                        // Label and value share one line here. For "<tr><td>Account: 123</td>" the
                        // pieces are "", "tr>", "td>Account", " 123" and "/td>", so piece 3
                        // trimmed is "123"; a value holding ':' or '<' is cut short.
                        string[] parts = line.Split(new char[] { '<', ':' });

                        s_account = parts[3].Trim();
                    }

                    if (line.Contains("Name:"))
                    {
                        // Same split and piece 3 as the account label.
                        string[] parts = line.Split(new char[] { '<', ':' });

                        s_name = parts[3].Trim();
                    }

                    if (line.Contains("Currency:"))
                    {
                        string[] parts = line.Split(new char[] { '<', ':' });

                        s_currency = parts[3].Trim();
                    }

                    // Same pairing as in WczytajHTML_Meta5: one header once all three are set,
                    // then a reset.
                    if (s_account != "" && s_name != "" && s_currency != "")
                    {
                        html h = new html("header", s_account, s_name, s_currency, 0, 0, 0, "");
                        l_html.Add(h);

                        s_account = "";
                        s_name = "";
                        s_currency = "";
                    }

                   
                    // Same fee handling as in WczytajHTML_Meta5: swap and commission are fixed at 0,
                    // and the close time equals the open time.
                    if (line.Contains("Withdrawal Fee") || line.Contains("Bank wdrl") || (line.Contains("Withdrawal #") && line.Contains("Fee")) )
                    {
                    string s_ticket = "";
                    string s_open = "";
                    string s_close = "";
                    string s_type = "";
                    string s_swap = "";
                    string s_profit = "";
                    string s_commission = "";

				   // Same cell positions as the fee branch of WczytajHTML_Meta5.
				   string[] parts = line.Split(new string[] { "<", "</td>" }, StringSplitOptions.None);

                    s_ticket = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
                    s_open = parts[4].Substring(parts[4].IndexOf('>') + 1, parts[4].Length - parts[4].IndexOf('>') - 1);
                    s_type = parts[6].Substring(parts[6].IndexOf('>') + 1, parts[6].Length - parts[6].IndexOf('>') - 1);
                    s_close = s_open;
                    s_commission = "0";
                    s_swap = "0";
                    s_profit = parts[10].Substring(parts[10].IndexOf('>') + 1, parts[10].Length - parts[10].IndexOf('>') - 1);


                    double d_swap = 0, d_profit = 0, d_commission = 0;
                    bool bb_sw=double.TryParse(s_swap.Replace('.',','),out d_swap);
                    bool bb_pr = double.TryParse(s_profit.Replace('.', ','), out d_profit);
                    bool bb_cm=double.TryParse(s_commission.Replace('.', ','), out d_commission);

                    if (bb_pr && bb_sw)
                    {
                        html h = new html(s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission,path);
                        l_html.Add(h);
                    }
                    
                }


// closed trades

                if ((line.Contains("sell") || line.Contains("buy")) && (!line.Contains("cancelled") && !line.Contains("deleted") && !line.Contains("expiration")) && !b_meta4)
                {
                    string s_ticket = "";
                    string s_open = "";
                    string s_close = "";
                    string s_type = "";
                    string s_swap = "";
                    string s_profit = "";
                    string s_commission = "";

                       // A line starting with a quote lacks the row and cell tags; the prefix
                       // restores them so the ticket lands in piece 2 again. For "\" x>7</td>" the
                       // rebuilt line is "<tr align=right><td x>7</td>", whose piece 2 is "td
                       // x>7", giving "7".
                       if(line.StartsWith("\""))
                       {
                                line = "<tr align=right><td" + line.Substring(1);
                       }

			string[] parts = line.Split(new string[] { "<", "</td>" }, StringSplitOptions.None);
		
                    // Any closed-trade row shorter than 28 pieces ends reading of the whole file.
                    // Cell 28 must exist for the profit.
                    if (parts.Length < 28 && !b_meta4)
                        break;

			// Closed-trade layout: ticket in cell 2, open in 4, type in 6, close in 18, commission
			// in 22, swap in 26 and profit in 28.
			s_ticket = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
            		s_open = parts[4].Substring(parts[4].IndexOf('>') + 1, parts[4].Length - parts[4].IndexOf('>') - 1);
            		s_type = parts[6].Substring(parts[6].IndexOf('>') + 1, parts[6].Length - parts[6].IndexOf('>') - 1);
            		s_close = parts[18].Substring(parts[18].IndexOf('>') + 1, parts[18].Length - parts[18].IndexOf('>') - 1);
            		s_commission = parts[22].Substring(parts[22].IndexOf('>') + 1, parts[22].Length - parts[22].IndexOf('>') - 1);
            		s_swap = parts[26].Substring(parts[26].IndexOf('>') + 1, parts[26].Length - parts[26].IndexOf('>') - 1);
            		s_profit = parts[28].Substring(parts[28].IndexOf('>') + 1, parts[28].Length - parts[28].IndexOf('>') - 1);

                    double d_swap = 0, d_profit = 0, d_commission = 0;
                    // Same '.'-to-',' parse as the fee rows; an unparsed commission stays 0.
                    bool bb_sw = double.TryParse(s_swap.Replace('.',','), out d_swap);
                    bool bb_pr = double.TryParse(s_profit.Replace('.', ','), out d_profit);
                    bool bb_cm = double.TryParse(s_commission.Replace('.', ','), out d_commission);

                    if (bb_sw && bb_pr)
                    {
                        html h = new html(s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission, path);
                        l_html.Add(h);
                    }
                    

                }
		
		
                    // Same deal layout as in WczytajHTML_Meta5. This branch only runs while
                    // b_deals is true.
                    if ((line.Contains("sell") || line.Contains("buy")) && (!line.Contains("cancelled") && !line.Contains("deleted") && !line.Contains("expiration")) && b_deals)
                    {
                        string s_ticket = "";
                        string s_open = "";
                        string s_close = "";
                        string s_type = "";
                        string s_swap = "";
                        string s_profit = "";
                        string s_commission = "";

                        string[] parts = line.Split(new string[] { "<", "</td>" }, StringSplitOptions.None);
                        if (parts.Length < 28 && !b_meta4)
                            break;

                        s_ticket = parts[4].Substring(parts[4].IndexOf('>') + 1, parts[4].Length - parts[4].IndexOf('>') - 1);
                        s_open = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
                        s_type = parts[8].Substring(parts[8].IndexOf('>') + 1, parts[8].Length - parts[8].IndexOf('>') - 1);
                        s_close = parts[2].Substring(parts[2].IndexOf('>') + 1, parts[2].Length - parts[2].IndexOf('>') - 1);
                        s_commission = parts[18].Substring(parts[18].IndexOf('>') + 1, parts[18].Length - parts[18].IndexOf('>') - 1);
                        s_swap = parts[20].Substring(parts[20].IndexOf('>') + 1, parts[20].Length - parts[20].IndexOf('>') - 1);
                        s_profit = parts[22].Substring(parts[22].IndexOf('>') + 1, parts[22].Length - parts[22].IndexOf('>') - 1);

                        double d_swap = 0, d_profit = 0, d_commission = 0;
                        bool bb_sw = double.TryParse(s_swap.Replace('.', ','), out d_swap);
                        bool bb_pr = double.TryParse(s_profit.Replace('.', ','), out d_profit);
                        bool bb_cm = double.TryParse(s_commission.Replace('.', ','), out d_commission);

                        if (bb_sw && bb_pr)
                        {
                            html h = new html(s_ticket, s_open, s_close, s_type, d_swap, d_profit, d_commission, path);
                            l_html.Add(h);
                        }
                    }

                    // Each branch that neither returns nor breaks falls through to this read, so
                    // every line is visited once and may be handled by several branches.
                    line = html.ReadLine();

                    i++;
                }

                html.Close();
            }
            catch (Exception e)
            {
                // The entries added before the failure are returned; a switch to WczytajHTML_Meta5
                // has already returned inside the try.
                string error = e.Message + ", " + e.StackTrace;
            }

            return l_html;
        }
    }
}
