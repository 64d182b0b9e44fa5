/*
 * A stored procedure that splits its comma-separated argument text into Parameter objects when it
 * is built, and again on refresh.
 */
using System;
using System.Collections.Generic;

namespace DbStudio.Data
{
	internal class Procedure : SchemaChild, IRunnable
	{
		private string _arguments;
		private List<Parameter> _parameters = new List<Parameter>();

		public Procedure(uint oid, string name, string arguments, ISchema schema) : base(oid, name, schema)
		{
			this._arguments = arguments;

			InitializeParameters();
		}

		private void InitializeParameters()
		{
			_parameters.Clear();

			if (string.IsNullOrWhiteSpace(_arguments))
				return;

			// Each piece is split at its first space into name and type. For example, "a int4, b
			// text" gives a/int4 and b/text, while a piece with no space, such as "int4", becomes
			// an unnamed type.
			string[] args = _arguments.Split(",".ToCharArray());

			// Trimming removes the space after each comma, so that space is never taken as the
			// name break.
			for (int i = 0; i < args.Length; i++) {
				args[i] = args[i].Trim();
			}

			foreach (string a in args) {
				int index = a.IndexOf(' ');
				string name, dataType;

				if (index > 0) {
					name = a.Substring(0, index);
					dataType = a.Substring(index + 1);
				} else {
					name = string.Empty;
					dataType = a;
				}

				// Procedure parameters always get an empty mode here.
				_parameters.Add(new Parameter(this, name, dataType, string.Empty));
			}
		}

		public Parameter[] GetParameters()
		{
			return GetParameters(false);
		}

		public Parameter[] GetParameters(bool refresh)
		{
			if (refresh)
				InitializeParameters();

			return _parameters.ToArray();
		}

		public override string DisplayName {
			// Shows the quoted name followed by the raw argument text.
			get { return $"{SafeName} ({_arguments})"; }
		}
	}
}
