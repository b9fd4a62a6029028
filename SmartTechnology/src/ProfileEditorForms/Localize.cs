namespace ProfileEditorForms
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The editor's strings, from Localize.resx (English) and its translations.
	/// </summary>
	public static class Localize
	{
		private static readonly ResourceManager m_resourceManager = new ResourceManager("ProfileEditorForms.Localize", typeof(Localize).Assembly);

		public static ResourceManager ResourceManager
		{
			get { return m_resourceManager; }
		}

		/// <summary>The language of the strings; null follows the thread's UI culture.</summary>
		public static CultureInfo Culture { get; set; }

		public static string Untitled
		{
			get { return ResourceManager.GetString("Untitled", Culture); }
		}

		public static string UnknownErrorProfilingDevice
		{
			get { return ResourceManager.GetString("UnknownErrorProfilingDevice", Culture); }
		}

		public static string Profile
		{
			get { return ResourceManager.GetString("Profile", Culture); }
		}

		public static string LoadedProfile
		{
			get { return ResourceManager.GetString("LoadedProfile", Culture); }
		}

		public static string ToolStrip_New
		{
			get { return ResourceManager.GetString("ToolStrip_New", Culture); }
		}

		public static string ToolStrip_Open
		{
			get { return ResourceManager.GetString("ToolStrip_Open", Culture); }
		}

		public static string ToolStrip_Profile
		{
			get { return ResourceManager.GetString("ToolStrip_Profile", Culture); }
		}

		public static string ToolStrip_Print
		{
			get { return ResourceManager.GetString("ToolStrip_Print", Culture); }
		}

		public static string ToolStrip_Save
		{
			get { return ResourceManager.GetString("ToolStrip_Save", Culture); }
		}

		public static string ToolStrip_SaveAs
		{
			get { return ResourceManager.GetString("ToolStrip_SaveAs", Culture); }
		}

		public static string ToolStrip_TestProfile
		{
			get { return ResourceManager.GetString("ToolStrip_TestProfile", Culture); }
		}

		public static string ToolStrip_Views
		{
			get { return ResourceManager.GetString("ToolStrip_Views", Culture); }
		}

		public static string DriverNotLoaded
		{
			get { return ResourceManager.GetString("DriverNotLoaded", Culture); }
		}

		public static string DriverVersion
		{
			get { return ResourceManager.GetString("DriverVersion", Culture); }
		}

		public static string Manual
		{
			get { return ResourceManager.GetString("Manual", Culture); }
		}
	}
}
