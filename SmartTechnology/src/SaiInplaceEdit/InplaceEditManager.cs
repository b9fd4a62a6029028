namespace SaiInplaceEdit
{
	/// <summary>
	/// Ends the in-place edit of a view's cell. No view of this program opens one, so there is
	/// never an edit to end.
	/// </summary>
	public class InplaceEditManager
	{
		private static readonly InplaceEditManager m_instance = new InplaceEditManager();

		public static InplaceEditManager Instance
		{
			get { return m_instance; }
		}

		public void Close(bool keepChanges)
		{
		}
	}
}
