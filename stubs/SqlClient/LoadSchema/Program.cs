// Stands in for running the schema scripts in SQL Server Management Studio: loads each given T-SQL file
// into the MariaDB stand-in through SqlHelper (and so through its T-SQL rewrite).
// Usage: LoadSchema.exe "<connection string>" file1.sql [file2.sql ...]
using System;
using System.IO;
using LORVAVEX.PROCNASA.DataAccess;

public static class Program
{
    public static int Main(string[] args)
    {
        for (int i = 1; i < args.Length; i++)
        {
            try
            {
                SqlHelper.ExecuteNonQuery(File.ReadAllText(args[i]), args[0]);
                Console.WriteLine("Cargado: " + Path.GetFileName(args[i]));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(Path.GetFileName(args[i]) + ": " + ex.Message);
                return 1;
            }
        }
        return 0;
    }
}
