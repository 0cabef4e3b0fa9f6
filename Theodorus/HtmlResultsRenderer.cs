/*
 * Builds an HTML results page from four templates read once from application resources. Each
 * error, plain response or table becomes an HTML-encoded fragment in _results. GetResults places
 * all fragments, in the order they were added, into the page's {{tables}} placeholder. Reset
 * clears only the fragments between runs, and the templates stay loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;

namespace Theodorus
{
    class HtmlResultsRenderer : IResultsRenderer
    {
        private readonly List<string> _results = new List<string>();
        private readonly string _pageTemplate;
        private readonly string _tableTemplate;
        private readonly string _errorTemplate;
        private readonly string _responseTemplate;

        /// <summary>
        /// Each template is read whole into a string here, so the Add methods later only do string
        /// replacement.
        /// </summary>
        public HtmlResultsRenderer()
        {
            using (var reader = new StreamReader(Application.GetResourceStream(new Uri("/Web/PageTemplate.html", UriKind.Relative)).Stream))
            {
                _pageTemplate = reader.ReadToEnd();
            }
            using (var reader = new StreamReader(Application.GetResourceStream(new Uri("/Web/TableTemplate.html", UriKind.Relative)).Stream))
            {
                _tableTemplate = reader.ReadToEnd();
            }
            using (var reader = new StreamReader(Application.GetResourceStream(new Uri("/Web/ErrorTemplate.html", UriKind.Relative)).Stream))
            {
                _errorTemplate = reader.ReadToEnd();
            }
            using (var reader = new StreamReader(Application.GetResourceStream(new Uri("/Web/ResponseTemplate.html", UriKind.Relative)).Stream))
            {
                _responseTemplate = reader.ReadToEnd();
            }
        }

        public void Reset()
        {
            _results.Clear();
        }

        public void AddError(string query, string errorMessage)
        {
            // Replace swaps every occurrence of a placeholder. The query is encoded first so its
            // text shows literally: "a<b" becomes "a&lt;b".
            var error = _errorTemplate.Replace("{{query}}", HttpUtility.HtmlEncode(query));
            error = error.Replace("{{result}}", HttpUtility.HtmlEncode(errorMessage));
            _results.Add(error);
        }

        public void AddResponse(string query, string result)
        {
            var response = _responseTemplate.Replace("{{query}}", HttpUtility.HtmlEncode(query));
            response = response.Replace("{{result}}", HttpUtility.HtmlEncode(result));
            _results.Add(response);
        }

        public void AddTable(string query, DataTable table)
        {
            var fragment = _tableTemplate.Replace("{{query}}", HttpUtility.HtmlEncode(query));

            // Header cells are concatenated with no separator, so columns id and name give
            // "<th>id</th><th>name</th>".
            var columnNames = table.Columns.Cast<DataColumn>().Select(item => "<th>" + HttpUtility.HtmlEncode(item.ColumnName) + "</th>").Aggregate((a, b) => a + b);
            fragment = fragment.Replace("{{coldefs}}", columnNames);

            var builder = new StringBuilder();
            foreach (DataRow row in table.Rows)
            {
                builder.AppendLine("<tr>");
                // Each cell is encoded first, then each Environment.NewLine becomes <br/> so
                // multi-line values keep their line breaks. A bare "\n" that is not the platform
                // newline stays as it is.
                builder.Append(row.ItemArray.Select(item => "<td>" + HttpUtility.HtmlEncode(item.ToString()).Replace(Environment.NewLine, "<br/>") + "</td>").Aggregate((a, b) => a + b));
                builder.AppendLine("</tr>");
            }

            // The row markup goes in whole; the newlines from AppendLine between rows are only
            // whitespace in HTML.
            fragment = fragment.Replace("{{data}}", builder.ToString());

            _results.Add(fragment);
        }

        /// <summary>
        /// Fragments are joined back to back. With none, the page shows the text No results in
        /// their place.
        /// </summary>
        public string GetResults()
        {
            return _results.Count > 0 
                ? _pageTemplate.Replace("{{tables}}", _results.Aggregate((a, b) => a + b)) 
                : _pageTemplate.Replace("{{tables}}", "No results");
        }

        public bool HasResults()
        {
            return _results.Count > 0;
        }
    }
}
