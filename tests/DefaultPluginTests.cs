/*
 * Checks the SQL functions that DefaultPlugin.dll adds to SQLite. The assembly is loaded once, in
 * the static constructor. Each test then runs single-value queries, each on a fresh in-memory
 * connection, and compares what comes back. The tests cover round trips through paired functions,
 * the length and determinism of MD5, XPath output, and which inputs give SQL NULL.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Theodorus.Tests
{
    /// <summary>
    /// DefaultPlugin's SQL functions, loaded as App.OnStartup loads every "*Plugin.dll" beside the
    /// executable, before the first connection.
    /// </summary>
    public class DefaultPluginTests
    {
        static DefaultPluginTests()
        {
            // A static constructor runs before any test in the class, so the plugin is loaded
            // before the first connection opens.
            Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultPlugin.dll"));
        }

        private static object Scalar(string sql)
        {
            // Each call gets its own empty in-memory database, so queries can use only literals
            // and functions, and nothing carries over between calls.
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    // ExecuteScalar returns the first column of the first row. SQL NULL comes back
                    // as DBNull.Value and integers come back as long, which is why the asserts use
                    // DBNull.Value, 1L and 0L.
                    return command.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void RoundTripsGiveTheValueBack()
        {
            Assert.Equal("abc", Scalar("select Deserialize(Serialize('abc'))"));
            Assert.Equal("42", Scalar("select StringOfDeserialized(Serialize(42))"));
            Assert.Equal("hello hello hello", Scalar("select Decompress(Compress('hello hello hello'))"));
            Assert.Equal("aGVsbG8=", Scalar("select Base64Encode('hello')"));
            Assert.Equal(new byte[] { 1, 2, 255 }, Scalar("select Base64Decode(Base64Encode(x'0102ff'))"));
            Assert.Equal("secret", Scalar("select Decrypt(Encrypt('secret', 'pw'), 'pw')"));
        }

        [Fact]
        public void MD5GivesSixteenBytesThatFollowTheInput()
        {
            Assert.Equal(16, ((byte[])Scalar("select MD5('abc')")).Length);
            // An SQLite comparison yields the integer 1 or 0.
            Assert.Equal(1L, Scalar("select MD5('abc') = MD5('abc')"));
            Assert.Equal(0L, Scalar("select MD5('abc') = MD5('abd')"));
        }

        [Fact]
        public void XPathJoinsTheMatchingNodesOrGivesItsValue()
        {
            // Matching nodes come back joined by Environment.NewLine. A count() expression gives a
            // number, returned as the double 2.0.
            Assert.Equal("<b>1</b>" + Environment.NewLine + "<b>2</b>", Scalar("select XPath('<a><b>1</b><b>2</b></a>', '/b')"));
            Assert.Equal(2.0, Scalar("select XPath('<a><b>1</b><b>2</b></a>', 'count(/b)')"));
        }

        [Fact]
        public void DeserializingMakesNoTypeButSQLiteValues()
        {
            using (var memoryStream = new MemoryStream())
            {
                // A System.Version is a type that is not an SQLite value, so deserializing it must
                // give NULL.
                new BinaryFormatter().Serialize(memoryStream, new Version(1, 2));
                // BitConverter.ToString writes bytes as dash-separated hex pairs, so removing the
                // dashes gives the digits for an x'...' blob literal.
                var hex = BitConverter.ToString(memoryStream.ToArray()).Replace("-", "");
                Assert.Equal(DBNull.Value, Scalar("select StringOfDeserialized(x'" + hex + "')"));
            }
        }

        [Theory]
        [InlineData("select Decrypt(Encrypt('secret', 'pw'), 'other')")]
        [InlineData("select Deserialize(NULL)")]
        [InlineData("select Base64Decode('not base64!')")]
        [InlineData("select XPath('<a><b>', '/b')")]
        [InlineData("select XPath('<a><b>1</b></a>', '/c')")]
        public void FailuresGiveNull(string sql)
        {
            // The cases are a wrong password, NULL input, invalid base64, malformed XML and a path
            // with no match, and each must give NULL.
            Assert.Equal(DBNull.Value, Scalar(sql));
        }
    }
}
