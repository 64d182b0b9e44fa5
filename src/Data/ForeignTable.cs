/*
 * A Table subtype for foreign tables, adding no members of its own.
 */
namespace DbStudio.Data {
	internal class ForeignTable : Table {
		public ForeignTable(string name, ISchema schema) : base(name, schema) {
		}
	}
}
