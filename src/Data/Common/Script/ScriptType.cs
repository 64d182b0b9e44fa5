/*
 * Identifies each script a generator can produce, numbered in ranges like DbFeature. The 1000s are
 * for databases; the 3000s for schemas, extensions and languages; and the 5000s for tables, views,
 * procedures and functions.
 */
namespace DbStudio.Data.Common.Script
{
    internal enum ScriptType
    {
        // Database 
        DatabaseCreate = 1000,
        DatabaseDrop = 1001,

        // Database Schema
        SchemaCreate = 3000,
        SchemaDrop = 3001,

        // Database Extension
        ExtensionCreate = 3002,
        ExtensionAlter = 3003,
        ExtensionDrop = 3004,

        // Database Programming language
        LanguageCreate = 3005,
        LanguageAlter = 3006,
        LanguageDrop = 3007,

        // Table
        TableSelect = 5000,
        TableInsert = 5001,
        TableInsertData = 5002,
        TableUpdate = 5003,
        TableDelete = 5004,
        TableCreate = 5005,
        TableAlter = 5006,
        TableRename = 5007,
        TableChangeSchema = 5008,
        TableDrop = 5009,

        // Views
        ViewCreate = 5010,
        ViewDrop = 5011,

        // Procedure
        ProcedureCreate = 5012,
        ProcedureDrop = 5013,

        // Function
        FunctionCreate = 5014,
        FunctionDrop = 5015,

        // Function family
        FunctionFamilyCreate = 5016,
        FunctionFamilyDrop = 5017,

        // QUICK ACTIONS
        NewSchema = 8000,
        NewTable = 8001,
        NewView = 8002,
        NewProcedure = 8003,
        NewFunction = 8004,
        NewExtension = 8005,
        NewLanguage = 8006
    }
}
