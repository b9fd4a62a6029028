/*
 * Hosts the profile editor's toolstrip and links one connected device to the loaded profile
 * document. OnLoad builds the controls, subscribes to the shared profile events and enables input.
 * A device change closes any open device and reader, opens the new pair, and pushes the profile's
 * latched-button states to the reader. Reports from the reader pass through
 * SendControlValueChanged, which filters them, selects the matching control and rebroadcasts the
 * value. Toolstrip clicks and command broadcasts both end in the Handler_ methods, which act on
 * the shared document and the open device.
 */
namespace Zalvazo.ProfileEditorControl
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.IO;
	using System.Windows.Forms;
	using System.Windows.Threading;

	using Microsoft.Win32;

	using SaiClickPowerRadioFix;
	using SaiDoc;
	using SaiInplaceEdit;
	using SaiNode;
	using SaiNode.Schema.SD;
	using SmartTechnology;

	using Zalvazo.CustomArgs;
	using Zalvazo.Devices;
	using Zalvazo.DeviceSeeds;
	using Zalvazo.Exceptions;
	using Zalvazo.Interfaces;
	using Zalvazo.ProfileEvents;

    public class MainForm : UserControl
    {
		/// <summary>
		/// Only visual styles are set here; controls are built later by Initalise, which OnLoad
		/// calls.
		/// </summary>
		public							MainForm()
		{
			Application.EnableVisualStyles();
		}

		// Private properties                                               --

		private bool				EnableProfile
		{
			// Mirrors the profile button's Enabled flag so that EnableProfileButton can compare it
			// with the seed's plugged-in state.
			get
			{
				return this.m_toolStripButtonProfile.Enabled;
			}
			set
			{
				this.m_toolStripButtonProfile.Enabled = value;
			}
		}

		private bool				EnableTest
		{
			get
			{
				return this.toolStripTestButton.Enabled;
			}
			set
			{
				this.toolStripTestButton.Enabled = value;
			}
		}

		/// <summary>
		/// A titled document gives its path's name without extension, so a path ending in Race.prf
		/// gives "Race". An untitled one gives the localized Untitled text, or the literal
		/// "Untitled" when that text is null or empty.
		/// </summary>
		private string				FileName
		{	get
			{
				if (this.m_profile.Doc.Title.HasTitle)
				{
					return Path.GetFileNameWithoutExtension(this.m_profile.Doc.Title.Path);
				}
				else
				{
					string ret = ProfileEditorForms.Localize.Untitled;
					return (String.IsNullOrEmpty(ret)) ? "Untitled" : ret;
				}
			}
		}

		/// <summary>
		/// Builds the controls, then applies the "$this" resources to the control itself. The Font
		/// is first set to the system default and finally set to null, so the control falls back to
		/// its parent's font.
		/// </summary>
		public void						Initalise()
		{
			var						manager = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.InitializeComponent();

			this.SuspendLayout();

            this.Font = System.Drawing.SystemFonts.DefaultFont;
            this.AccessibleDescription = null;
            this.AccessibleName = null;

			manager.ApplyResources(this, "$this");

            this.BackgroundImage = null;
            this.Font = null;
            this.Name = "MainForm";
			this.ResumeLayout(false);
			// DropDownButtonIndex is the Views split button, given the order used in
			// InitializeComponent's AddRange. Reordering those items changes which button is hidden.
			this.m_toolStrip.Items[ViewManager.DropDownButtonIndex].Visible = false; //Remove the "Views" button
			this.m_toolStrip.Renderer = new ProfileToolStripRenderer();
		}

		/// <summary>
		/// Does nothing while no view manager is available. Otherwise the view manager hears of the
		/// seed change first, then the profile button is brought in line with the new seed.
		/// </summary>
		public void						ShowController(IProfileDevice deviceInstance, Guid alias)
		{
			if (m_viewManager == null)
			{
				return;
			}

			this.m_viewManager.SeedChanged(deviceInstance, alias);
			
			this.EnableProfileButton();
		}

		/// <summary>
		/// Closes the in-place editor before asking the document to close. The device, reader and
		/// connected-devices manager are released only when DocFileOps.Close returns true, and the
		/// caller gets that same result to decide whether closing goes ahead.
		/// </summary>
		public bool						AskForClose()
		{
            InplaceEditManager.Instance.Close(true);

			bool ret = SaiDoc.DocFileOps.Close(m_profile);
			if (ret == true)
			{
				this.CloseHidDevice();
				ConnectedDevicesManager.Instance.Manager.Stop();
			}

			return ret;
		}

		/// <summary>
		/// Clearing m_allowInput makes SendControlValueChanged drop every report until
		/// ActiveHidControlInput runs again.
		/// </summary>
		public void						DeactivateHidControlInput()
		{
			this.PR("Deactivate");

			this.m_allowInput = false;
			if (this.m_showingDevice != null)
			{
				if (!this.m_showingDevice.StopCplMode())
				{
					this.PR("Failed to leave control panel mode");
				}
			}

			EventsInstance.Events.EditorLostFocus.Broadcast(new EventArgs());
		}

        /// <summary>
        /// Counterpart of DeactivateHidControlInput; with no open device only the flag and the
        /// broadcast take effect.
        /// </summary>
        public void                     ActiveHidControlInput()
		{
			this.PR("Activate");

			this.m_allowInput = true;
			if (this.m_showingDevice != null)
			{
				if (!this.m_showingDevice.StartCplMode())
				{
					this.PR("Failed to enter control panel mode");
				}
			}
			EventsInstance.Events.EditorGotFocus.Broadcast(new EventArgs());
		}

		public void						ShowProfileError()
		{
            RtlAwareMessageBox.ShowMessage(ProfileEditorForms.Localize.UnknownErrorProfilingDevice, ProfileEditorForms.Localize.Profile, MessageBoxButtons.OK);
		}

		// Overridden methods                                               --

		protected override void			OnLoad(System.EventArgs e)
		{
			// Initalise must run first, because InitializeComponent inside it creates the
			// toolstrip fields used by every later step.
			this.Initalise();
			this.Hide();
			base.OnLoad(e);
			this.SetEvents();
						
			this.m_toolStrip.Visible = false;
			EventsInstance.Events.ToolStripVisible.Register(Event_ChangeToolStripVisible);

			// The document gets its load notice before input is enabled, and the view manager is
			// given the container and toolstrip that Initalise created.
			m_profile.OnLoadForm(this, e);
			this.ActiveHidControlInput();
			m_viewManager.ViewManagerSetup(this, m_toolStripContainer, m_toolStrip);

			m_shiftStateManager = new ShiftStateManager();

			m_toolStripCombo.Visible = false;

			// Runs last so the localized texts replace the resource texts loaded earlier, and the
			// profile label is filled in.
			this.ApplyLocalizationStrings();
		}
		// Private methods                                                  --

		private void					SetEvents()
		{

			// Plain registrations feed this control's Event_ methods. The *FirstHandler calls link
			// each command event to one Handler_ method, so a broadcast of Command_SaveProfile
			// from anywhere ends in Handler_OnFileSave.
			this.m_profileEvents.ControlDataChange.Register(this.Event_ControlDataChange);
			this.m_profileEvents.NewProfileData.Register(this.Event_NewProfileData);
			this.m_profileEvents.LanguageChanged.Register(Event_LanguageChanged);
			this.m_profileEvents.ProfileButtonActivatedChanged.Register(this.Event_ProfileButtonActivatedChanged);
			this.m_profileEvents.DeviceChanged.Register(this.Event_DeviceChanged);

			this.m_profileEvents.Command_ActivateProfileFirstHandler(this.Event_ActivateProfile);
			this.m_profileEvents.Command_NewProfileFirstHandler(Event_NewProfile);
			this.m_profileEvents.Command_DeleteProfileFirstHandler(Event_DeleteProfile);
			this.m_profileEvents.Command_OpenProfileFirstHandler(Event_OpenProfile);
			this.m_profileEvents.Command_SaveasProfileFirstHandler(Event_SaveasProfile);
			this.m_profileEvents.Command_SaveProfileFirstHandler(Event_SaveProfile);
			this.m_profileEvents.Command_TestProfileFirstHandler(Event_TestProfile);
			this.m_profileEvents.Command_ClearProfileFirstHandler(Event_ClearProfile);

			this.m_profileEvents.GenericViewButton.Register(Event_GenericViewButton);

			this.m_profileEvents.Command_PrintProfileFirstHandler(this.Event_ProfilePrint_FirstHandler);

			// Seed, data and shift-state events go straight to the profile document's own
			// handlers.
			this.m_profileEvents.SeedChangedFirstHandler(this.m_profile.CurrentSeedChanged);
			this.m_profileEvents.ControlDataChangeFirstHandler(this.m_profile.DataChangeHandler);
			this.m_profileEvents.ShiftStateAddedFirstHandler(this.m_profile.ShiftStateAddedHandler);
			this.m_profileEvents.ShiftStateDeletedFirstHandler(this.m_profile.ShiftStateDeletedHandler);
			this.m_profileEvents.HidDeviceOpenedFirstHandler(this.Event_HidDeviceOpened_FirstHandler);
		}

		/// <summary>
		/// Runs only when no profile is loaded yet. NUL characters are trimmed from both ends of
		/// the device's path before the file is opened, and OnNewDoc then tells the document it
		/// holds new content.
		/// </summary>
		private void					LoadProfileFromDevice(string linkName)
		{
			if (!m_profile.IsProfileLoaded)
			{
				string profilePath = TorontoDevice.GetActiveProfile(linkName);

				if (!String.IsNullOrEmpty(profilePath))
				{
					profilePath = profilePath.Trim('\0');
					m_profile.Doc.File.Open(profilePath);
					m_profile.OnNewDoc();
				}
			}
		}

		/// <summary>
		/// Builds text such as "Loaded profile: Race *", where the asterisk marks unsaved changes.
		/// </summary>
		private void					UpdateProfileName()
		{
			string profileName = FileName;

            this.m_toolStrip_ProfileName.Text = ProfileEditorForms.Localize.LoadedProfile + ": " +
                                                                profileName +
                                                                ((this.m_profile.Doc.Title.IsDirty) ? " *" : String.Empty);
		}

		/// <summary>
		/// Broadcasts only when the button state differs from the seed's plugged-in state.
		/// Event_ProfileButtonActivatedChanged then sets both the profile and test buttons.
		/// </summary>
		private void					EnableProfileButton()
		{
			if (this.EnableProfile != Seeds.Instance.CurSeedPluggedIn)
			{
				EventsInstance.Events.ProfileButtonActivatedChanged.Broadcast(new ProfileButtonActivatedChanged(Seeds.Instance.CurSeedPluggedIn));
			}
		}

		/// <summary>
		/// Callback handed to the HidDeviceReader in OpenHidDevice. Reports are dropped while input
		/// is disabled, when no reader is open, or when they come from a reader with a different
		/// link name.
		/// </summary>
		private void					SendControlValueChanged(object sender, HidControlEventArgs args)
		{
			try
			{
                // The reader's original args are kept because the odd-control step below may
                // replace args, and the control search later matches on the original id.
                HidControlEventArgs oldArgs = args;

				if (!m_allowInput)
					return;

				if (args == null)
					return;

				if (m_showingDeviceReader == null)
					return;

				// Link names are compared case-insensitively, so reports from a reader that is no
				// longer the shown one are ignored.
				if ((args.Sender.ParentHidReader == null) || (String.Compare(args.Sender.ParentHidReader.LinkName, m_showingDeviceReader.LinkName, true) != 0))
				{
					return;
				}


				// For ids that m_quirkyControls marks as odd, the report is rebuilt from the
				// control it returns, with that control's hid and value.
				if (m_quirkyControls.IsOddControl(args.Id))
				{
					HidControl oddControl = m_quirkyControls.GetOddControl(args);
					args = new HidControlEventArgs(oddControl.Hid, oddControl.Value, oddControl);
				}


				PR("Hid Device - 0x" + args.Id.ToString("x") + " = 0x" + args.Value.ToString("x"));



				// ************************************************************

				bool foundControl = false;
				uint hid = args.Id;
				var reader = this.m_showingDeviceReader;
				var hidControl = sender as HidControl;
				if (hidControl == null)
					return;
				if (reader == null)
					return;
				if (reader.ControlButtons == null)
					return;
				if (reader.ControlValues == null)
					return;

				// A button counts as active when its value is above zero. A value control counts
				// as active when it is off the midpoint (Max + 1) / 2: with Max 255 the midpoint
				// is 128, so a value of 128 selects nothing. An id in both maps follows the value
				// rule, because it is checked second.
				if (reader.ControlButtons.ContainsKey(hid))
				{
					foundControl = hidControl.Value > 0;
				}
				if (reader.ControlValues.ContainsKey(hid))
				{
					foundControl = hidControl.Value != (hidControl.Max + 1) / 2;
				}
				// ************************************************************

				if (this.m_lastSelected == hid)
				{
					// This control is already selected, dont send an event
					foundControl = false;
				}
				else
				{
					// Only the first report after a change of id can select a control, so a held
					// or moving control is not reselected on every report. m_lastSelected starts
					// at 0 and is updated even when the report is not active.
					this.m_lastSelected = hid;
				}

				// ************************************************************

				if (foundControl)
				{
					// we have found a control with the same ID as the radio
					// get the old controllist
					ControlList controlList = m_profile.CurrentController.FindChildRecursive(ControlList.StaticTag) as ControlList;
					if (controlList == null)
						return;
					

					// The first non-null control whose hid matches is selected by its Index. Shift
					// buttons are passed over and the search goes on, so a shift button is never
					// selected this way.
					foreach (NodeControl current in controlList.Controls)
					{
						if (current == null)
						{
							continue;
						}

						// This compares against the id as the reader reported it, before any
						// odd-control substitution above. The value broadcast below carries the
						// substituted args.
						if (current.Hid == oldArgs.Id)
						{
							// we have found the control with the same hid
							
							if (m_shiftStateManager.IsShiftButton(current.Hid))
							{
								continue;
							}
							// select it in the list
							EventsInstance.Events.ControlSelectionChange.Broadcast(new ControlSelectionChangeArgs(current.Index));
							break;
						}
					}
				}

				// The value is rebroadcast for every report that passed the filters, whether or
				// not a selection was made.
				EventsInstance.Events.ControlValueChanged.Broadcast(args);
			}
			catch (ObjectDisposedException)
			{
				// Errors from objects disposed during a close, or from out-of-range arguments, end
				// the handling of this report only.
				PR("SendControlValuechanged referenced a disposed object. Cannot pass on the message");
			}
            catch (ArgumentOutOfRangeException e)
            {
                PR("Argument Exception: " + e.Message);
            }
		}

		/// <summary>
		/// Any previous device and reader are closed first, so at most one pair is open. The reader
		/// is created with SendControlValueChanged as its callback, put in anti-jitter mode and
		/// started. The opened broadcast then reaches Event_HidDeviceOpened_FirstHandler, which
		/// pushes the latched states.
		/// </summary>
		private void					OpenHidDevice(string linkName)
		{
			CloseHidDevice();

			try
			{
				m_showingDevice = new TorontoDevice(linkName);
				m_showingDeviceReader = new HidDeviceReader(linkName, new EventHandler<HidControlEventArgs>(this.SendControlValueChanged));

				PR("Ailias: " + this.m_showingDevice.Alias);
				PR("Bailias: " + this.m_showingDevice.Balias);
				PR("Seed: " + Seeds.Instance.CurSeed.Guid);
				PR("Seed folder: " + Zalvazo.Folders.LocalSeed);
				PR("Seed folder: " + Zalvazo.Folders.CommonSeed);

				if (!this.m_showingDevice.StartCplMode())
				{
					PR("Failed to enter control panel mode");
				}

				this.m_showingDeviceReader.AntiJitterActivated = true;
				this.m_showingDeviceReader.StartReadThread();

				EventsInstance.Events.HidDeviceOpened.Broadcast(new HidDeviceOpenedArgs(this.m_showingDeviceReader));
			}
			catch (DeviceException e)
			{
				PR("OpenHidDevice: " + e.Message);
				// What was opened is closed again. With no showing device, the profile, test and clear
				// actions all return early.
				this.CloseHidDevice();
			}
		}

		/// <summary>
		/// Control panel mode is left before the device is disposed. Nulling both fields makes
		/// repeat calls do nothing and makes the profile, test and clear handlers return early.
		/// </summary>
		private void					CloseHidDevice()
		{
			if (this.m_showingDevice != null)
			{
				this.m_showingDevice.StopCplMode();
				this.m_showingDevice.Dispose();

				this.m_showingDevice = null;
			}
			if (this.m_showingDeviceReader != null)
			{
				this.m_showingDeviceReader.Dispose();

                // The closed broadcast carries the link name of the reader that was just disposed.
                EventsInstance.Events.HidDeviceClosed.Broadcast(new HidDeviceClosedArgs(this.m_showingDeviceReader.LinkName));
                
                this.m_showingDeviceReader = null;
			}
		}

		/// <summary>
		/// First handler for HidDeviceOpened; it syncs the new reader with the profile's latch
		/// settings.
		/// </summary>
		private void					Event_HidDeviceOpened_FirstHandler(HidDeviceOpenedArgs args)
		{
			this.SetDeviceReaderButtonsLatchedState(args.HidDevice);
		}

		/// <summary>
		/// Looks up the ControlList anywhere under the current controller and returns quietly when
		/// there is no reader or no list.
		/// </summary>
		private void					SetDeviceReaderButtonsLatchedState(HidDeviceReader readDevice)
		{
			if (readDevice == null)
				return;

			Base node = this.m_profile.CurrentController.FindChildRecursive(ControlList.StaticTag);
			if (node == null)
				return;

			ControlList controlList = node as ControlList;
			if (controlList == null)
				return;

			this.SetDeviceReaderButtonsLatchedState(readDevice, controlList);
		}

		/// <summary>
		/// Copies the Latched flag of each latchable ControlButton to the reader by hid. Other node
		/// types and non-latchable buttons are left unchanged on the reader.
		/// </summary>
		private void					SetDeviceReaderButtonsLatchedState(HidDeviceReader readDevice, ControlList controlList)
		{
			foreach (Base baseControl in controlList)
			{
				ControlButton controlButt = baseControl as ControlButton;
				if (controlButt == null)
					continue;

				if (controlButt.Latchable)
				{
					
					if (controlButt.Latched)
					{
						readDevice.SetButtonLatchedState(controlButt.Hid, true);
					}
					else
					{
						readDevice.SetButtonLatchedState(controlButt.Hid, false);
					}
				}
			}
		}

		/// <summary>
		/// A null device means a disconnect, which only closes the device and reader. Otherwise the
		/// device's active profile is loaded before the device is opened, so the latch states
		/// pushed on open and the controller given to m_quirkyControls come from that profile.
		/// </summary>
		private void					Event_DeviceChanged(DeviceChangedArgs args)
		{
			this.EnableProfileButton();

			if (args.Device == null)
			{
				//DEVICE HAS DISCONNECTED					
                this.CloseHidDevice();
                return;
            }

			// this sets the current profile using the active profile in the device
			this.LoadProfileFromDevice(args.Device.LinkName);
			
			this.OpenHidDevice(args.Device.LinkName);
			this.m_quirkyControls.SetNewController(this.m_profile.CurrentController);

			this.UpdateProfileName();


		}

		/// <summary>
		/// New profile data may change latch settings, so the open reader is resynced.
		/// </summary>
		private void					Event_NewProfileData(NewProfileDataArgs args)
		{
			this.SetDeviceReaderButtonsLatchedState(this.m_showingDeviceReader);
		}

		private void Event_ProfilePrint_FirstHandler(NoArgs args)
		{
			this.Handler_OnPrint(this, new EventArgs());
		}

		/// <summary>
		/// An edited control may change its latch setting or the dirty marker, so the reader and
		/// label are both refreshed.
		/// </summary>
		private void					Event_ControlDataChange(ControlDataChangeArgs args)
		{
			this.SetDeviceReaderButtonsLatchedState(this.m_showingDeviceReader);
			this.UpdateProfileName();
		}

		private void					Event_LanguageChanged(NoArgs args)
		{
			this.ApplyLocalizationStrings();
		}

		/// <summary>
		/// The toolstrip is changed and the control repainted only when visibility actually
		/// changes.
		/// </summary>
		private void					Event_ChangeToolStripVisible(ToolStripVisibleArgs args)
		{
			if (this.m_toolStrip.Visible != args.Visible)
			{
				this.m_toolStrip.Visible = args.Visible;
				this.Invalidate();
			}
		}

		private void					Event_ActivateProfile(NoArgs args)
		{
			this.Handler_OnProfile(this, new EventArgs());
		}

		private void					Event_NewProfile(NoArgs args)
		{
			this.Handler_OnFileNew(this, new EventArgs());
		}

		private void					Event_DeleteProfile(DeleteProfileEventArgs args)
		{
			this.Handler_OnDeleteProfile(this, args);
		}

		private void					Event_OpenProfile(NoArgs args)
		{
			this.Handler_OnFileOpen(this, new EventArgs());
		}

		private void					Event_SaveasProfile(NoArgs args)
		{
			this.Handler_OnFileSaveAs(this, new EventArgs());
		}

		private void					Event_SaveProfile(NoArgs args)
		{
			this.Handler_OnFileSave(this, new EventArgs());
		}

		private void					Event_TestProfile(NoArgs args)
		{
			this.Handler_OnTestProfile(this, new EventArgs());
		}

		private void					Event_ClearProfile(NoArgs args)
		{
			this.Handler_OnClearProfile(this, new EventArgs());
		}

		/// <summary>
		/// Maps a view button's Tag string to the matching command broadcast. A non-string or
		/// unknown tag matches no case and does nothing, and no tag maps to delete or clear.
		/// </summary>
		private void					Event_GenericViewButton(GenericViewButtonEventArgs args)
		{
			if (args.Button == null)
				return;

			IProfileEvents events = EventsInstance.Events;

			string tag = args.Button.Tag as string;
			switch (tag)
			{
				case "System_Command_New":
					events.Command_NewProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_Open":
					events.Command_OpenProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_Save":
					events.Command_SaveProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_SaveAs":
					events.Command_SaveasProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_Test":
					events.Command_TestProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_Print":
					events.Command_PrintProfile.Broadcast(new NoArgs());
					break;

				case "System_Command_ActivateProfile":
					events.Command_ActivateProfile.Broadcast(new NoArgs());
					break;
			}
		}

		/// <summary>
		/// One flag drives both buttons, so profiling and testing are enabled together.
		/// </summary>
		private void					Event_ProfileButtonActivatedChanged(ProfileButtonActivatedChanged args)
		{
			this.EnableProfile = args.Activated;
			this.EnableTest = args.Activated;
		}

		/// <summary>
		/// Each file handler refreshes the label afterwards, because new, open, save and save-as
		/// can change the title or the dirty flag.
		/// </summary>
		private void					Handler_OnFileNew(object sender, EventArgs e)
		{
			DocFileOps.New(this.m_profile);
			this.UpdateProfileName();
		}

		/// <summary>
		/// If the file is the loaded profile, it is saved, its path is dropped and a new profile is
		/// broadcast. Each known device whose profile matches the path, ignoring case, is then
		/// cleared, so an error on one device does not stop the others. Finally the startup
		/// registry entry is removed and the file is deleted if it exists.
		/// </summary>
		private void					Handler_OnDeleteProfile(object sender, DeleteProfileEventArgs e)
		{
			string currentProfile = ProfileDoc.Instance.Profile.Doc.Title.Path;
			string filePath = e.Filename;

			// Check to see if the profile is loaded
			try
			{
				// The path comparison ignores case, using the invariant culture.
				if (String.Compare(e.Filename, currentProfile, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					//Save the current profile, remove the path, and broadcast a new profile
					ProfileDoc.Instance.Profile.Doc.File.Save(currentProfile);
					ProfileDoc.Instance.Profile.Doc.Title.Path = null;
					ProfileEvents.EventsInstance.Events.Command_NewProfile.Broadcast(new NoArgs());
				}
			}
			catch
			{ }

			// Clear any devices
			foreach (Device currentDevice in Seeds.Instance.DeviceList.Devices)
			{
				try
				{
					using (TorontoDevice device = new TorontoDevice(currentDevice.LinkName))
					{
						if (String.Compare(device.Profile, filePath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							device.ClearProfile();
						}
					}
				}
				catch
				{ }
			}

			Zalvazo.Registry.RemoveStartupProfile(filePath);

			// Delete from hard disk here.
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}		
		}

		private void					Handler_OnFileOpen(object sender, EventArgs e)
		{
			SaiDoc.DocFileOps.Open(m_profile);
			this.UpdateProfileName();
		}
		private void					Handler_OnFileSave(object sender, EventArgs e)
		{
			DocFileOps.Save(m_profile);
			this.UpdateProfileName();
		}

		private void					Handler_OnFileSaveAs(object sender, EventArgs e)
		{
			DocFileOps.SaveAs(m_profile);
			this.UpdateProfileName();
		}

		/// <summary>
		/// Needs an open device. The document is saved first, and the device is given the path only
		/// when Save returns true and the saved file exists. Mouse capture is released before the
		/// device is written.
		/// </summary>
		private void					Handler_OnProfile(object sender, EventArgs e)
		{
			if (this.m_showingDevice == null)
				return;

			if (DocFileOps.Save(m_profile))
			{
				if (!string.IsNullOrEmpty(m_profile.Doc.Title.Path) &&  File.Exists(m_profile.Doc.Title.Path))
				{
					this.Capture = false;

					if (!ProfileDevice(this.m_showingDevice, this.m_profile.Doc.Title.Path))
					{
						this.ShowProfileError();
					}
				}
			}

			this.UpdateProfileName();
		}

		/// <summary>
		/// Makes up to 3 attempts, treating any exception as a failed attempt. Two failures then a
		/// success give true; three failures give false.
		/// </summary>
		private static bool ProfileDevice(TorontoDevice device, string profile)
		{
			bool ret = false;

			int retryCount = 3;
			while (retryCount > 0)
			{
				try
				{
					device.Profile = profile;
					ret = true;
					break;
				}
				catch
				{ }

				retryCount--;
			}
			
			return ret;
		}

		/// <summary>
		/// With no printers installed the request is ignored without a message.
		/// </summary>
		private void					Handler_OnPrint(object sender, EventArgs e)
		{
			if (PrinterSettings.InstalledPrinters.Count > 0)
			{
				m_profile.Print(this);
			}
		}

		/// <summary>
		/// The startup page opens modelessly, so the editor stays usable.
		/// </summary>
		private void					Handler_DisplayTipsAtStartToolStripMenuItem_Click(object sender, EventArgs e)
		{
			StartupPage dialog = new StartupPage();
			dialog.Show();
		}

		/// <summary>
		/// Broadcasts only for a click on the button part, not on its drop-down arrow.
		/// </summary>
		private void					Handler_ViewsButton(object sender, EventArgs e)
		{
			ToolStripSplitButton button = sender as ToolStripSplitButton;

			if (button != null)
			{
				if(!button.DropDownButtonPressed)
				{
					EventsInstance.Events.Command_ViewPressed.Broadcast(new NoArgs());
				}
			}		 
		}

		/// <summary>
		/// Saves the document to a temporary file and gives the device the document's path as it
		/// stands after that save. It then runs the Testing dialog and puts back the device's
		/// earlier profile. The document's path, profile name and dirty flag are recorded first and
		/// restored on each exit after the save, including the failure path.
		/// </summary>
		private void					Handler_OnTestProfile(object sender, EventArgs e)
		{
			if (this.m_showingDevice == null)
				return;

			string tempPath = Path.GetTempFileName();
			string oldPath = this.m_profile.Doc.Title.Path;
			string profileName = this.m_profile.CurrentProfile.Name;
			bool isProfileDirty = this.m_profile.IsDirty;


			this.m_profile.OnSavingDoc(tempPath);
			this.m_profile.Doc.File.Save(tempPath);
			if (File.Exists(tempPath))
			{
				//DONT DELETE THIS LINE, IF THIS HAPPENS WE GET CONFUSED
				string currentProfile = this.m_showingDevice.Profile;

				// The device's previous profile, read just above, decides how the device is
				// restored: an empty value clears the device, and any other value is reassigned.
				try
				{
					this.m_showingDevice.Profile = this.m_profile.Doc.Title.Path;
				}
				catch (DeviceException e2)
				{
					this.ShowProfileError();
					PR("Handler_OnTestProfile: Failed to assign profile: " + e2.Message);
					File.Delete(tempPath);
					this.m_profile.Doc.Title.Path = oldPath;
					this.m_profile.CurrentProfile.Name = profileName;
					if (isProfileDirty)
						this.m_profile.SetDirty();
					return;
				}

				// ShowDialog blocks until the test window closes, so the device keeps the test
				// profile for the whole dialog.
				Testing test = new Testing();
				test.Focus();
				test.ShowDialog(this);

				if (String.IsNullOrEmpty(currentProfile))
					this.m_showingDevice.ClearProfile();
				else
				{
					// If the old profile cannot be reassigned, the device is cleared instead of
					// keeping the test profile.
					try
					{
						this.m_showingDevice.Profile = currentProfile;
					}
					catch (DeviceException e1)
					{
						this.ShowProfileError();
						PR("Handler_OnTestProfile: Failed to assign profile: " + e1.Message);
						this.m_showingDevice.ClearProfile();
					}
				}

				// The temporary file is removed before the document's recorded state is put back.
				File.Delete(tempPath);

				this.m_profile.Doc.Title.Path = oldPath;
				this.m_profile.CurrentProfile.Name = profileName;
				if (isProfileDirty)
					this.m_profile.SetDirty();
			}

		}

		/// <summary>
		/// Needs an open device. A device error shows the generic profile error, and the label is
		/// refreshed either way.
		/// </summary>
		private void					Handler_OnClearProfile(object sender, EventArgs e)
		{
			if (this.m_showingDevice == null)
				return;

			this.Capture = false;

			try
			{
				this.m_showingDevice.ClearProfile();

			}
			catch (DeviceException)
			{
				this.ShowProfileError();
			}
			this.UpdateProfileName();
		}

		/// <summary>
		/// The body is empty, so the diagnostic messages passed here have no effect.
		/// </summary>
		private void PR(string msg)
		{
		}

		// Private members	                                              --
		private ProfileDoc              m_profile = ProfileDoc.Instance.Profile;

		/// <summary>
		/// The device and reader are opened and closed together by OpenHidDevice and
		/// CloseHidDevice, and are null while no device is shown.
		/// </summary>
		private TorontoDevice			m_showingDevice = null;
		private HidDeviceReader			m_showingDeviceReader = null;

        /// <summary>
        /// The shared events are cast to the concrete class to reach the *FirstHandler registration
        /// methods used in SetEvents.
        /// </summary>
        private ProfileEvents.ProfileEventsClass m_profileEvents = (ProfileEvents.ProfileEventsClass) ProfileEvents.EventsInstance.Events;
        private ViewManager             m_viewManager = ViewManager.Instance.Manager;
        private OddControls             m_quirkyControls = new OddControls();
        

		private ShiftStateManager		m_shiftStateManager;
		/// <summary>
		/// Holds the hid of the last report that came through the filters in
		/// SendControlValueChanged.
		/// </summary>
		private uint					m_lastSelected = 0;

		/// <summary>
		/// Starts false; ActiveHidControlInput sets it and DeactivateHidControlInput clears it.
		/// </summary>
		private bool					m_allowInput = false;
        
        private ToolStripContainer m_toolStripContainer;
        private ToolStrip m_toolStrip;
        private ToolStripButton m_toolStripButtonNew;
        private ToolStripButton m_toolStripButtonOpen;
        private ToolStripComboBox m_toolStripCombo;
        private ToolStripButton m_toolStripButtonPrint;
        private ToolStripSplitButton m_toolStripButtonSave;
        private ToolStripMenuItem m_toolStripMenuItemSave;
        private ToolStripMenuItem m_toolStripMenuItemSaveAs;
        private ToolStripSplitButton Views;
        private ToolStripButton toolStripTestButton;
        private ToolStripButton m_toolStripButtonProfile;
        private ToolStripDropDownButton toolStripDropDownButton1;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripLabel m_toolStrip_ProfileName;
        

        /// <summary>
        /// Creates the toolstrip, whose AddRange order fixes the item indexes, and wires the
        /// clicks. The Save split button and the Save menu item share Handler_OnFileSave, while the
        /// Print button and its drop-down item share Handler_OnPrint.
        /// </summary>
        private void    InitializeComponent()
        {
			ComponentResourceManager manager;
			manager = new ComponentResourceManager(typeof(MainForm));

			this.m_toolStripContainer = new ToolStripContainer();
			this.m_toolStrip = new ToolStrip();
			this.m_toolStripButtonNew = new ToolStripButton();
			this.m_toolStripButtonOpen = new ToolStripButton();
			this.m_toolStripButtonSave = new ToolStripSplitButton();
			this.m_toolStripMenuItemSave = new ToolStripMenuItem();
			this.m_toolStripMenuItemSaveAs = new ToolStripMenuItem();
			this.m_toolStripCombo = new ToolStripComboBox();
			this.Views = new ToolStripSplitButton();
			this.m_toolStripButtonProfile = new ToolStripButton();
			this.toolStripTestButton = new ToolStripButton();
			this.m_toolStripButtonPrint = new ToolStripButton();
			this.toolStripDropDownButton1 = new ToolStripDropDownButton();
			this.printToolStripMenuItem = new ToolStripMenuItem();
			this.openToolStripMenuItem = new ToolStripMenuItem();
			this.newToolStripMenuItem = new ToolStripMenuItem();
			this.m_toolStrip_ProfileName = new ToolStripLabel();
			this.m_toolStripContainer.TopToolStripPanel.SuspendLayout();
			this.m_toolStripContainer.SuspendLayout();
			this.m_toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_toolStripContainer
			// 
			this.m_toolStripContainer.BottomToolStripPanelVisible = false;
			// 
			// m_toolStripContainer.ContentPanel
			// 
			manager.ApplyResources(this.m_toolStripContainer.ContentPanel, "m_toolStripContainer.ContentPanel");
			manager.ApplyResources(this.m_toolStripContainer, "m_toolStripContainer");
			this.m_toolStripContainer.LeftToolStripPanelVisible = false;
			this.m_toolStripContainer.Name = "m_toolStripContainer";
			this.m_toolStripContainer.RightToolStripPanelVisible = false;
			// 
			// m_toolStripContainer.TopToolStripPanel
			// 
			this.m_toolStripContainer.TopToolStripPanel.BackColor = SystemColors.Control;
			this.m_toolStripContainer.TopToolStripPanel.Controls.Add(this.m_toolStrip);
			// 
			// m_toolStrip
			// 
			manager.ApplyResources(this.m_toolStrip, "m_toolStrip");
			this.m_toolStrip.BackColor = SystemColors.Control;
			this.m_toolStrip.GripMargin = new Padding(0);
			this.m_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.m_toolStrip.Items.AddRange(new ToolStripItem[] {this.m_toolStripButtonNew, this.m_toolStripButtonOpen, this.m_toolStripButtonSave, this.m_toolStripCombo, this.Views, this.m_toolStripButtonProfile, this.toolStripTestButton, this.m_toolStripButtonPrint, this.toolStripDropDownButton1, this.m_toolStrip_ProfileName});
			this.m_toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.m_toolStrip.Name = "m_toolStrip";
			this.m_toolStrip.RenderMode = ToolStripRenderMode.System;
			this.m_toolStrip.Stretch = true;
			// 
			// m_toolStripButtonNew
			// 
			this.m_toolStripButtonNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
			manager.ApplyResources(this.m_toolStripButtonNew, "m_toolStripButtonNew");
			this.m_toolStripButtonNew.Name = "m_toolStripButtonNew";
			this.m_toolStripButtonNew.Click += new EventHandler(this.Handler_OnFileNew);
			// 
			// m_toolStripButtonOpen
			// 
			this.m_toolStripButtonOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
			manager.ApplyResources(this.m_toolStripButtonOpen, "m_toolStripButtonOpen");
			this.m_toolStripButtonOpen.Name = "m_toolStripButtonOpen";
			this.m_toolStripButtonOpen.Click += new EventHandler(this.Handler_OnFileOpen);
			// 
			// m_toolStripButtonSave
			// 
			manager.ApplyResources(this.m_toolStripButtonSave, "m_toolStripButtonSave");
			this.m_toolStripButtonSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.m_toolStripButtonSave.DropDownItems.AddRange(new ToolStripItem[] {this.m_toolStripMenuItemSave, this.m_toolStripMenuItemSaveAs});
			this.m_toolStripButtonSave.Name = "m_toolStripButtonSave";
			this.m_toolStripButtonSave.ButtonClick += new EventHandler(this.Handler_OnFileSave);
			// 
			// m_toolStripMenuItemSave
			// 
			this.m_toolStripMenuItemSave.Name = "m_toolStripMenuItemSave";
			manager.ApplyResources(this.m_toolStripMenuItemSave, "m_toolStripMenuItemSave");
			this.m_toolStripMenuItemSave.Click += new EventHandler(this.Handler_OnFileSave);
			// 
			// m_toolStripMenuItemSaveAs
			// 
			this.m_toolStripMenuItemSaveAs.Name = "m_toolStripMenuItemSaveAs";
			manager.ApplyResources(this.m_toolStripMenuItemSaveAs, "m_toolStripMenuItemSaveAs");
			this.m_toolStripMenuItemSaveAs.Click += new EventHandler(this.Handler_OnFileSaveAs);
			// 
			// Views
			// 
			this.Views.DisplayStyle = ToolStripItemDisplayStyle.Text;
			manager.ApplyResources(this.Views, "Views");
			this.Views.Name = "Views";
			this.Views.Click += new EventHandler(this.Handler_ViewsButton);
			// 
			// m_toolStripButtonProfile
			// 
			this.m_toolStripButtonProfile.DisplayStyle = ToolStripItemDisplayStyle.Image;
			manager.ApplyResources(this.m_toolStripButtonProfile, "m_toolStripButtonProfile");
			this.m_toolStripButtonProfile.Name = "m_toolStripButtonProfile";
			this.m_toolStripButtonProfile.Click += new EventHandler(this.Handler_OnProfile);
			// 
			// toolStripTestButton
			// 
			this.toolStripTestButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			manager.ApplyResources(this.toolStripTestButton, "toolStripTestButton");
			this.toolStripTestButton.Name = "toolStripTestButton";
			this.toolStripTestButton.Click += new EventHandler(this.Handler_OnTestProfile);
			// 
			// m_toolStripButtonPrint
			// 
			this.m_toolStripButtonPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
			manager.ApplyResources(this.m_toolStripButtonPrint, "m_toolStripButtonPrint");
			this.m_toolStripButtonPrint.Name = "m_toolStripButtonPrint";
			this.m_toolStripButtonPrint.Click += new EventHandler(this.Handler_OnPrint);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {this.printToolStripMenuItem, this.openToolStripMenuItem, this.newToolStripMenuItem});
			manager.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			manager.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
			this.printToolStripMenuItem.Click += new EventHandler(this.Handler_OnPrint);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			manager.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new EventHandler(this.Handler_OnFileOpen);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			manager.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
			this.newToolStripMenuItem.Click += new EventHandler(this.Handler_OnFileNew);
			// 
			// m_toolStrip_ProfileName
			// 
			this.m_toolStrip_ProfileName.Alignment = ToolStripItemAlignment.Right;
			this.m_toolStrip_ProfileName.BackColor = Color.Transparent;
			this.m_toolStrip_ProfileName.ForeColor = Color.Black;
			this.m_toolStrip_ProfileName.LinkBehavior = LinkBehavior.NeverUnderline;
			this.m_toolStrip_ProfileName.Name = "toolStrip_ProfileName";
			manager.ApplyResources(this.m_toolStrip_ProfileName, "toolStrip_ProfileName");
			// 
			// MainForm
			// 
			manager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_toolStripContainer);
			this.DoubleBuffered = true;
			this.MinimumSize = new System.Drawing.Size(100, 100);
			this.Name = "MainForm";
			this.m_toolStripContainer.TopToolStripPanel.ResumeLayout(false);
			this.m_toolStripContainer.TopToolStripPanel.PerformLayout();
			this.m_toolStripContainer.ResumeLayout(false);
			this.m_toolStripContainer.PerformLayout();
			this.m_toolStrip.ResumeLayout(false);
			this.m_toolStrip.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Each caption is replaced only when its localized string is non-null; otherwise the
		/// resource text stays. UpdateProfileName runs last so the label uses the new language.
		/// </summary>
		private void ApplyLocalizationStrings()
		{
			this.m_toolStripButtonNew.Text =  (ProfileEditorForms.Localize.ToolStrip_New != null) ? ProfileEditorForms.Localize.ToolStrip_New : this.m_toolStripButtonNew.Text;
			this.m_toolStripButtonOpen.Text = (ProfileEditorForms.Localize.ToolStrip_Open != null) ? ProfileEditorForms.Localize.ToolStrip_Open : this.m_toolStripButtonOpen.Text;
			this.m_toolStripButtonProfile.Text = (ProfileEditorForms.Localize.ToolStrip_Profile != null) ? ProfileEditorForms.Localize.ToolStrip_Profile : this.m_toolStripButtonProfile.Text;
			this.m_toolStripButtonPrint.Text = (ProfileEditorForms.Localize.ToolStrip_Print != null) ? ProfileEditorForms.Localize.ToolStrip_Print : this.m_toolStripButtonPrint.Text;
            this.m_toolStripButtonSave.Text = (ProfileEditorForms.Localize.ToolStrip_Save != null) ? ProfileEditorForms.Localize.ToolStrip_Save : this.m_toolStripButtonSave.Text;
            this.m_toolStripMenuItemSave.Text = (ProfileEditorForms.Localize.ToolStrip_Save != null) ? ProfileEditorForms.Localize.ToolStrip_Save : this.m_toolStripMenuItemSave.Text;
            this.m_toolStripMenuItemSaveAs.Text = (ProfileEditorForms.Localize.ToolStrip_SaveAs != null) ? ProfileEditorForms.Localize.ToolStrip_SaveAs : this.m_toolStripMenuItemSaveAs.Text;
			this.toolStripTestButton.Text = (ProfileEditorForms.Localize.ToolStrip_TestProfile != null) ? ProfileEditorForms.Localize.ToolStrip_TestProfile : this.toolStripTestButton.Text;
            this.Views.Text = (ProfileEditorForms.Localize.ToolStrip_Views != null) ? ProfileEditorForms.Localize.ToolStrip_Views : this.Views.Text;
			this.UpdateProfileName();
		}
	}
}
