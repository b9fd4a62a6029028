namespace Zalvazo
{
	using System;

	using Microsoft.Win32;

	/// <summary>
	/// Each controller alias's startup profile, kept under the current user's registry key.
	/// </summary>
	public static class Registry
	{
		private const string StartupProfilesKey = @"Software\SmartTechnology\StartupProfiles";

		/// <summary>Leaves filename as it is when the alias has no startup profile.</summary>
		public static void GetStartupProfile(Guid alias, ref string filename)
		{
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StartupProfilesKey))
			{
				string value = (key == null) ? null : key.GetValue(alias.ToString()) as string;
				if (value != null)
					filename = value;
			}
		}

		public static void SetStartupProfile(Guid alias, string filename)
		{
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StartupProfilesKey))
			{
				key.SetValue(alias.ToString(), filename);
			}
		}

		/// <summary>Drops every alias entry naming that file (case-insensitive).</summary>
		public static void RemoveStartupProfile(string filename)
		{
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StartupProfilesKey, true))
			{
				if (key == null)
					return;

				foreach (string alias in key.GetValueNames())
				{
					if (string.Compare(key.GetValue(alias) as string, filename, StringComparison.OrdinalIgnoreCase) == 0)
						key.DeleteValue(alias);
				}
			}
		}
	}
}
