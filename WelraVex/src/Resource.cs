/*
 * Loads each image of the printed profile once, on first use of the class, from a PNG embedded in
 * the assembly, and shares it as a read-only field.
 */
using System.Drawing;

namespace WelraVex
{
	/// <summary>
	/// The images of the printed profile, embedded from the Images folder.
	/// </summary>
	internal static class Resource
	{
		private static Image Load(string name)
		{
			// The resource name is built from the given name, so "Hat0Image" gives
			// "WelraVex.Hat0Image.png". The stream is not disposed, because GDI+ keeps reading
			// from it for as long as the image lives.
			return Image.FromStream(typeof(Resource).Assembly.GetManifestResourceStream("WelraVex." + name + ".png"));
		}

		/// <summary>
		/// Every field loads in the one static initializer, so if any resource fails to load, the
		/// first use of any field fails.
		/// </summary>
		internal static readonly Image Hat0Image = Load("Hat0Image");
		internal static readonly Image Hat1Image = Load("Hat1Image");
		internal static readonly Image Hat2Image = Load("Hat2Image");
		internal static readonly Image Hat3Image = Load("Hat3Image");
		internal static readonly Image Hat4Image = Load("Hat4Image");
		internal static readonly Image Hat5Image = Load("Hat5Image");
		internal static readonly Image Hat6Image = Load("Hat6Image");
		internal static readonly Image Hat7Image = Load("Hat7Image");
		internal static readonly Image Hat8Image = Load("Hat8Image");
		internal static readonly Image FallbackImage = Load("FallbackImage");
		internal static readonly Image IncrementImage = Load("IncrementImage");
		internal static readonly Image DecrementImage = Load("DecrementImage");
		internal static readonly Image ShiftImage = Load("ShiftImage");
	}
}
