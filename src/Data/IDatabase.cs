/*
 * Models a database under a server. It exposes its connection string, data types, functions,
 * tables and views, along with lookups and name checks for schemas and selectables. Each list
 * getter has an overload that takes a refresh flag, and Initialize methods and ResetCache sit
 * alongside them.
 */
using System.Collections.Generic;

namespace DbStudio.Data
{
    internal interface IDatabase : IServerChild
    {
        string ConnectionString { get; }

        string[] DataTypes { get; }

        Function[] Functions { get; }

        Table[] Tables { get; }

        View[] Views { get; }

        ISchema GetSchema(string schemaName);

        ISchema[] GetSchemas();

        ISchema[] GetSchemas(bool refresh);

        IForeignDataWrapper[] GetForeignDataWrappers();

        IForeignDataWrapper[] GetForeignDataWrappers(bool refresh);

        IExtension[] GetExtensions();

        IExtension[] GetExtensions(bool refresh);

        ILanguage[] GetLanguages();

        ILanguage[] GetLanguages(bool refresh);

        /// <summary>
        /// Looks up a table, view or other selectable by its name.
        /// </summary>
        ISelectable GetSelectable(string selectableName);

        Table GetTable(string token);

        View GetView(string token);

        void InitializeDataTypes();

        void InitializeSchemas();

        bool IsSchema(string schemaName);

        bool IsSelectable(string selectableName);

        bool IsTable(string token);

        bool IsView(string token);

        void ResetCache();

        Dictionary<string, int> GetObjectCounts();
    }
}
