using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Reflection;
using CLR_EmailParser;
using Microsoft.SqlServer.Server;
using Xunit;

public class SplitAddressesTests
{
    // Does SQL Server's part: calls the fill-row method that the SqlFunction attribute names once per element.
    private static string[] Rows(string addresses, string separators)
    {
        var function = typeof(UserDefinedFunctions).GetMethod("SplitAddresses");
        var fillRowName = function.GetCustomAttribute<SqlFunctionAttribute>().FillRowMethodName;
        var fillRow = typeof(UserDefinedFunctions).GetMethod(fillRowName);
        var rows = new List<string>();
        foreach (var element in (IEnumerable)function.Invoke(null, new object[] { addresses, separators }))
        {
            var args = new object[] { element, null };
            fillRow.Invoke(null, args);
            rows.Add(((SqlString)args[1]).Value);
        }
        return rows.ToArray();
    }

    [Fact]
    public void TableValuedFunctionGivesOneAddressRowPerAddress()
    {
        Assert.Equal(new[] { "\"Doe, John\" <jd@x.com>", "b@y.com", "c@z.com" },
            Rows("\"Doe, John\" <jd@x.com>; b@y.com;; c@z.com", ";,"));
        Assert.Empty(Rows("", ";,"));   // an empty list or SQL NULL gives no row
        Assert.Empty(Rows(null, ";,"));
    }

    [Theory]
    [InlineData("a@x.com, b@y.com; c@z.com", "a@x.com|b@y.com|c@z.com")]        // several separator characters
    [InlineData("a@x.com; ;, b@y.com", "a@x.com|b@y.com")]                        // empty and blank pieces give no row
    [InlineData("a@x.com; b@y.com;", "a@x.com|b@y.com")]                          // input already ends with a separator
    [InlineData("Doe <jd,x@x.com> (Sales; EMEA), b@y.com", "Doe <jd,x@x.com> (Sales; EMEA)|b@y.com")] // separators inside brackets
    [InlineData("O'Brien <ob@x.com>; b@y.com", "O'Brien <ob@x.com>|b@y.com")]     // an apostrophe is an ordinary character
    [InlineData("\"Doe (Sales, EMEA)\" <jd@x.com>, b@y.com", "\"Doe (Sales, EMEA)\" <jd@x.com>|b@y.com")] // bracket inside quotes
    public void TableValuedFunctionSplitsOnlyOutsideQuotesAndBrackets(string addresses, string expected)
    {
        Assert.Equal(expected.Split('|'), Rows(addresses, ";,"));
    }

    // The quoted separator is kept, the blank piece dropped, and the text after the last separator flushed.
    [Fact]
    public void EmailParserSplitsOutsideQuotes()
    {
        Assert.Equal(new[] { "\"Doe, John\" <jd@x.com>", "b@y.com" },
            EmailParser.SplitAddresses("\"Doe, John\" <jd@x.com>; ; b@y.com", new List<char> { ';', ',' }));
    }
}
