/*
 * Loads catalogue information one level at a time. It returns databases for a server; schemas,
 * wrappers, extensions, languages and types for a database; tables, views, functions and
 * procedures for a schema; and columns, indexes, constraints and triggers for a selectable. It
 * also reads rows, counts them and gets the server version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
namespace DbStudio.Data.Common
{
    internal interface IMetadataProvider
    {
        List<IDatabase> GetDatabases(IServer server);

        List<ISchema> GetSchemas(IDatabase database);

        List<IForeignDataWrapper> GetForeignDataWrappers(IDatabase database);

        List<IExtension> GetExtensions(IDatabase database);

        List<ILanguage> GetLanguages(IDatabase database);

        List<string> GetDataTypes(IDatabase database);

        List<Table> GetTables(ISchema schema);

        List<ForeignTable> GetForeignTables(ISchema schema);

        List<View> GetViews(ISchema schema);

        List<Function> GetFunctions(ISchema schema);

        List<Procedure> GetProcedures(ISchema schema);

        List<Column> GetColumns(ISelectable selectable);

        List<Index> GetIndexes(ISelectable selectable);

        List<Constraint> GetConstraints(ISelectable selectable);

        List<Trigger> GetTriggers(ISelectable selectable);

        /// <summary>
        /// The limit caps how many rows come back in the table.
        /// </summary>
        DataTable GetData(ISelectable selectable, long limit);

        long GetRowCount(ISelectable selectable);

        string GetServerVersion(IServer server);
    }
}
