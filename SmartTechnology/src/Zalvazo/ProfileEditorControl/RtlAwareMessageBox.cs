/*
 * Shows message boxes whose text is right-aligned and reads right to left when needed; each
 * overload funnels into Show, which adds both options when the owner control, or else the current
 * UI culture, is right to left.
 */
using System.Globalization;
using System.Windows.Forms;

namespace Zalvazo.ProfileEditorControl
{
	internal static class RtlAwareMessageBox
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			MessageBoxOptions mboptions = 0;

			if (IsRightToLeft(owner))
				mboptions |= (MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);

			return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, mboptions);
		}

		public static DialogResult MessageBoxOK(string text, string caption)
		{
			// Both helpers pass a null owner, so the direction comes from the UI culture alone.
			return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons)
		{
			return Show(null, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
		}

		//
		// Determines if the owner conrol, or the ui language for the application, is right to left.
		//
		private static bool IsRightToLeft(IWin32Window owner)
		{
			Control control = owner as Control;

			// A Control owner decides by its own setting even under a right-to-left culture; the
			// culture is used only for null or non-Control owners.
			if (control != null)
				return control.RightToLeft == RightToLeft.Yes;

			return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
		}
	}
}
