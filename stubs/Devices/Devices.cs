// STAND-IN: the controller maker's device library (Zalvazo.Devices), which talks to the
// controllers' driver, is outside this program and can't be had. This replacement simulates
// plugged-in controllers as XML files in a devices folder; see README.
namespace Zalvazo.Devices
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Xml.Linq;

	using Zalvazo.Exceptions;

	/// <summary>
	/// The simulated controllers: one file *.xml per plugged-in controller in the devices folder,
	/// its full path the controller's link name; input reports are lines "hid value" appended to
	/// "link name.input".
	/// </summary>
	internal static class SimulatedDevices
	{
		public static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES");
				if (String.IsNullOrEmpty(folder))
					folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices");
				return Path.GetFullPath(folder);
			}
		}

		public static string[] LinkNames()
		{
			string folder = Folder;
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];
		}

		public static XDocument Load(string linkName)
		{
			if (String.IsNullOrEmpty(linkName) || !File.Exists(linkName))
				throw new DeviceException("No such controller: " + linkName);
			return XDocument.Load(linkName);
		}

		public static bool Write(string linkName, string attribute, string value)
		{
			if (String.IsNullOrEmpty(linkName) || !File.Exists(linkName))
				return false;
			XDocument doc = XDocument.Load(linkName);
			doc.Root.SetAttributeValue(attribute, value);
			doc.Save(linkName);
			return true;
		}

		public static Guid Guid(XDocument doc, string attribute)
		{
			Guid guid;
			return System.Guid.TryParse((string)doc.Root.Attribute(attribute), out guid) ? guid : System.Guid.Empty;
		}
	}

	/// <summary>A plugged-in controller.</summary>
	public class Device
	{
		public Device(string linkName) { this.LinkName = linkName; }
		public string LinkName { get; private set; }
	}

	public class DeviceChangeEventArgs : EventArgs
	{
		public DeviceChangeEventArgs(Device device) { this.Device = device; }
		public Device Device { get; private set; }
	}

	/// <summary>The driver version.</summary>
	public class VersionInfo
	{
		private readonly string m_version;

		internal VersionInfo(string version) { this.m_version = version; }

		public override string ToString() { return this.m_version; }
	}

	public class TorontoDevice : IDisposable
	{
		public TorontoDevice(string linkName)
		{
			XDocument doc = SimulatedDevices.Load(linkName);
			string version = (string)doc.Root.Attribute("DriverVersion");

			this.LinkName = linkName;
			this.Alias = SimulatedDevices.Guid(doc, "Alias");
			this.Balias = SimulatedDevices.Guid(doc, "Balias");
			this.Version = (version == null) ? null : new VersionInfo(version);
		}

		public Guid Alias { get; private set; }
		public Guid Balias { get; private set; }
		public string LinkName { get; private set; }
		public VersionInfo Version { get; private set; }

		/// <summary>The profile file the driver holds ("" none).</summary>
		public string Profile
		{
			get { return (string)SimulatedDevices.Load(this.LinkName).Root.Attribute("Profile") ?? ""; }
			set
			{
				if (!File.Exists(value))
					throw new DeviceException("Can't load the profile " + value);
				if (!SimulatedDevices.Write(this.LinkName, "Profile", value))
					throw new DeviceException("No such controller: " + this.LinkName);
			}
		}

		public void ClearProfile()
		{
			if (!SimulatedDevices.Write(this.LinkName, "Profile", ""))
				throw new DeviceException("No such controller: " + this.LinkName);
		}

		public bool StartCplMode() { return SimulatedDevices.Write(this.LinkName, "CplMode", "true"); }
		public bool StopCplMode() { return SimulatedDevices.Write(this.LinkName, "CplMode", "false"); }

		// Nothing is held open between calls.
		public void Close() { }
		public void Dispose() { }

		public static Guid GetAlias(string linkName)
		{
			try { return SimulatedDevices.Guid(SimulatedDevices.Load(linkName), "Alias"); }
			catch (DeviceException) { return Guid.Empty; }
		}

		public static string GetActiveProfile(string linkName)
		{
			try { return (string)SimulatedDevices.Load(linkName).Root.Attribute("Profile") ?? ""; }
			catch (DeviceException) { return null; }
		}
	}

	public class HidControl
	{
		public HidControl(HidDeviceReader parentHidReader, uint hid, int value, int max)
		{
			this.ParentHidReader = parentHidReader;
			this.Hid = hid;
			this.Value = value;
			this.Max = max;
		}

		public uint Hid { get; private set; }
		public int Value { get; set; }
		public int Max { get; private set; }
		public HidDeviceReader ParentHidReader { get; private set; }
	}

	public class HidControlEventArgs : EventArgs
	{
		public HidControlEventArgs(uint id, int value, HidControl sender)
		{
			this.Id = id;
			this.Value = value;
			this.Sender = sender;
		}

		public uint Id { get; private set; }
		public int Value { get; private set; }
		public HidControl Sender { get; private set; }
	}

	/// <summary>
	/// Reads a controller's input reports (appended to its .input file after StartReadThread) and
	/// hands each to the handler on the thread that made the reader.
	/// </summary>
	public class HidDeviceReader : IDisposable
	{
		private readonly EventHandler<HidControlEventArgs> m_handler;
		private readonly SynchronizationContext m_context;
		private readonly HashSet<uint> m_latched = new HashSet<uint>();
		private volatile bool m_antiJitter;
		private volatile bool m_running;

		public HidDeviceReader(string linkName, EventHandler<HidControlEventArgs> handler)
		{
			XElement root = SimulatedDevices.Load(linkName).Root;

			this.LinkName = linkName;
			this.m_handler = handler;
			this.m_context = SynchronizationContext.Current;
			this.ControlButtons = new Dictionary<uint, HidControl>();
			this.ControlValues = new Dictionary<uint, HidControl>();

			foreach (XElement button in root.Elements("Button"))
			{
				uint hid = (uint)button.Attribute("Hid");
				this.ControlButtons[hid] = new HidControl(this, hid, 0, 1);
			}
			foreach (XElement axis in root.Elements("Axis"))
			{
				uint hid = (uint)axis.Attribute("Hid");
				int max = (int)axis.Attribute("Max");
				this.ControlValues[hid] = new HidControl(this, hid, (max + 1) / 2, max);
			}
		}

		public string LinkName { get; private set; }
		public Dictionary<uint, HidControl> ControlButtons { get; private set; }
		public Dictionary<uint, HidControl> ControlValues { get; private set; }
		public bool AntiJitterActivated { set { this.m_antiJitter = value; } }

		public void StartReadThread()
		{
			string input = this.LinkName + ".input";
			long position = File.Exists(input) ? new FileInfo(input).Length : 0;

			this.m_running = true;
			Thread thread = new Thread(() => this.Follow(input, position));
			thread.IsBackground = true;
			thread.Start();
		}

		public void SetButtonLatchedState(uint hid, bool latched)
		{
			lock (this.m_latched)
			{
				if (latched)
					this.m_latched.Add(hid);
				else
					this.m_latched.Remove(hid);
			}
		}

		public void Dispose() { this.m_running = false; }

		private void Follow(string input, long position)
		{
			while (this.m_running)
			{
				Thread.Sleep(50);
				if (!File.Exists(input))
					continue;

				string text;
				try
				{
					using (FileStream stream = new FileStream(input, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
					{
						if (stream.Length < position)
							position = 0;
						stream.Position = position;
						byte[] bytes = new byte[stream.Length - position];
						int count = stream.Read(bytes, 0, bytes.Length);
						int end = (count == 0) ? 0 : Array.LastIndexOf(bytes, (byte)'\n', count - 1) + 1;
						text = Encoding.ASCII.GetString(bytes, 0, end);
						position += end;
					}
				}
				catch (IOException)
				{
					// The file went away or is being replaced: try again next time.
					continue;
				}

				foreach (string line in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					uint hid;
					int value;
					if (parts.Length == 2 && uint.TryParse(parts[0], out hid) && int.TryParse(parts[1], out value))
					{
						if (this.m_context != null)
							this.m_context.Post(state => this.Report(hid, value), null);
						else
							this.Report(hid, value);
					}
				}
			}
		}

		private void Report(uint hid, int value)
		{
			if (!this.m_running)
				return;

			HidControl control;
			if (this.ControlButtons.TryGetValue(hid, out control))
			{
				bool latched;
				lock (this.m_latched)
					latched = this.m_latched.Contains(hid);

				// A latched button toggles on each press; its release is not reported.
				if (latched)
				{
					if (value <= 0)
						return;
					value = (control.Value > 0) ? 0 : 1;
				}
			}
			else if (this.ControlValues.TryGetValue(hid, out control))
			{
				if (this.m_antiJitter && Math.Abs(value - control.Value) == 1)
					return;
			}
			else
			{
				return;
			}

			control.Value = value;
			this.m_handler(control, new HidControlEventArgs(hid, value, control));
		}
	}

	/// <summary>
	/// Watches the devices folder and broadcasts HidDevicePluggedIn / HidDeviceRemoved, on the
	/// thread that called Start, for each controller file added or removed after Start.
	/// </summary>
	public class ConnectedDevicesManager
	{
		public class Instance
		{
			private static readonly ConnectedDevicesManager m_manager = new ConnectedDevicesManager();

			public static ConnectedDevicesManager Manager { get { return m_manager; } }
		}

		// Each Start makes a new run; a watching thread ends once its run is no longer current.
		private volatile object m_run;

		public void Start()
		{
			object run = new object();
			SynchronizationContext context = SynchronizationContext.Current;
			HashSet<string> known = new HashSet<string>(SimulatedDevices.LinkNames(), StringComparer.OrdinalIgnoreCase);

			this.m_run = run;
			Thread thread = new Thread(() =>
			{
				while (this.m_run == run)
				{
					Thread.Sleep(250);
					HashSet<string> now;
					try
					{
						now = new HashSet<string>(SimulatedDevices.LinkNames(), StringComparer.OrdinalIgnoreCase);
					}
					catch (IOException)
					{
						// The folder changed while it was listed: look again next time.
						continue;
					}
					string[] added = now.Where(link => !known.Contains(link)).ToArray();
					string[] removed = known.Where(link => !now.Contains(link)).ToArray();
					known = now;

					if (added.Length == 0 && removed.Length == 0)
						continue;

					SendOrPostCallback broadcast = state =>
					{
						if (this.m_run != run)
							return;
						foreach (string link in removed)
							ProfileEvents.EventsInstance.Events.HidDeviceRemoved.Broadcast(new DeviceChangeEventArgs(new Device(link)));
						foreach (string link in added)
							ProfileEvents.EventsInstance.Events.HidDevicePluggedIn.Broadcast(new DeviceChangeEventArgs(new Device(link)));
					};
					if (context != null)
						context.Post(broadcast, null);
					else
						broadcast(null);
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop() { this.m_run = null; }
	}

	/// <summary>The plugged-in controllers.</summary>
	public class DeviceList
	{
		public IEnumerable<Device> Devices
		{
			get { return SimulatedDevices.LinkNames().Select(link => new Device(link)).ToArray(); }
		}
	}
}

namespace Zalvazo.Exceptions
{
	public class DeviceException : System.Exception
	{
		public DeviceException(string message) : base(message) { }
	}
}
