/*
 * Builds a plain-text report as a list of lines. Each error, response or table adds a label line,
 * the statement, its output and a blank separator line. GetResults joins all lines with the
 * platform newline. A table's output is one comma-separated line of column names, then one line
 * per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Theodorus
{
    class TextResultsRenderer : IResultsRenderer
    {
        private readonly List<string> _text = new List<string>();
        
        public void Reset()
        {
            _text.Clear();
        }

        public void AddError(string query, string errorMessage)
        {
            _text.Add("Error:");
            _text.Add(query);
            _text.Add(errorMessage);
            _text.Add("");
        }

        public void AddResponse(string query, string result)
        {
            _text.Add("Result:");
            _text.Add(query);
            _text.Add(result);
            _text.Add("");
        }

        public void AddTable(string query, DataTable table)
        {
            _text.Add("Result:");
            _text.Add(query);

            // Values are joined with bare commas and no quoting, so a value that contains a comma
            // reads as two columns.
            var columnNames = table.Columns.Cast<DataColumn>().Select(item => item.ColumnName).Aggregate((a, b) => a + "," + b);
            _text.Add(columnNames);

            foreach (DataRow row in table.Rows)
            {
                _text.Add(row.ItemArray.Select(item => item.ToString()).Aggregate((a, b) => a + "," + b));
            }
            _text.Add("");
        }

        public string GetResults()
        {
            // Aggregate without a seed needs at least one line. Save Results is enabled only when
            // HasResults is true.
            return _text.Aggregate((a, b) => a + Environment.NewLine + b);
        }

        public bool HasResults()
        {
            return _text.Count > 0;
        }
    }
}
