namespace Zalvazo.DeviceSeeds
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	using SaiNode;
	using SaiNode.Schema.SD;

	using Zalvazo.CustomArgs;
	using Zalvazo.Devices;

	/// <summary>
	/// One kind of controller: its Guid (the balias of its controllers), its name and its
	/// controller definition.
	/// </summary>
	public class Seed
	{
		public Seed(Guid guid, string name, Controller controller)
		{
			this.Guid = guid;
			this.Name = name;
			this.Controller = controller;
		}

		public Guid			Guid { get; private set; }
		public string		Name { get; private set; }
		public Controller	Controller { get; private set; }

		/// <summary>Reads a seed file: &lt;Seed Guid=".." Name=".."&gt;&lt;Controller&gt;..</summary>
		public static Seed	Load(string path)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(path);
			XmlElement root = document.DocumentElement;
			Controller controller = null;
			foreach (XmlNode child in root.ChildNodes)
			{
				if (child is XmlElement && child.Name == "Controller")
					controller = (Controller)Base.Read((XmlElement)child);
			}
			if (root.Name != "Seed" || controller == null)
				throw new FormatException(path + " is not a seed file");
			return new Seed(new Guid(root.GetAttribute("Guid")), root.GetAttribute("Name"), controller);
		}

		public override string ToString()
		{
			return this.Name;
		}
	}

	/// <summary>
	/// The seeds the editor knows, the one it shows (the current seed), and the plugged-in
	/// controllers.
	/// </summary>
	public class Seeds : IEnumerable
	{
		private static readonly Seeds	m_instance = new Seeds();
		private readonly List<Seed>		m_seeds = new List<Seed>();
		private readonly DeviceList		m_deviceList = new DeviceList();
		private int						m_curIndex = -1;

		public static Seeds				Instance
		{
			get { return m_instance; }
		}

		public int						SeedCount
		{
			get { return this.m_seeds.Count; }
		}

		public DeviceList				DeviceList
		{
			get { return this.m_deviceList; }
		}

		/// <summary>Selecting another seed broadcasts SeedChanged.</summary>
		public int						CurIndex
		{
			get { return this.m_curIndex; }
			set
			{
				if (value < 0 || value >= this.m_seeds.Count)
					return;

				Seed old = this.CurSeed;
				this.m_curIndex = value;
				if (old != this.CurSeed)
					ProfileEvents.EventsInstance.Events.SeedChanged.Broadcast(new SeedChangedArgs(this.CurSeed));
			}
		}

		public Seed						CurSeed
		{
			get { return (this.m_curIndex >= 0 && this.m_curIndex < this.m_seeds.Count) ? this.m_seeds[this.m_curIndex] : null; }
		}

		public Guid						CurBalias
		{
			get { return (this.CurSeed == null) ? Guid.Empty : this.CurSeed.Guid; }
		}

		/// <summary>The -link=NAME command-line argument, else empty.</summary>
		public string					CmdLineLink
		{
			get
			{
				foreach (string arg in Environment.GetCommandLineArgs())
				{
					if (arg.StartsWith("-link=", StringComparison.OrdinalIgnoreCase))
						return arg.Substring("-link=".Length);
				}
				return string.Empty;
			}
		}

		/// <summary>False when started with -auto.</summary>
		public bool						ShowSeedList
		{
			get { return Array.FindIndex(Environment.GetCommandLineArgs(), arg => string.Compare(arg, "-auto", StringComparison.OrdinalIgnoreCase) == 0) < 0; }
		}

		public bool						CurSeedPluggedIn
		{
			get { return this.CurSeed != null && this.FindPluggedInDeviceWithBalias(this.CurSeed.Guid) != null; }
		}

		/// <summary>The alias of the plugged-in controller of the current seed, else Guid.Empty.</summary>
		public Guid						CurAlias
		{
			get
			{
				Device device = (this.CurSeed == null) ? null : this.FindPluggedInDeviceWithBalias(this.CurSeed.Guid);
				return (device == null) ? Guid.Empty : TorontoDevice.GetAlias(device.LinkName);
			}
		}

		public IEnumerator				GetEnumerator()
		{
			return this.m_seeds.GetEnumerator();
		}

		/// <summary>
		/// Reads the seed files of the common seed folder, then of the local one: a local seed
		/// replaces a common one with the same Guid. A damaged file is skipped.
		/// </summary>
		public void						LoadSeeds()
		{
			this.InitializeAnEmptySeedList();
			foreach (string folder in new string[] { Folders.CommonSeed, Folders.LocalSeed })
			{
				if (!Directory.Exists(folder))
					continue;

				string[] files = Directory.GetFiles(folder, "*.xml");
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					try
					{
						this.Add(Seed.Load(file));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void						InitializeAnEmptySeedList()
		{
			this.m_seeds.Clear();
			this.m_curIndex = -1;
		}

		/// <summary>Adds a seed, or replaces the one with the same Guid.</summary>
		public void						Add(Seed seed)
		{
			int index = this.m_seeds.FindIndex(s => s.Guid == seed.Guid);
			if (index >= 0)
				this.m_seeds[index] = seed;
			else
				this.m_seeds.Add(seed);
		}

		/// <summary>
		/// Selects the seed of the -link controller, else of the first plugged-in controller that
		/// has a seed; false when it selected none.
		/// </summary>
		public bool						SetInitialSeed()
		{
			List<Device> candidates = new List<Device>();
			Device linked = this.FindDeviceWithLinkName(this.CmdLineLink);
			if (linked != null)
				candidates.Add(linked);
			candidates.AddRange(this.DeviceList.Devices);

			foreach (Device device in candidates)
			{
				int index = this.IndexOfBalias(device.LinkName);
				if (index >= 0)
				{
					this.CurIndex = index;
					return true;
				}
			}
			return false;
		}

		public Device					FindPluggedInDeviceWithAlias(Guid alias)
		{
			return this.FindDevice(device => TorontoDevice.GetAlias(device.LinkName) == alias);
		}

		public Device					FindPluggedInDeviceWithBalias(Guid balias)
		{
			return this.FindDevice(device => Balias(device.LinkName) == balias);
		}

		public Device					FindDeviceWithLinkName(string linkName)
		{
			return this.FindDevice(device => string.Compare(device.LinkName, linkName, StringComparison.OrdinalIgnoreCase) == 0);
		}

		private Device					FindDevice(Predicate<Device> match)
		{
			foreach (Device device in this.DeviceList.Devices)
			{
				if (match(device))
					return device;
			}
			return null;
		}

		private int						IndexOfBalias(string linkName)
		{
			Guid balias = Balias(linkName);
			return this.m_seeds.FindIndex(seed => seed.Guid == balias);
		}

		private static Guid				Balias(string linkName)
		{
			try
			{
				using (TorontoDevice device = new TorontoDevice(linkName))
					return device.Balias;
			}
			catch (Zalvazo.Exceptions.DeviceException)
			{
				return Guid.Empty;
			}
		}
	}
}
