/*
 * Exposes a SQL Server table-valued function that splits an address list into one row per address.
 * SplitAddresses scans the text once, tracking quote state and bracket depth, and wraps each
 * trimmed piece in an AddressProperties. SQL Server then calls FillAddresses on each returned
 * element to fill the Address column.
 */
using Microsoft.SqlServer.Server;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Text;

public class UserDefinedFunctions
{
    [SqlFunction(FillRowMethodName = "FillAddresses", TableDefinition = "Address NVARCHAR(MAX)")]
    public static IEnumerable SplitAddresses(string addresses, string separators)
    {
        var listSeparators = new List<char>();
        var addressList = new ArrayList();
        var inQuotes = false;
        var openBrackets = 0;
        var sb = new StringBuilder();

        string trimmed = null;

        // Every character of separators counts as a separator.
        foreach (var sep in separators)
        {
            listSeparators.Add(sep);
        }

        // An empty list or SQL NULL gives no row.
        if (string.IsNullOrEmpty(addresses))
            return addressList.ToArray();

        // Appends the first separator when the text does not end in one, so "a@b;c@d" with ";,"
        // becomes "a@b;c@d;" and the last address is flushed inside the loop.
        if (!listSeparators.Contains(addresses[addresses.Length - 1]))
            addresses = addresses + separators.Substring(0, 1);

        foreach (var ch in addresses)
        {
            switch (ch)
            {
                case '"':
                    // A double quote opens or closes a quoted name.
                    inQuotes = !inQuotes;
                    sb.Append(ch);
                    break;

                case '<':
                case '>':
                case '(':
                case ')':
                    // '<' and '(' open a bracket, '>' and ')' close one, inside quotes too.
                    openBrackets += ch == '<' || ch == '(' ? 1 : -1;
                    sb.Append(ch);
                    break;

                default:
                    if (listSeparators.Contains(ch) && !inQuotes && openBrackets == 0)
                    {
                        trimmed = sb.ToString().Trim();
                        if (!string.IsNullOrWhiteSpace(trimmed)) addressList.Add(new AddressProperties(trimmed));
                        sb = new StringBuilder();
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                    break;
            }
        }

        // Catches text still in the buffer, such as a tail whose final separator fell inside
        // unclosed quotes or brackets.
        trimmed = sb.ToString().Trim();
        if (!string.IsNullOrWhiteSpace(trimmed))
            addressList.Add(new AddressProperties(trimmed));

        return addressList.ToArray();
    }

    private class AddressProperties
    {
        public SqlString Address;

        public AddressProperties(SqlString address)
        {
            Address = address;
        }
    }

    /// <summary>
    /// Fill-row method named in the SqlFunction attribute; it copies one element's address to the
    /// output column.
    /// </summary>
    public static void FillAddresses(object objAddressProperties, out SqlString address)
    {
        var addressProperties = (AddressProperties)objAddressProperties;

        address = addressProperties.Address;
    }
}
