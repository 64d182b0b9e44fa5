/*
 * A named constraint of a table or view, keeping its type as the text given.
 */
namespace DbStudio.Data
{
	internal class Constraint : SelectableChild
	{
		internal string ConstraintType { get; set; }

		public Constraint(string name, string constraintType, ISelectable selectable) : base(name, selectable)
		{
			this.ConstraintType = constraintType;
		}
	}
}
