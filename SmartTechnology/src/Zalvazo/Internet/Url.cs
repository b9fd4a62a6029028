namespace Zalvazo.Internet
{
	using System;
	using System.Diagnostics;

	public static class Url
	{
		/// <summary>
		/// Opens url with the system's handler, or fallback when url is empty or fails; true when
		/// one opened.
		/// </summary>
		public static bool Launch(string url, string fallback)
		{
			return Open(url) || Open(fallback);
		}

		private static bool Open(string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;

			try
			{
				using (Process.Start(url))
					return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
