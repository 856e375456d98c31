/*
 * Runs three independent demonstrations in turn and writes each result to the console: an address
 * built from separate fields, a SQL query assembled from a select list, a table and two clauses
 * together with the parameters it holds, and a one-sheet Excel XML workbook that is saved to the
 * temporary folder and then loaded again.
 */
using System;
using System.IO;
using Klasses;
using Klasses.Excel;

namespace Example
{
    /// <summary>
    /// Shows a few of the library's calls and prints what they give.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("A formatted address:");
            Console.WriteLine(StringRoutines.FormatAddress("Ada", "", "Lovelace", "Analytical Engines",
                "12 St James's Square", "", "London", "", "SW1Y 4JH", "United Kingdom"));

            SqlQueryBuilder query = new SqlQueryBuilder("SELECT id, name", "customers", "name");
            query.AddClause("city = @0", "London");
            query.AddClause("balance > @0", 100);
            // Query and GetParameters are read only after Build has run.
            query.Build();
            Console.WriteLine("A built query: " + query.Query);
            Console.WriteLine("Its parameters: " + string.Join(", ", query.GetParameters()));

            ExcelXml excel = new ExcelXml();
            Worksheet sheet = new Worksheet();
            sheet.Table.Rows.Add(new Row(new Cell("Name"), new Cell("Phone")));
            sheet.Table.Rows.Add(new Row(new Cell("Ada"), new Cell(StringRoutines.FormatPhoneNumber("2025550143"))));
            excel.Workbook.Worksheets.Add(sheet);
            string fileName = Path.Combine(Path.GetTempPath(), "example-workbook.xml");
            excel.Serialize(fileName, true);
            // The count is taken from the workbook loaded back from the saved file, not from the
            // object built above.
            Console.WriteLine("An Excel XML workbook written to " + fileName + ", " +
                ExcelXml.Deserialize(fileName).Workbook.Worksheets[0].Table.Rows.Count + " rows read back.");
        }
    }
}
