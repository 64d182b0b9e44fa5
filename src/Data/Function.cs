using System;
using System.Collections.Generic;

namespace DbStudio.Data
{
	/// <summary>
	/// Parameters are parsed from the argument text, as for procedures.
	/// </summary>
	internal class Function : SchemaChild, IRunnable
	{
		private string _returnType;
		private string _arguments;
		private List<Parameter> _parameters = new List<Parameter>();

		public Function(uint oid, string name, string returnType, string arguments, ISchema schema) : base(oid, name, schema)
		{
			this._returnType = returnType;
			this._arguments = arguments;

			InitializeParameters();
		}

		private void InitializeParameters()
		{
			_parameters.Clear();

			if (string.IsNullOrWhiteSpace(_arguments))
				return;

			// Splits on commas, so a type holding a comma is cut in two.
			string[] args = _arguments.Split(",".ToCharArray());

			if (args.Length == 0)
				return;

			for (int i = 0; i < args.Length; i++)
				args[i] = args[i].Trim();

			foreach (string a in args) {
				int pos = a.IndexOf(' ');
				string name, dataType;

				// Text before the first space is the name: "x int4" gives name "x", type "int4".
				if (pos > 0) {
					name = a.Substring(0, pos);
					dataType = a.Substring(pos + 1);
				} else {
					name = string.Empty;
					dataType = a;
				}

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

		/// <summary>
		/// For example "my_func (x int4)".
		/// </summary>
		public override string DisplayName {
			get { return $"{SafeName} ({_arguments})"; }
		}
	}
}
