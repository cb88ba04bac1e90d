/*
 * Fixed-size modal dialog that asks for a computer name. The OK and Cancel buttons carry their
 * DialogResult, so clicking them, or pressing Enter or Esc, closes the dialog with that result.
 * The caller then reads HostName.
 */
using System;
using System.Windows.Forms;
using Alvono.Obretix;

namespace Pelnolio.Pop3Connector
{
	/// <summary>
	/// Asks for the name of a computer to connect to.
	/// </summary>
	public class SelectComputerDialog : Form
	{
		private TextBox computerName = new TextBox();

		public SelectComputerDialog()
		{
			Label label = new Label();
			label.Text = "&Computer name:";
			label.SetBounds(12, 16, 100, 16);
			this.computerName.SetBounds(112, 12, 176, 20);
			Button okButton = new Button();
			okButton.Text = "OK";
			// A button with a DialogResult closes the modal dialog and hands this value to
			// ShowDialog.
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(124, 48, 80, 25);
			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(208, 48, 80, 25);
			this.Controls.AddRange(new Control[] { label, this.computerName, okButton, cancelButton });
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.ClientSize = new System.Drawing.Size(300, 84);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Select Computer";
		}

		public HostName HostName
		{
			// Each read builds a new HostName from the current text, trimmed so surrounding spaces
			// never reach it.
			get { return new HostName(this.computerName.Text.Trim()); }
		}
	}
}
