/*
 * Flags enum with one bit per completion kind, so a set such as Table | View fits in a single
 * value.
 */
using System;

namespace DbStudio.Data.CodeCompletion
{
    [Flags]
    internal enum CompletionType
    {
        None = 0,
        Keyword = 1 << 0,
        Server = 1 << 1,
        User = 1 << 2,
        Database = 1 << 3,
        Table = 1 << 4, 
        View = 1 << 5, 
        Procedure = 1 << 6,
        Trigger = 1 << 7,
        ScalarFunction = 1 << 8,
        TableFunction = 1 << 9,
        SystemProcedure = 1 << 10,
        DataTypes = 1 << 11,
        JoinClause = 1 << 12,


        /// <summary>
        /// Function is 768 (256 | 512) and Selectable is 560 (512 | 32 | 16).
        /// </summary>
        Function = ScalarFunction | TableFunction,
        Selectable = TableFunction | View | Table
    }
}
