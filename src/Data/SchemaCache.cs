/*
 * Holds one schema's loaded object lists. A null list means not loaded, and Reset sets them all to
 * null so the next read loads them again.
 */
using System.Collections.Generic;

namespace DbStudio.Data
{
	internal class SchemaCache
	{
		public List<Table> Tables	{get; set;}
		public List<ForeignTable> ForeignTables { get; set; }
		public	List<View> Views	{get; set;}
		public	List<Function> Functions	{get; set;}
		public	List<Procedure> Procedures	{get; set;}
		public List<User> Users { get; set; }
		public List<string> DataTypes { get; set; }

		internal void Reset()
		{
			Tables = null;
			ForeignTables = null;
			Views = null;
			Functions = null;
			Procedures = null;
			Users = null;
			DataTypes = null;
		}
	}
}
