/*
 * Builds a fixed-size dialog in code for the test run; the OK button's DialogResult closes the
 * form and returns OK when it is shown modally.
 */
namespace Zalvazo.ProfileEditorControl
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Shown while the controller runs the profile under test; OK ends the test.
	/// </summary>
	public class Testing : Form
	{
		public Testing()
		{
			Label message = new Label();
			message.Text = "The controller is running the profile being edited. Try it, then press OK to end the test.";
			message.Dock = DockStyle.Fill;
			message.Padding = new Padding(10);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Dock = DockStyle.Bottom;

			this.Text = "Testing profile";
			this.ClientSize = new Size(320, 110);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			// Pressing Enter also clicks OK.
			this.AcceptButton = ok;
			this.Controls.Add(message);
			// The Fill message is added before the Bottom button, so the button docks first and
			// the message takes the space that remains.
			this.Controls.Add(ok);
		}
	}
}
