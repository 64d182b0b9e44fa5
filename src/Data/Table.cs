/*
 * A base table in a schema; all loading comes from Selectable.
 */
using System;

namespace DbStudio.Data
{
    internal class Table : Selectable
    {
        public Table(String name, ISchema schema) : base(name, schema)
        {
        }
    }
}
