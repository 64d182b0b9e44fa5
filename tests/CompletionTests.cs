/*
 * Drives the completion list of a query window on the test PostgreSQL database and checks which
 * items it offers and what accepting one writes into the editor. Each test builds its own
 * QueryForm in the constructor, reading and disposing it through TestEnvironment.Invoke. The
 * helper After passes TestEnvironment.CompletionAfter the starting text, the keys typed and an
 * optional extra key, and the tests compare the items it returns. Several tests change the static
 * CodeCompletionOptions, which Dispose sets back to true.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DbStudio.Core;
using DbStudio.Data;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>Job 6: code completion in a query window on the test PostgreSQL, typed through the editor's key handling.</summary>
    public class CompletionTests : IDisposable
    {
        /// <summary>
        /// Not readonly, because ListsStayOnTheServersDatabaseWhenAnotherDatabaseIsBrowsed disposes
        /// it and replaces it with a form on another Server; Dispose then disposes that
        /// replacement.
        /// </summary>
        QueryForm _form;

        public CompletionTests()
        {
            TestEnvironment.Start();
            Server server = TestEnvironment.PostgreSqlServer;
            TestEnvironment.Invoke(() => _form = new QueryForm(server));
        }

        public void Dispose()
        {
            TestEnvironment.Invoke(() =>
            {
                _form.Dispose();
                // All four options go back to true whatever a test left them at, because they are
                // static and the following tests expect them on; a test that fails midway still
                // gets them restored here.
                CodeCompletionOptions.EnableCodeCompletion = CodeCompletionOptions.EnableKeywordCompletion = true;
                CodeCompletionOptions.CompleteWhenTyping = CodeCompletionOptions.KeywordsInUppercase = true;
            });
        }

        /// <summary>
        /// With Keys.Enter the tests then read Text to see what was inserted; with Control | Space
        /// they ask for completion without typing anything.
        /// </summary>
        string[] After(string text, string typed, Keys key = Keys.None) => TestEnvironment.CompletionAfter(_form, text, typed, key);

        string Text { get { return TestEnvironment.Invoke(() => _form.Editor.Text); } }

        [Fact]
        public void TypingAfterFromListsTablesAndViewsAndEnterInsertsTheChosenOne()
        {
            Assert.Equal(new[] { "big_orders", "customers", "orders", "regions" }, After("select * from", " "));
            After("select * from ", "cu", Keys.Enter);
            // Typing cu and pressing Enter replaces cu with the schema-qualified name instead of
            // appending the rest of it.
            Assert.Equal("select * from public.customers", Text);
        }

        [Fact]
        public void DotAfterATableOrItsAliasListsItsColumns()
        {
            Assert.Equal(new[] { "created", "email", "id", "name" }, After("select customers", "."));
            Assert.Equal(new[] { "amount", "customer_id", "id", "note" }, After("select * from orders o where o", "."));
            Assert.Empty(After("select nosuchtable", "."));
            // A dot with no name before it lists nothing, even when asked for with Ctrl+Space.
            Assert.Empty(After("select * from .", "", Keys.Control | Keys.Space));
        }

        [Fact]
        public void WhereOffersTheAliasesOfTheFromClauseOrTheColumnsOfItsOnlyTable()
        {
            Assert.Equal(new[] { "c", "o" }, After("select * from customers c join orders o where", " "));
            Assert.Equal(new[] { "cu", "o" }, After("select * from customers as cu join orders o where", " "));
            // With only one table in FROM, its columns are offered instead of the list of aliases.
            Assert.Equal(new[] { "created", "email", "id", "name" }, After("select * from customers where", " "));
        }

        [Fact]
        public void ListsStayOnTheServersDatabaseWhenAnotherDatabaseIsBrowsed()
        {
            var server = new Server(TestEnvironment.PostgreSqlConnection());
            TestEnvironment.Invoke(() =>
            {
                server.Connect();
                // Browsing the postgres database's schemas must not move this server's own
                // connection off testdb, which the assertions below check.
                server.GetDatabase("postgres").GetSchemas(true);
                _form.Dispose();
                _form = new QueryForm(server);
            });
            Assert.Equal("testdb", server.Connection.DatabaseName);
            Assert.Contains("customers", After("select * from", " "));
        }

        [Fact]
        public void KeywordOptionsDecideTheKeywordItemsAndTheirCase()
        {
            string[] items = After("select * from customers c", " ");
            Assert.Contains("WHERE", items);
            // int4, a type name, is listed next to the keywords and stays there when keyword
            // completion is turned off below.
            Assert.Contains("int4", items);
            After("select * from customers c ", "wher", Keys.Enter);
            Assert.Equal("select * from customers c WHERE", Text);

            CodeCompletionOptions.KeywordsInUppercase = false;
            Assert.Contains("where", After("select sel", "", Keys.Control | Keys.Space));
            After("select * from customers c ", "wher", Keys.Enter);
            Assert.Equal("select * from customers c where", Text);

            CodeCompletionOptions.EnableKeywordCompletion = false;
            items = After("select * from customers c", " ");
            Assert.DoesNotContain("where", items);
            Assert.Contains("int4", items);
        }

        [Fact]
        public void NothingOpensInCommentsOrWithCompletionOff()
        {
            Assert.Empty(After("-- select * from", " "));
            Assert.Empty(After("/* select customers", "."));
            Assert.NotEmpty(After("/* note */ select customers", "."));

            CodeCompletionOptions.CompleteWhenTyping = false;
            // With CompleteWhenTyping off, typing alone opens nothing.
            Assert.Empty(After("select * from", " "));

            CodeCompletionOptions.CompleteWhenTyping = true;
            CodeCompletionOptions.EnableCodeCompletion = false;
            Assert.Empty(After("select * from", " "));
            Assert.Empty(After("select * from ", "", Keys.Control | Keys.Space));
        }
    }
}
