/*
 * A view in a schema, loaded through Selectable exactly like a table.
 */
using System;

namespace DbStudio.Data
{
    internal class View : Selectable
    {
        public View(String name, ISchema schema) : base(name, schema)
        {
        }
    }
}
