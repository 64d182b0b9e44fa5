/*
 * One argument of a function or procedure. It holds the argument's type text and its mode, which
 * is empty when none was given.
 */
namespace DbStudio.Data
{
	internal class Parameter : RunnableChild
	{
		private string _dataType;
		private string _direction;
		private IRunnable _runnable;

		public Parameter(IRunnable runnable, string name, string dataType, string direction) : base(name, runnable)
		{
			this._dataType = dataType;
			this._direction = direction;
			this._runnable = runnable;
		}

		public string DataType
		{
			get { return _dataType; }
			set { _dataType = value; }
		}
	
		public string DataTypeFormatted
		{
			get
			{
				return _dataType;
			}
		}

		public string Direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public override string FullName
		{
			get {
				// Unnamed parameters show only the type, such as "int4"; a named one shows as "x
				// (int4)".
				if (string.IsNullOrWhiteSpace(Name))
					return string.Format("{0}", DataTypeFormatted);
				
				return string.Format("{0} ({1})", Name, DataTypeFormatted);
			}
		}
	}
}
