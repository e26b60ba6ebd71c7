using System;
using System.Collections.Generic;
using System.Data;
using SYTAREX.Services;

/// <summary>
/// Connects to the IW host on 127.0.0.1:750, sets two variables, reads them back, reads one table
/// and prints what came back.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        IWSocketService2 iw = new IWSocketService2();
        if (!iw.Connect())
        {
            Console.WriteLine("No IW host answers on 127.0.0.1:750.");
            return 1;
        }

        iw.IWSetVariables("Level", "3.5", "Mode", "Auto");
        foreach (KeyValuePair<string, string> variable in iw.IWGetVariables("Level", "Mode"))
            Console.WriteLine("{0} = {1}", variable.Key, variable.Value);

        DataTable table = iw.IWGetTable("Pumps");
        Console.WriteLine("Table Pumps:");
        foreach (DataColumn column in table.Columns)
            Console.Write("{0,-8}", column.ColumnName);
        Console.WriteLine();
        foreach (DataRow row in table.Rows)
        {
            foreach (object value in row.ItemArray)
                Console.Write("{0,-8}", value);
            Console.WriteLine();
        }

        iw.Disconnect();
        return 0;
    }
}
