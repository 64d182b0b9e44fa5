/*
 * Represents one schema of a database. On first use it loads tables, foreign tables, views,
 * functions and procedures from the server's metadata provider and holds them in a SchemaCache.
 * ResetCache empties that cache, so the next read of any list fetches it again. Table and view
 * lookups ignore case, while functions are grouped by exact name.
 */
using System;
using System.Linq;

namespace DbStudio.Data
{
	internal class Schema : DatabaseChild, ISchema
	{
		private IDatabase _database;
		/// <summary>
		/// All loaded lists live in this one cache, so a single Reset clears them together.
		/// </summary>
		private SchemaCache _cache = new SchemaCache();

		public Schema(string name, IDatabase database) : base(name, database)
		{
			this._database = database;
		}

		public string ConnectionString
		{
			get
			{
				return _database.ConnectionString;
			}
		}

		public Table[] Tables
		{
			get
			{
				// A null list means not loaded yet; an empty list counts as loaded and is not
				// fetched again.
				if (_cache.Tables == null)
					InitializeTables();
				
				return _cache.Tables.ToArray();
			}
		}

		public Table[] ForeignTables
		{
			get
			{
				if (_cache.ForeignTables == null)
					InitializeForeignTables();

				return _cache.ForeignTables.ToArray();
			}
		}

		public View[] Views
		{
			get
			{
				if (_cache.Views == null)
					InitializeViews();
				
				return _cache.Views.ToArray();
			}
		}

		public Function[] Functions
		{
			get
			{
				if (_cache.Functions == null)
					InitializeFunctions();
				
				return _cache.Functions.ToArray();
			}
		}


		public Procedure[] Procedures {
			get {
				if (_cache.Procedures == null)
					InitializeProcedures();

				return _cache.Procedures.ToArray();
			}
		}
		
		/// <summary>
		/// The next read of any list or lookup fetches from the provider again.
		/// </summary>
		public void ResetCache()
		{
			_cache.Reset();
		}

		public bool IsSelectable(string selectableName)
		{
			// Tables are checked first, so a name that is both a table and a view never reaches
			// IsView.
			return IsTable(selectableName) || IsView(selectableName);
		}
		
		public bool IsTable(string tableName)
		{
			if (_database == null)
				return false;

			if (_cache.Tables == null)
				InitializeTables();
			
			foreach(Table table in _cache.Tables)
			{
				// The match ignores case, so "Orders" finds a table listed as "orders".
				if (table.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}

		public bool IsView(string viewName)
		{
			if (_database == null)
				return false;

			if (_cache.Views == null)
				InitializeViews();
			
			foreach(View view in _cache.Views)
			{
				if (view.Name.Equals(viewName, StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}

		public ISelectable GetSelectable(string selectableName)
		{
			ISelectable selectable;

			selectable = GetTable(selectableName);
			if (selectable == null)
				selectable = GetView(selectableName);

			return selectable;
		}

		public Table GetTable(string tableName)
		{
			if (_database == null)
				return null;

			if (_cache.Tables == null)
				InitializeTables();
         
			foreach(Table table in _cache.Tables)
			{
				if (table.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase))
					return table;
			}

			return null;
		}

		public View GetView(string viewName)
		{
			if (_database == null)
				return null;

			if (_cache.Views == null)
				InitializeViews();
			
			foreach(View view in _cache.Views)
			{
				if (view.Name.Equals(viewName, StringComparison.OrdinalIgnoreCase))
					return view;
			}

			return null;
		}

		public void InitializeTables()
		{
			if (_database == null)
				return;

			// With no server, ?. stops the chain and stores null, so the list still counts as not
			// loaded.
			_cache.Tables = Server?.DbProvider.MetadataProvider.GetTables(this);
		}
		
		public void InitializeForeignTables()
		{
			if (_database == null)
				return;

			_cache.ForeignTables = Server?.DbProvider.MetadataProvider.GetForeignTables(this);
		}

		public void InitializeViews()
		{
			if (_database == null)
				return;

			_cache.Views = Server?.DbProvider.MetadataProvider.GetViews(this);
		}

		public void InitializeFunctions()
		{
			if (_database == null)
				return;

			_cache.Functions = Server?.DbProvider.MetadataProvider.GetFunctions(this);
		}


		public void InitializeProcedures()
		{
			if (_database == null)
				return;

			_cache.Procedures = Server?.DbProvider.MetadataProvider.GetProcedures(this);
		}

		public string[] GetFunctionFamilies()
		{
			// Overloads sharing a name appear once: two functions named "f" give one entry "f".
			return Functions
				.Select(f => f.Name)
				.Distinct()
				.ToArray();
		}

		public Function[] GetFunctionsByFamily(string functionFamily)
		{
			// The match is exact and case-sensitive, unlike the table and view lookups.
			return Functions.Where(f => f.Name.Equals(functionFamily)).ToArray();
		}
	}
}
