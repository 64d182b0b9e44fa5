/*
 * A schema object whose columns, constraints, indexes and triggers can be listed, optionally with
 * a refresh. Its rows can be read up to a limit or counted.
 */
using System;
using System.Data;

namespace DbStudio.Data
{
    internal interface ISelectable : ISchemaChild
    {
        Column[] GetColumns();

        Column[] GetColumns(bool refresh);

        Constraint[] GetConstraints();

        Constraint[] GetConstraints(bool refresh);

        Index[] GetIndexes();

        Index[] GetIndexes(bool refresh);

        Trigger[] GetTriggers();

        Trigger[] GetTriggers(bool refresh);

        DataTable GetData(long limit);

        long GetRowCount(bool refresh);

    }
}
