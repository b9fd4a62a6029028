namespace Zalvazo.Localization
{
	using System.Globalization;

	public static class Language
	{
		/// <summary>
		/// The main window forces the thread's UI culture to English while plug-ins load; this
		/// gives the editor's strings the user's own language back.
		/// </summary>
		public static void RestoreLocalization()
		{
			ProfileEditorForms.Localize.Culture = CultureInfo.InstalledUICulture;
		}
	}
}
