/*
 * Fetches a stored procedure's definition by running sp_helptext against the context database and
 * joining the returned text rows in order.
 */
using System;
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	class ProcedureCreateScriptGenerator: AbstractScriptGenerator
	{
		#region IScriptGenerator Members

		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			// Quotes are doubled so a name containing ' stays inside the single string literal
			// passed to sp_helptext.
			string sql = string.Format("sp_helptext '{0}'",context.Procedure.SafeNameWithSchema.Replace("'", "''"));
			
			SqlServerDataProvider p = new SqlServerDataProvider(context.Database.ConnectionString);
			using (System.Data.IDataReader reader = p.ExecuteReader(sql))
			{
				while (reader.Read())
				{
					builder.Append(reader[0].ToString());
				}
			}

			return builder.ToString();
		}

		#endregion

	}
}
