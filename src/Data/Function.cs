using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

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
		private static readonly string[] Modes = { "IN", "OUT", "INOUT", "VARIADIC" };
		// The types of several words that the server writes for an argument.
		private static readonly Regex MultiWordType = new Regex(@"^(character|bit|double|time|timestamp) (varying|precision|with|without)\b");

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

			foreach (string arg in args) {
				string a = arg, direction = string.Empty;
				int pos = a.IndexOf(' ');

				// A leading mode is the direction, not the name: "OUT y int4", "VARIADIC int4[]".
				if (pos > 0 && Array.IndexOf(Modes, a.Substring(0, pos)) >= 0) {
					direction = a.Substring(0, pos);
					a = a.Substring(pos + 1);
					pos = a.IndexOf(' ');
				}

				string name, dataType;

				// Text before the first space is the name: "x int4" gives name "x", type "int4"; an
				// unnamed type of several words, such as "character varying", has no name.
				if (pos > 0 && !MultiWordType.IsMatch(a)) {
					name = a.Substring(0, pos);
					dataType = a.Substring(pos + 1);
				} else {
					name = string.Empty;
					dataType = a;
				}

				_parameters.Add(new Parameter(this, name, dataType, direction));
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
