// Stand-in for a controller's plug-in dll: the entry point the program finds with GrabInterface.
namespace StandInPad
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Xml;

	using SaiNode;
	using SaiNode.Schema.SD;

	using Zalvazo.DeviceSeeds;
	using Zalvazo.Interfaces;

	/// <summary>
	/// The simulated pad's plug-in: its editor views, its application view and its own seed.
	/// </summary>
	public class PadDevice : IProfileDevice, IControllerDllContainsSeed
	{
		public ReadOnlyCollection<IProfileView>	Views(string alias)
		{
			return new ReadOnlyCollection<IProfileView>(new List<IProfileView>
			{
				new PadView("StandInPad.Controls", "Controls", false),
				new PadView("StandInPad.Assignments", "Assignments", true),
			});
		}

		public IApplicationView					ApplicationView(string skinId)
		{
			return new PadApplicationView();
		}

		/// <summary>Adds the seed embedded in this dll to the program's seeds.</summary>
		public void								InstallSeed()
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			using (var stream = typeof(PadDevice).Assembly.GetManifestResourceStream("Seed.xml"))
				document.Load(stream);
			XmlElement root = document.DocumentElement;
			Controller controller = (Controller)Base.Read((XmlElement)root.SelectSingleNode("Controller"));
			Seeds.Instance.Add(new Seed(new Guid(root.GetAttribute("Guid")), root.GetAttribute("Name"), controller));
		}
	}
}
