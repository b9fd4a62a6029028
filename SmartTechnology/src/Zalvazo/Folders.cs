namespace Zalvazo
{
	using System;
	using System.IO;

	/// <summary>
	/// The program's folders: the plug-ins, manuals and common seeds beside the exe, the local
	/// seeds under the user's local application data, the profiles under the user's documents.
	/// </summary>
	public static class Folders
	{
		private const string ProductName = "SmartTechnology";

		private static string ExeFolder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		public static string Controllers
		{
			get { return Path.Combine(ExeFolder, "Controllers"); }
		}

		/// <summary>Ends with a separator: a manual's file name is appended to it.</summary>
		public static string Manuals
		{
			get { return Path.Combine(ExeFolder, "Manuals") + Path.DirectorySeparatorChar; }
		}

		public static string CommonSeed
		{
			get { return Path.Combine(ExeFolder, "Seeds"); }
		}

		public static string LocalSeed
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductName, "Seeds"); }
		}

		/// <summary>Created when missing.</summary>
		public static string Profile
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProductName + " Profiles");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}
	}
}
