/*
 * Models a column of a table or view. It stores the column's type, length and nullability, and
 * formats them for display, asking the server's language provider whether the type takes a length.
 */
using System;

namespace DbStudio.Data
{
	internal class Column : SelectableChild
	{
		private string _dataType;
		private string _length;
		private bool _isPrimaryKey;
		private bool _nullable;

		public Column(ISelectable selectable, string name, string dataType, string length, bool nullable) : base(name, selectable)
		{
			this._dataType = dataType;
			this._length = length;
			this._nullable = nullable;
		}

		public string DataType
		{
			get { return _dataType; }
			set { _dataType = value; }
		}

		public bool Nullable
		{
			get { return _nullable; }
			set { _nullable = value; }
		}

		public string DataTypeFormatted
		{
			get
			{
				// Fixed-length types and blank lengths print the bare type; for example, type
				// "varchar" with length "20" gives "varchar(20)". The chain from _selectable to
				// the language provider is read with no null checks.
				if(_selectable.Server.DbProvider.LanguageProvider.IsFixedLengthDataType(_dataType) || string.IsNullOrWhiteSpace(_length))
					return _dataType;

				return string.Format("{0}({1})", _dataType, _length);
			}
		}

		public string NullableFormatted
		{
			get
			{
				if (!_nullable) return "not null";
				
				return "null";
			}
		}

		public bool IsPrimaryKey
		{
			get { return _isPrimaryKey; }
			set { _isPrimaryKey = value; }
		}

		public override string FullName
		{
			// A column "id" of type "text" with a blank length that is not nullable gives "id
			// (text, not null)".
			get { return string.Format("{0} ({1}, {2})", Name, DataTypeFormatted, NullableFormatted); }
		}
	}
}
