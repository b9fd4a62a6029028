namespace Zalvazo.File
{
	using System;
	using System.IO;

	public static class Filenames
	{
		/// <summary>The plug-in dll of the controllers whose seed has that Guid.</summary>
		public static string MakeDeviceDLLFilename(Guid balias)
		{
			return MakeDeviceDLLFilename(balias.ToString());
		}

		public static string MakeDeviceDLLFilename(string name)
		{
			return Path.Combine(Folders.Controllers, name + ".dll");
		}
	}
}
