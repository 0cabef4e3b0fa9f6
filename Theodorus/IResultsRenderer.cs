/*
 * Contract for collecting query errors, responses and tables into one result text, emptied by
 * Reset.
 */
using System.Data;

namespace Theodorus
{
    internal interface IResultsRenderer
    {
        void Reset();

        void AddError(string query, string errorMessage);
        void AddResponse(string query, string result);
        void AddTable(string query, DataTable table);

        string GetResults();
        bool HasResults();
    }
}
