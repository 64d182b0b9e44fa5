/*
 * A named index of a table or view, with no data beyond its name.
 */
using System;

namespace DbStudio.Data
{
	internal class Index : SelectableChild
	{
		public Index(string name, ISelectable selectable) : base(name, selectable)
		{
		}
	}
}
