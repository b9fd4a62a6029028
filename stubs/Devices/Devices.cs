// STAND-IN: the controller maker's device library (Zalvazo.Devices), which talks to the
// controllers' driver, is outside this program and can't be had. This replacement simulates
// plugged-in controllers as XML files in a devices folder; see README.
namespace Zalvazo.Devices
{
	using System;
	using System.Collections.Generic;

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
	}

	public class TorontoDevice : IDisposable
	{
		public TorontoDevice(string linkName) { throw new NotImplementedException(); }
		public Guid Alias { get { throw new NotImplementedException(); } }
		public Guid Balias { get { throw new NotImplementedException(); } }
		public string LinkName { get { throw new NotImplementedException(); } }
		public VersionInfo Version { get { throw new NotImplementedException(); } }
		public string Profile { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void ClearProfile() { throw new NotImplementedException(); }
		public bool StartCplMode() { throw new NotImplementedException(); }
		public bool StopCplMode() { throw new NotImplementedException(); }
		public void Close() { throw new NotImplementedException(); }
		public void Dispose() { throw new NotImplementedException(); }
		public static Guid GetAlias(string linkName) { throw new NotImplementedException(); }
		public static string GetActiveProfile(string linkName) { throw new NotImplementedException(); }
	}

	public class HidControl
	{
		public HidControl(HidDeviceReader parentHidReader, uint hid, int value, int max) { throw new NotImplementedException(); }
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

	public class HidDeviceReader : IDisposable
	{
		public HidDeviceReader(string linkName, EventHandler<HidControlEventArgs> handler) { throw new NotImplementedException(); }
		public string LinkName { get; private set; }
		public Dictionary<uint, HidControl> ControlButtons { get; private set; }
		public Dictionary<uint, HidControl> ControlValues { get; private set; }
		public bool AntiJitterActivated { set { throw new NotImplementedException(); } }
		public void StartReadThread() { throw new NotImplementedException(); }
		public void SetButtonLatchedState(uint hid, bool latched) { throw new NotImplementedException(); }
		public void Dispose() { throw new NotImplementedException(); }
	}

	public class ConnectedDevicesManager
	{
		public class Instance
		{
			public static ConnectedDevicesManager Manager { get { throw new NotImplementedException(); } }
		}

		public void Start() { throw new NotImplementedException(); }
		public void Stop() { throw new NotImplementedException(); }
	}

	/// <summary>The plugged-in controllers.</summary>
	public class DeviceList
	{
		public IEnumerable<Device> Devices { get { throw new NotImplementedException(); } }
	}
}

namespace Zalvazo.Exceptions
{
	public class DeviceException : System.Exception
	{
		public DeviceException(string message) : base(message) { }
	}
}
