/*
 * Base for parts of a table or view, such as columns. It takes its schema from the parent and
 * keeps the parent in a protected field that subclasses read directly.
 */
namespace DbStudio.Data
{
	internal abstract class SelectableChild : SchemaChild, ISelectableChild
	{
		protected ISelectable _selectable;

		public SelectableChild(string name, ISelectable selectable) : base(name, selectable.Schema)
		{
			this._selectable = selectable;
		}

		public SelectableChild(uint oid, string name, ISelectable selectable) : base(oid, name, selectable.Schema)
		{
			this._selectable = selectable;
		}

		public ISelectable Selectable {
			get { return _selectable;}
			set { _selectable = value; }
		}
	}
}
