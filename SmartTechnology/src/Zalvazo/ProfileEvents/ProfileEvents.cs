/*
 * Implements the in-process event hub. A ProfileEvent holds one optional first handler plus a list
 * of registered handlers, and Broadcast calls them synchronously on the caller's thread. An
 * exception from any handler stops the remaining handlers and reaches the caller. EventsInstance
 * keeps one ProfileEventsClass behind IProfileEvents. That class adds further events and setters
 * for first handlers, and because SetFirstHandler is internal, code outside this assembly sets a
 * first handler only through those setters after casting the hub to ProfileEventsClass.
 */
namespace Zalvazo.ProfileEvents
{
	using System.Collections.Generic;

	using Zalvazo.CustomArgs;
	using Zalvazo.Devices;
	using Zalvazo.Interfaces;

	/// <summary>
	/// A single-argument callback; the value passed to Broadcast reaches every handler unchanged.
	/// </summary>
	public delegate void Handler<T>(T args);

	/// <summary>
	/// One event of the hub. The first handler, when set, runs before every registered handler;
	/// the registered handlers then run in the order they registered.
	/// </summary>
	public class ProfileEvent<T>
	{
		/// <summary>
		/// Only one slot: setting it again replaces the earlier handler, and null empties it.
		/// </summary>
		private Handler<T>				m_firstHandler;
		/// <summary>
		/// Duplicates are kept, so a handler registered twice runs twice per broadcast.
		/// </summary>
		private readonly List<Handler<T>>	m_handlers = new List<Handler<T>>();

		public void						Register(Handler<T> handler)
		{
			this.m_handlers.Add(handler);
		}

		/// <summary>
		/// Internal, so outside this assembly it is reached only through ProfileEventsClass's
		/// ...FirstHandler methods.
		/// </summary>
		internal void					SetFirstHandler(Handler<T> handler)
		{
			this.m_firstHandler = handler;
		}

		/// <summary>
		/// Handlers run over a snapshot, so a handler registered during a broadcast is first called
		/// on the next one.
		/// </summary>
		public void						Broadcast(T args)
		{
			if (this.m_firstHandler != null)
				this.m_firstHandler(args);

			// A handler may register another while the event runs.
			foreach (Handler<T> handler in this.m_handlers.ToArray())
				handler(args);
		}
	}

	public static class EventsInstance
	{
		/// <summary>
		/// The one hub for the process, created when EventsInstance is first used.
		/// </summary>
		private static readonly IProfileEvents m_events = new ProfileEventsClass();

		public static IProfileEvents Events
		{
			// Typed as the interface, so the events that only ProfileEventsClass declares need a
			// cast, as ProfileDoc.OnNewDoc does.
			get { return m_events; }
		}
	}

	public class ProfileEventsClass : IProfileEvents
	{
		/// <summary>
		/// Each event object is created once with the hub and never replaced, so handlers
		/// registered on it stay registered.
		/// </summary>
		public ProfileEvent<System.EventArgs>					EditorLostFocus { get; } = new ProfileEvent<System.EventArgs>();
		public ProfileEvent<System.EventArgs>					EditorGotFocus { get; } = new ProfileEvent<System.EventArgs>();
		public ProfileEvent<System.EventArgs>					EditorClosing { get; } = new ProfileEvent<System.EventArgs>();
		public ProfileEvent<ToolStripVisibleArgs>				ToolStripVisible { get; } = new ProfileEvent<ToolStripVisibleArgs>();
		public ProfileEvent<ProfileButtonActivatedChanged>		ProfileButtonActivatedChanged { get; } = new ProfileEvent<ProfileButtonActivatedChanged>();
		public ProfileEvent<ViewButtonActivatedChanged>			ViewButtonActivatedChanged { get; } = new ProfileEvent<ViewButtonActivatedChanged>();
		public ProfileEvent<ControlSelectionChangeArgs>			ControlSelectionChange { get; } = new ProfileEvent<ControlSelectionChangeArgs>();
		public ProfileEvent<HidControlEventArgs>				ControlValueChanged { get; } = new ProfileEvent<HidControlEventArgs>();
		public ProfileEvent<HidDeviceOpenedArgs>				HidDeviceOpened { get; } = new ProfileEvent<HidDeviceOpenedArgs>();
		public ProfileEvent<HidDeviceClosedArgs>				HidDeviceClosed { get; } = new ProfileEvent<HidDeviceClosedArgs>();
		public ProfileEvent<NoArgs>								Command_NewProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_OpenProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_SaveProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_SaveasProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_TestProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_PrintProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_ActivateProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<NoArgs>								Command_ViewPressed { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<SeedChangedArgs>					SeedChanged { get; } = new ProfileEvent<SeedChangedArgs>();
		public ProfileEvent<NoArgs>								LanguageChanged { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<DeviceChangeEventArgs>				HidDevicePluggedIn { get; } = new ProfileEvent<DeviceChangeEventArgs>();
		public ProfileEvent<DeviceChangeEventArgs>				HidDeviceRemoved { get; } = new ProfileEvent<DeviceChangeEventArgs>();
		public ProfileEvent<ProfileRenamedEventArgs>			ProfileRenamed { get; } = new ProfileEvent<ProfileRenamedEventArgs>();
		public ProfileEvent<DeviceChangedArgs>					DeviceChanged { get; } = new ProfileEvent<DeviceChangedArgs>();

		// Raised by the editor and by the plug-in views.
		public ProfileEvent<ControlDataChangeArgs>				ControlDataChange { get; } = new ProfileEvent<ControlDataChangeArgs>();
		/// <summary>
		/// ProfileDoc broadcasts this from OnNewDoc, carrying the new controller and profile.
		/// </summary>
		public ProfileEvent<NewProfileDataArgs>					NewProfileData { get; } = new ProfileEvent<NewProfileDataArgs>();
		public ProfileEvent<GenericViewButtonEventArgs>			GenericViewButton { get; } = new ProfileEvent<GenericViewButtonEventArgs>();
		public ProfileEvent<NoArgs>								Command_ClearProfile { get; } = new ProfileEvent<NoArgs>();
		public ProfileEvent<DeleteProfileEventArgs>				Command_DeleteProfile { get; } = new ProfileEvent<DeleteProfileEventArgs>();
		public ProfileEvent<SetViewByIdArgs>					SetViewById { get; } = new ProfileEvent<SetViewByIdArgs>();
		/// <summary>
		/// ProfileDoc.ShiftStateAddedHandler and ShiftStateDeletedHandler fit these two events and
		/// mark the document dirty.
		/// </summary>
		public ProfileEvent<ShiftStateAddedArgs>				ShiftStateAdded { get; } = new ProfileEvent<ShiftStateAddedArgs>();
		public ProfileEvent<ShiftStateDeletedArgs>				ShiftStateDeleted { get; } = new ProfileEvent<ShiftStateDeletedArgs>();

		/// <summary>
		/// There are sixteen such setters, and not every event has one; each call replaces that
		/// event's previous first handler. For example, a handler passed to SeedChangedFirstHandler
		/// runs before every handler registered on SeedChanged.
		/// </summary>
		public void Command_ActivateProfileFirstHandler(Handler<NoArgs> handler) { this.Command_ActivateProfile.SetFirstHandler(handler); }
		public void Command_NewProfileFirstHandler(Handler<NoArgs> handler) { this.Command_NewProfile.SetFirstHandler(handler); }
		public void Command_OpenProfileFirstHandler(Handler<NoArgs> handler) { this.Command_OpenProfile.SetFirstHandler(handler); }
		public void Command_SaveasProfileFirstHandler(Handler<NoArgs> handler) { this.Command_SaveasProfile.SetFirstHandler(handler); }
		public void Command_SaveProfileFirstHandler(Handler<NoArgs> handler) { this.Command_SaveProfile.SetFirstHandler(handler); }
		public void Command_TestProfileFirstHandler(Handler<NoArgs> handler) { this.Command_TestProfile.SetFirstHandler(handler); }
		public void Command_ClearProfileFirstHandler(Handler<NoArgs> handler) { this.Command_ClearProfile.SetFirstHandler(handler); }
		public void Command_PrintProfileFirstHandler(Handler<NoArgs> handler) { this.Command_PrintProfile.SetFirstHandler(handler); }
		public void Command_DeleteProfileFirstHandler(Handler<DeleteProfileEventArgs> handler) { this.Command_DeleteProfile.SetFirstHandler(handler); }
		public void Command_ViewPressedFirstHandler(Handler<NoArgs> handler) { this.Command_ViewPressed.SetFirstHandler(handler); }
		public void SetViewByIdFirstHandler(Handler<SetViewByIdArgs> handler) { this.SetViewById.SetFirstHandler(handler); }
		public void SeedChangedFirstHandler(Handler<SeedChangedArgs> handler) { this.SeedChanged.SetFirstHandler(handler); }
		public void ControlDataChangeFirstHandler(Handler<ControlDataChangeArgs> handler) { this.ControlDataChange.SetFirstHandler(handler); }
		public void ShiftStateAddedFirstHandler(Handler<ShiftStateAddedArgs> handler) { this.ShiftStateAdded.SetFirstHandler(handler); }
		public void ShiftStateDeletedFirstHandler(Handler<ShiftStateDeletedArgs> handler) { this.ShiftStateDeleted.SetFirstHandler(handler); }
		public void HidDeviceOpenedFirstHandler(Handler<HidDeviceOpenedArgs> handler) { this.HidDeviceOpened.SetFirstHandler(handler); }
	}
}
