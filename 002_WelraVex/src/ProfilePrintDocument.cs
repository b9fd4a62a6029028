using System;
using System.Drawing.Printing;
using SaiNode.Schema.SD;

namespace WelraVex
{
	/// <summary>
	/// Prints a profile: lays its shift states and controls out on pages with ProfileArtist.
	/// </summary>
	public class ProfilePrintDocument : PrintDocument
	{
		public ProfilePrintDocument(string deviceName, Controller controller, Profile profile)
		{
			throw new NotImplementedException();
		}
	}
}
