// Stand-in for the ExcelDataReader.DataSet package (not served by NuGet here): the AsDataSet extension
// over the served ExcelDataReader, with the configuration members that TelleLia calls.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataTableConfiguration
    {
        public bool UseHeaderRow { get; set; }
    }

    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>Reads every sheet into a DataTable; with UseHeaderRow the first row names the columns.</summary>
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration = null)
        {
            var dataSet = new DataSet();
            do
            {
                var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                var table = new DataTable(reader.Name);
                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            string name = tableConfiguration.UseHeaderRow ? Convert.ToString(reader.GetValue(i)) : null;
                            if (string.IsNullOrEmpty(name)) name = "Column" + i;
                            string unique = name;
                            for (int n = 1; table.Columns.Contains(unique); n++) unique = name + "_" + n;
                            // Columns are always object here. The package by default gives each
                            // column the type of its values (UseColumnDataType).
                            table.Columns.Add(unique, typeof(object));
                        }
                        first = false;
                        if (tableConfiguration.UseHeaderRow) continue;
                    }
                    var row = table.NewRow();
                    for (int i = 0; i < Math.Min(reader.FieldCount, table.Columns.Count); i++)
                    {
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                // Like the package, leave out the empty rows that no filled row follows.
                while (table.Rows.Count > 0 && Array.TrueForAll(table.Rows[^1].ItemArray, value => value is DBNull))
                {
                    table.Rows.RemoveAt(table.Rows.Count - 1);
                }
                dataSet.Tables.Add(table);
            } while (reader.NextResult());
            return dataSet;
        }
    }
}
