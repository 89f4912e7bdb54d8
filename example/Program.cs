using System;
using System.Data.SqlTypes;

// Stands in for SQL Server: calls SplitAddresses, then FillAddresses once per element, and prints each Address row.
public static class Program
{
    public static void Main(string[] args)
    {
        foreach (var element in UserDefinedFunctions.SplitAddresses(args[0], args[1]))
        {
            SqlString address;
            UserDefinedFunctions.FillAddresses(element, out address);
            Console.WriteLine(address.Value);
        }
    }
}
