/*
 * Fetches a view's stored definition by running sp_helptext and joining the returned text rows in
 * order.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for ViewCreateScriptGenerator.
	/// </summary>
	class ViewCreateScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			
			// Quotes in the name are doubled to keep it one string literal.
			string sql = string.Format("sp_helptext '{0}';",context.Selectable.SafeNameWithSchema.Replace("'", "''"));
			
			// The connection string comes from the view's own database, not from the context's
			// Database property.
			SqlServerDataProvider p = new SqlServerDataProvider(context.Selectable.Database.ConnectionString);
			using (System.Data.IDataReader reader = p.ExecuteReader(sql))
			{
				while (reader.Read())
				{
					builder.Append(reader[0].ToString());
				}
			}

			return builder.ToString();
		}
	}
}
