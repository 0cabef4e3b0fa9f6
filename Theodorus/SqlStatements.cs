using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Theodorus
{
    /// <summary>
    /// Splits query text into the statements that run one at a time.
    /// </summary>
    internal static class SqlStatements
    {
        [DllImport("e_sqlite3", CallingConvention = CallingConvention.Cdecl)]
        private static extern int sqlite3_complete(byte[] sql);

        /// <summary>
        /// Splits at each ';' that ends a statement. A ';' inside a string literal, quoted name,
        /// comment or trigger body stays in its statement, as SQLite's own sqlite3_complete judges.
        /// The ';' that ends a statement is dropped; text after the last one is the last piece.
        /// </summary>
        public static IEnumerable<string> Split(string queryString)
        {
            string statement = null;
            foreach (var piece in queryString.Split(';'))
            {
                statement = statement == null ? piece : statement + ";" + piece;
                if (sqlite3_complete(Encoding.UTF8.GetBytes(statement + ";\0")) != 0)
                {
                    yield return statement;
                    statement = null;
                }
            }
            if (statement != null)
                yield return statement;
        }
    }
}
