/*
 * A named trigger attached to the table or view it belongs to.
 */
using System;

namespace DbStudio.Data
{
    internal class Trigger : SelectableChild
    {
        public Trigger(String name, ISelectable selectable) : base(name, selectable)
        {
        }
    }
}
