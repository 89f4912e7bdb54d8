/*
 * Splits a string of addresses into trimmed entries at any separator character outside double
 * quotes; quote characters stay in the entries, and blank entries are dropped.
 */
using System.Collections.Generic;

namespace CLR_EmailParser
{
    internal class EmailParser
    {
        public static string[] SplitAddresses(string addresses, List<char> separators)
        {
            var ret = new List<string>();
            var inQuote = false;
            var sb = new System.Text.StringBuilder();
            string trimmed = null;
            foreach (var ch in addresses)
            {
                if (ch == '"')
                {
                    // Each quote flips the state, so with ',' the text "Doe, J" <j@x>, a@b yields
                    // two entries.
                    inQuote = !inQuote;
                    sb.Append(ch);
                }
                else if (separators.Contains(ch) && !inQuote)
                {
                    trimmed = sb.ToString().Trim();
                    if (!string.IsNullOrWhiteSpace(trimmed))
                        ret.Add(trimmed);
                    sb = new System.Text.StringBuilder();
                }
                else
                {
                    sb.Append(ch);
                }
            }
            // Flushes the text after the last separator.
            trimmed = sb.ToString().Trim();
            if (!string.IsNullOrWhiteSpace(trimmed))
                ret.Add(trimmed);
            return ret.ToArray();
        }
    }
}
