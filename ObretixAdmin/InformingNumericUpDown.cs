/*
 * A NumericUpDown whose inner text box edits are republished as the public TextBoxTextChanged
 * event, after base handling, with the original source.
 */
using System;

namespace Alvono.Obretix.AdministrationApplication
{
	public class InformingNumericUpDown : System.Windows.Forms.NumericUpDown
	{
		public event EventHandler TextBoxTextChanged;

		public InformingNumericUpDown()
		{}

		protected override void OnTextBoxTextChanged(object source, EventArgs e)
		{
			base.OnTextBoxTextChanged(source, e);

			if(TextBoxTextChanged != null)
				TextBoxTextChanged(source, e);
		}
	}
}
