namespace Zalvazo.ProfileEditorControl
{
	using System.Windows.Forms;

	/// <summary>
	/// Draws the editor's tool strips in the system style, without the border line under them.
	/// </summary>
	public class ProfileToolStripRenderer : ToolStripSystemRenderer
	{
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}
	}
}
