/*
 * Unit tests for statement splitting, the plain-text results renderer and the model's change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Theodorus.Tests
{
    public class SqlStatementsTests
    {
        [Fact]
        public void SplitKeepsSemicolonsInsideLiteralsAndTriggers()
        {
            // The ';' inside the string literal and the one inside the trigger body do not end
            // statements. Only the ending semicolons are dropped, and the spaces after them stay
            // at the start of the next statement.
            var statements = SqlStatements.Split(
                "insert into t values ('a;b'); create trigger r after insert on t begin delete from u; end; select 1");
            Assert.Equal(new[]
            {
                "insert into t values ('a;b')",
                " create trigger r after insert on t begin delete from u; end",
                " select 1"
            }, statements);
        }
    }

    public class TextResultsRendererTests
    {
        [Fact]
        public void EachOutcomeGivesItsBlock()
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(long));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1L, "a");
            table.Rows.Add(2L, "b");

            var renderer = new TextResultsRenderer();
            renderer.AddTable("select id, name from t", table);
            renderer.AddResponse("create table u (x)", "Ok");
            renderer.AddError("select * from v", "no such table: v");

            // Each block is a heading line, then the query, then either a header line with
            // comma-joined rows or the message, and then a blank line. The trailing empty string
            // makes the output end with a newline.
            var expected = string.Join(Environment.NewLine,
                "Result:", "select id, name from t", "id,name", "1,a", "2,b", "",
                "Result:", "create table u (x)", "Ok", "",
                "Error:", "select * from v", "no such table: v", "");
            Assert.Equal(expected, renderer.GetResults());
        }

        [Fact]
        public void ResetEmptiesItAndHasResultsFollows()
        {
            var renderer = new TextResultsRenderer();
            Assert.False(renderer.HasResults());
            renderer.AddResponse("delete from t", "Ok");
            Assert.True(renderer.HasResults());
            // Reset clears every block, so HasResults turns false again.
            renderer.Reset();
            Assert.False(renderer.HasResults());
        }
    }

    public class TheodorusModelTests
    {
        [Fact]
        public void ConnectionStringRaisesItsDependentsOncePerChange()
        {
            var model = new TheodorusModel();
            var raised = new List<string>();
            model.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // A single assignment raises three notifications in this order. It also sets Filename
            // to the Data Source value.
            model.ConnectionString = "Data Source=/tmp/test.db;Pooling=True";
            Assert.Equal(new[] { "ConnectionString", "IsConnected", "Filename" }, raised);
            Assert.True(model.IsConnected);
            Assert.Equal("/tmp/test.db", model.Filename);

            raised.Clear();
            // Assigning an equal string raises nothing.
            model.ConnectionString = "Data Source=/tmp/test.db;Pooling=True";
            Assert.Empty(raised);
        }
    }
}
