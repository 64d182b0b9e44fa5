/*
 * Tests against the test PostgreSQL reached through TestEnvironment. The first connects with a
 * wrong password and records the status events around the failure. The second checks that a
 * schema-qualified name resolves only when its schema exists. The third reads pg_catalog function
 * parameters, including OUT mode and type names made of two words.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DbStudio.Data;
using Xunit;

namespace DbStudio.Tests
{
    /// <summary>The data model on the test PostgreSQL: connecting, names looked up in a database, function parameters.</summary>
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            // xUnit builds a new instance for each test, so Start runs here before every test,
            // whatever order the tests run in.
            TestEnvironment.Start();
        }

        [Fact]
        public void AFailedConnectEndsWithADisconnectedStatus()
        {
            Server server = new Server(TestEnvironment.PostgreSqlConnection("wrong password"));
            List<string> events = new List<string>();
            server.ConnectionStatusChanging += (s, e) => events.Add("changing " + e.IsConnected);
            server.ConnectionStatusChanged += (s, e) => events.Add("changed " + e.IsConnected);

            Assert.ThrowsAny<Exception>(() => server.Connect());
            Assert.False(server.IsConnected);
            // The changing event carries the status being tried (True) and the changed event the
            // status reached (False), and no further event fires after the failure.
            Assert.Equal(new[] { "changing True", "changed False" }, events);
        }

        [Fact]
        public void ATwoPartNameInAnUnknownSchemaIsNoTableOrView()
        {
            IDatabase database = TestEnvironment.PostgreSqlServer.GetDatabase("testdb");

            Assert.True(database.IsSelectable("public.big_orders"));
            // The schema nosuch is unknown, so the lookup fails even though a customers table
            // exists in public, and GetSelectable returns null rather than throwing.
            Assert.False(database.IsSelectable("nosuch.customers"));
            Assert.Null(database.GetSelectable("nosuch.customers"));
        }

        [Fact]
        public void FunctionParametersTellModeNameAndTypesOfSeveralWordsApart()
        {
            ISchema catalog = new Schema("pg_catalog", TestEnvironment.PostgreSqlServer.GetDatabase("testdb"));

            // The server gives "OUT word text, ..." and "double precision, double precision".
            Parameter word = catalog.Functions.First(f => f.Name == "pg_get_keywords").GetParameters()[0];
            Assert.Equal("word (text)", word.FullName);
            Assert.Equal("OUT", word.Direction);
            // float8pl has unnamed parameters, so FullName is only the type, and "double
            // precision" stays whole despite its space.
            Assert.Equal("double precision", catalog.Functions.First(f => f.Name == "float8pl").GetParameters()[0].FullName);
        }
    }
}
