/*
 * Event data holding a single Form, set when it is created and replaceable later through
 * ExcludedForm.
 */
using System;
using System.Windows.Forms;

namespace DbStudio.Core
{
	internal class CloseAllEventArgs : EventArgs
	{
		Form _excludedForm;

		internal CloseAllEventArgs(Form excludedForm)
		{
			_excludedForm = excludedForm;
		}

		internal Form ExcludedForm
		{
			get
			{
				return _excludedForm;
			}
			set
			{
				_excludedForm = value;
			}
		}
	}
}
