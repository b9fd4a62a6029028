namespace Zalvazo.CustomArgs
{
	using System;
	using System.Windows.Forms;

	using SaiNode.Schema.SD;

	using Zalvazo.Devices;
	using Zalvazo.DeviceSeeds;

	public class NoArgs : EventArgs
	{
	}

	public class SeedChangedArgs : EventArgs
	{
		public SeedChangedArgs(Seed seed) { this.Seed = seed; }
		public Seed Seed { get; private set; }
	}

	/// <summary>
	/// The controller the editor now shows; a null device means none is connected.
	/// </summary>
	public class DeviceChangedArgs : EventArgs
	{
		public DeviceChangedArgs(TorontoDevice device) { this.Device = device; }
		public TorontoDevice Device { get; private set; }
	}

	public class ProfileRenamedEventArgs : EventArgs
	{
		public ProfileRenamedEventArgs(string oldFilename, string newFilename)
		{
			this.OldFilename = oldFilename;
			this.NewFilename = newFilename;
		}

		public string OldFilename { get; private set; }
		public string NewFilename { get; private set; }
	}

	public class ContactUsArgs : EventArgs
	{
		public ContactUsArgs(string url) { this.url = url; }
		public string url { get; private set; }
	}

	public class DownloadProfilesArgs : EventArgs
	{
		public DownloadProfilesArgs(string url) { this.url = url; }
		public string url { get; private set; }
	}

	public class DownloadSoftwareArgs : EventArgs
	{
		public DownloadSoftwareArgs(string url) { this.url = url; }
		public string url { get; private set; }
	}

	public class ViewManualArgs : EventArgs
	{
		public ViewManualArgs(string url, string htmlFile)
		{
			this.url = url;
			this.htmlFile = htmlFile;
		}

		public string url { get; private set; }
		public string htmlFile { get; private set; }
	}

	public class ProfileButtonActivatedChanged : EventArgs
	{
		public ProfileButtonActivatedChanged(bool activated) { this.Activated = activated; }
		public bool Activated { get; private set; }
	}

	public class ViewButtonActivatedChanged : EventArgs
	{
		public ViewButtonActivatedChanged(bool activated) { this.Activated = activated; }
		public bool Activated { get; private set; }
	}

	public class SetViewByIdArgs : EventArgs
	{
		public SetViewByIdArgs(string id) { this.Id = id; }
		public string Id { get; private set; }
	}

	public class NewProfileDataArgs : EventArgs
	{
		public NewProfileDataArgs(Controller controller, Profile profile)
		{
			this.Controller = controller;
			this.Profile = profile;
		}

		public Controller Controller { get; private set; }
		public Profile Profile { get; private set; }
	}

	public class ControlDataChangeArgs : EventArgs
	{
	}

	public class ControlSelectionChangeArgs : EventArgs
	{
		public ControlSelectionChangeArgs(int index) { this.Index = index; }
		public int Index { get; private set; }
	}

	public class ToolStripVisibleArgs : EventArgs
	{
		public ToolStripVisibleArgs(bool visible) { this.Visible = visible; }
		public bool Visible { get; private set; }
	}

	public class DeleteProfileEventArgs : EventArgs
	{
		public DeleteProfileEventArgs(string filename) { this.Filename = filename; }
		public string Filename { get; private set; }
	}

	public class GenericViewButtonEventArgs : EventArgs
	{
		public GenericViewButtonEventArgs(Control button) { this.Button = button; }
		public Control Button { get; private set; }
	}

	public class HidDeviceOpenedArgs : EventArgs
	{
		public HidDeviceOpenedArgs(HidDeviceReader hidDevice) { this.HidDevice = hidDevice; }
		public HidDeviceReader HidDevice { get; private set; }
	}

	public class HidDeviceClosedArgs : EventArgs
	{
		public HidDeviceClosedArgs(string linkName) { this.LinkName = linkName; }
		public string LinkName { get; private set; }
	}

	public class ShiftStateAddedArgs : EventArgs
	{
	}

	public class ShiftStateDeletedArgs : EventArgs
	{
	}
}
