/*
 * Defines the contracts between the host and its controller plug-ins: an event hub of typed
 * events, the editor views a plug-in supplies for each alias, the main-window content it supplies
 * for each skin id, and an optional hook through which a plug-in installs its own seed. A
 * plug-in's IProfileDevice is the factory for the other two view kinds. Views receive their data
 * through InitData(profile, controller). The application view is driven through the Initialize and
 * Uninitialize pair.
 */
namespace Zalvazo.Interfaces
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Windows.Forms.Integration;

	using SaiNode.Schema.SD;

	using Zalvazo.CustomArgs;
	using Zalvazo.DeviceSeeds;
	using Zalvazo.Devices;
	using Zalvazo.ProfileEvents;

	/// <summary>
	/// Every member is a get-only ProfileEvent, so callers can Register handlers or Broadcast but
	/// cannot replace an event; ProfileEventsClass adds further events and first-handler setters
	/// that are reachable only by casting to it.
	/// </summary>
	public interface IProfileEvents
	{
		ProfileEvent<EventArgs>						EditorLostFocus { get; }
		ProfileEvent<EventArgs>						EditorGotFocus { get; }
		ProfileEvent<EventArgs>						EditorClosing { get; }
		ProfileEvent<ToolStripVisibleArgs>			ToolStripVisible { get; }
		ProfileEvent<ProfileButtonActivatedChanged>	ProfileButtonActivatedChanged { get; }
		ProfileEvent<ViewButtonActivatedChanged>	ViewButtonActivatedChanged { get; }
		ProfileEvent<ControlSelectionChangeArgs>	ControlSelectionChange { get; }
		ProfileEvent<HidControlEventArgs>			ControlValueChanged { get; }
		ProfileEvent<HidDeviceOpenedArgs>			HidDeviceOpened { get; }
		ProfileEvent<HidDeviceClosedArgs>			HidDeviceClosed { get; }
		ProfileEvent<NoArgs>						Command_NewProfile { get; }
		ProfileEvent<NoArgs>						Command_OpenProfile { get; }
		ProfileEvent<NoArgs>						Command_SaveProfile { get; }
		ProfileEvent<NoArgs>						Command_SaveasProfile { get; }
		ProfileEvent<NoArgs>						Command_TestProfile { get; }
		ProfileEvent<NoArgs>						Command_PrintProfile { get; }
		ProfileEvent<NoArgs>						Command_ActivateProfile { get; }
		ProfileEvent<NoArgs>						Command_ViewPressed { get; }
		ProfileEvent<SeedChangedArgs>				SeedChanged { get; }
		ProfileEvent<NoArgs>						LanguageChanged { get; }
		ProfileEvent<DeviceChangeEventArgs>			HidDevicePluggedIn { get; }
		ProfileEvent<DeviceChangeEventArgs>			HidDeviceRemoved { get; }
		ProfileEvent<ProfileRenamedEventArgs>		ProfileRenamed { get; }
		ProfileEvent<DeviceChangedArgs>				DeviceChanged { get; }
	}

	/// <summary>
	/// An editor view of a controller plug-in: a WinForms Control.
	/// </summary>
	public interface IProfileView
	{
		bool		Visible { get; set; }
		/// <summary>
		/// Write-only: the host can size a view but cannot read its size back through this
		/// interface.
		/// </summary>
		Size		Size { set; }
		Icon		ViewIcon { get; }
		string		ViewName { get; }
		string		Id { get; }

		void		Close();
		void		Invalidate();
		/// <summary>
		/// Hands the view the profile being edited and the controller definition it belongs to.
		/// </summary>
		void		InitData(Profile profile, Controller controller);
	}

	/// <summary>
	/// The entry point of a controller plug-in dll.
	/// </summary>
	public interface IProfileDevice
	{
		/// <summary>
		/// Read-only, so the caller cannot add views to or remove views from the plug-in's set.
		/// </summary>
		ReadOnlyCollection<IProfileView>	Views(string alias);
		IApplicationView					ApplicationView(string skinId);
	}

	/// <summary>
	/// The main window's content given by a controller plug-in: a WPF UserControl.
	/// </summary>
	public interface IApplicationView
	{
		event EventHandler								Close_Clicked;
		event EventHandler								Maximize_Clicked;
		event EventHandler								Minimize_Clicked;
		event EventHandler								ShowTips_Clicked;
		event EventHandler								ProgrammingVisible_Changed;
		event EventHandler<ContactUsArgs>				ContactUs_Clicked;
		event EventHandler<DownloadProfilesArgs>		DownloadProfiles_Clicked;
		event EventHandler<DownloadSoftwareArgs>		DownloadSoftware_Clicked;
		event EventHandler<ViewManualArgs>				ViewManual_Clicked;

		/// <summary>
		/// Write-only: the host pushes the seed list into the view and never reads it back.
		/// </summary>
		List<Seed>			SeedList { set; }
		/// <summary>
		/// A WPF element that hosts WinForms content, so the WinForms profile editor can sit inside
		/// this WPF view.
		/// </summary>
		WindowsFormsHost	ProfileEditor { get; }
		/// <summary>
		/// Together with WindowWidth and WindowHeight, tells the host how to size its window around
		/// the view.
		/// </summary>
		bool				WindowResizeable { get; }
		int					WindowWidth { get; }
		int					WindowHeight { get; }
		string				DriverVersionString { set; }
		string				SoftwareVersionString { set; }

		/// <summary>
		/// Paired with Uninitialize, which takes no controller or profile.
		/// </summary>
		void				Initialize(Controller controller, Profile profile);
		void				Uninitialize();
	}

	/// <summary>
	/// A controller plug-in dll that brings the seed of its own controller.
	/// </summary>
	public interface IControllerDllContainsSeed
	{
		/// <summary>
		/// Takes no path or seed, so the plug-in itself decides what to install and where.
		/// </summary>
		void				InstallSeed();
	}
}
