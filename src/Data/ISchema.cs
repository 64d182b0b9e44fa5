/*
 * Models a schema inside a database. It exposes function families and functions, tables, foreign
 * tables and views, plus name lookups and checks. Initialize methods load each list, and
 * ResetCache is also provided; foreign tables are typed as Table.
 */
namespace DbStudio.Data
{
    internal interface ISchema : IDatabaseChild
    {
        string ConnectionString { get; }
        string[] GetFunctionFamilies();
        Function[] GetFunctionsByFamily(string functionFamily);

        Function[] Functions { get; }

        Table[] Tables { get; }

        Table[] ForeignTables { get; }

        View[] Views { get; }

        ISelectable GetSelectable(string selectableName);

        Table GetTable(string token);

        View GetView(string token);

        void InitializeFunctions();

        void InitializeTables();

        void InitializeViews();

        bool IsSelectable(string selectableName);

        bool IsTable(string token);

        bool IsView(string token);

        void ResetCache();
    }
}
