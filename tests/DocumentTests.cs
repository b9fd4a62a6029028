/*
 * Drives the editor hosted by Ui through its toolbar, its events and the dialogs they open, and
 * checks what new, open, save, save-as, delete and a device connecting do to the loaded profile,
 * its file and the toolbar label. The constructor gives each test a fresh untitled profile. It
 * points the device folder variable at the tests' devices folder and selects a three-control seed,
 * and Dispose puts the variable back. Steps run on the UI thread through Ui.Run. Each dialog a
 * click opens is answered by a handler queued with Ui.Answer before that click, and nested Answer
 * calls queue the next dialog's answer from inside the previous one, so they follow the order in
 * which the dialogs appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ProfileEditorForms;
using SaiNode;
using SaiNode.Schema.SD;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;
using Zalvazo.ProfileEditorControl;
using Zalvazo.ProfileEvents;

/// <summary>The profile document's jobs (new, open, save, delete), through the hosted editor.</summary>
public class DocumentTests : IDisposable
{
	/// <summary>
	/// Used both as the seed's Guid and as the Balias that Device writes, so a simulated device
	/// file matches this seed.
	/// </summary>
	static readonly Guid PadGuid = new Guid("6d0c5a8e-1f43-4b7e-9a52-3c1d2e4f5a60");
	/// <summary>
	/// The constructor makes this the editor's initial directory, so a bare name typed into a file
	/// dialog lands here; for example, "kept" is saved as kept.profile in this folder.
	/// </summary>
	static readonly string Folder = Path.Combine(Ui.Root, "files", "document");
	static ProfileDoc Doc { get { return ProfileDoc.Instance.Profile; } }
	static ProfileEventsClass Events { get { return (ProfileEventsClass)EventsInstance.Events; } }
	/// <summary>
	/// A field initializer runs before the constructor body, so this keeps the variable's value
	/// from before the constructor replaces it, and Dispose restores it; xUnit builds a new
	/// instance for every test, so this happens around each one.
	/// </summary>
	readonly string m_devices = Environment.GetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES");

	/// <summary>As MainWindow does: the profiles folder, then the current seed, which starts an untitled profile.</summary>
	public DocumentTests()
	{
		Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", Ui.Devices);
		Ui.Run(() =>
		{
			Directory.CreateDirectory(Folder);
			Doc.SetInitialDirectory(Folder);
			// One control of each kind; the New test counts these three in the fresh profile's
			// control list. FindIndex below takes the first seed with PadGuid.
			Seeds.Instance.Add(new Seed(PadGuid, "Test pad", new Controller { new ControlList {
				new ControlButton { Index = 0, Hid = 1, Name = "Fire", Latchable = true, Latched = true },
				new ControlAxis { Index = 1, Hid = 48, Name = "Throttle" },
				new ControlHat { Index = 2, Hid = 57, Name = "Hat", Way8 = true } } }));
			int index = Seeds.Instance.Cast<Seed>().ToList().FindIndex(seed => seed.Guid == PadGuid);
			// Setting CurIndex to the index it already holds sends no SeedChanged (see
			// SeedsTests), so when this seed is already current the broadcast is made by hand.
			if (Seeds.Instance.CurIndex == index)
				Events.SeedChanged.Broadcast(new SeedChangedArgs(Seeds.Instance.CurSeed));
			Seeds.Instance.CurIndex = index;
		});
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", m_devices);
	}

	[Fact]
	public void New_OffersToSaveChanges_YesSavesNoDiscardsCancelStops()
	{
		Ui.Run(() =>
		{
			Profile first = Doc.CurrentProfile;
			Dirty();
			// Cancel on the save prompt stops New: the same profile stays, and the label keeps its
			// " *" unsaved mark.
			Ui.Answer(form => Press(form, "Cancel"));
			Click("m_toolStripButtonNew");
			Assert.Same(first, Doc.CurrentProfile);
			Assert.EndsWith(" *", Label());

			// No discards the changes and gives a new profile from the current seed, labelled
			// Untitled and holding the seed's three controls.
			Ui.Answer(form => Press(form, "No"));
			Click("m_toolStripButtonNew");
			Assert.NotSame(first, Doc.CurrentProfile);
			Assert.Equal(Localize.LoadedProfile + ": " + Localize.Untitled, Label());
			Assert.Equal(3, ((ControlList)Doc.CurrentController.FindChildRecursive(ControlList.StaticTag)).Controls.Cast<NodeControl>().Count());

			Dirty();
			// The save dialog's answer is queued only once the prompt is being answered, because
			// Answer takes the first visible form other than the host. Pressing Yes then opens the
			// save dialog, and "kept" is saved with the .profile extension added.
			Ui.Answer(form => { Ui.Answer(dialog => FileDialog(dialog, "kept")); Press(form, "Yes"); });
			Click("m_toolStripButtonNew");
			Assert.True(File.Exists(Path.Combine(Folder, "kept.profile")));
			// After the save, New still replaces the profile, so nothing is loaded and the label
			// is back to Untitled.
			Assert.False(Doc.IsProfileLoaded);
			Assert.Equal(Localize.LoadedProfile + ": " + Localize.Untitled, Label());
		});
	}

	[Fact]
	public void Open_LoadsTheChosenFileFromTheProfilesFolder()
	{
		// Written from the test thread before any step runs; the file holds one button and a
		// profile named racing.
		File.WriteAllText(Path.Combine(Folder, "racing.profile"),
			"<ProfileFile><Controller><ControlList><ControlButton Index=\"0\" Hid=\"1\" /></ControlList></Controller><Profile Name=\"racing\" /></ProfileFile>");
		NewProfileDataArgs sent = null;
		// Registered outside the UI thread; it keeps the arguments of the last NewProfileData
		// broadcast for the checks below.
		Events.NewProfileData.Register(args => sent = args);
		Ui.Run(() =>
		{
			Ui.Answer(dialog => FileDialog(dialog, "racing.profile"));
			Click("m_toolStripButtonOpen");
		});
		// The opened file's path becomes the title, and the broadcast carries both the file's
		// profile and the controller that is now current.
		Assert.Equal(Path.Combine(Folder, "racing.profile"), Doc.Doc.Title.Path);
		Assert.Equal("racing", sent.Profile.Name);
		Assert.Same(Doc.CurrentController, sent.Controller);
		Assert.Equal(Localize.LoadedProfile + ": racing", Label());
	}

	[Fact]
	public void Open_FileThatIsNotAProfile_ShowsWhyAndKeepsTheProfile()
	{
		string kept = Path.Combine(Folder, "before.profile");
		File.WriteAllText(Path.Combine(Folder, "broken.profile"), "not a profile");
		string shown = null;
		Ui.Run(() =>
		{
			// Gives the profile a title, so the checks below can tell that the failed open left it
			// in place.
			Doc.Doc.File.Save(kept);
			Profile profile = Doc.CurrentProfile;
			Dirty();
			// Three answers in the order the windows open. The save prompt queues the file
			// dialog's answer and gets No. The file dialog queues the message box's answer and
			// then chooses broken.profile. The box has its caption recorded and is closed with OK.
			Ui.Answer(form => { Ui.Answer(dialog => { Ui.Answer(box => { shown = box.Text; Press(box, "OK"); }); FileDialog(dialog, "broken.profile"); }); Press(form, "No"); });
			Click("m_toolStripButtonOpen");
			// The unreadable file changes nothing: the same profile, the same path, and the " *"
			// mark of the unsaved change stays.
			Assert.Same(profile, Doc.CurrentProfile);
			Assert.Equal(kept, Doc.Doc.Title.Path);
			Assert.Equal(Localize.LoadedProfile + ": before *", Label());
		});
		// The box's Text is its caption, and it must equal Localize.Profile.
		Assert.Equal(Localize.Profile, shown);
	}

	[Fact]
	public void Save_UntitledAsksForName_UnsavedMark_ClosePromptCancelKeepsEditor()
	{
		Ui.Run(() =>
		{
			Dirty();
			Assert.EndsWith(" *", Label());
			// Saving an untitled profile opens a file dialog; the typed name gives both the file,
			// mine.profile, and the profile's Name.
			Ui.Answer(dialog => FileDialog(dialog, "mine"));
			Click("m_toolStripButtonSave");
			Assert.True(File.Exists(Path.Combine(Folder, "mine.profile")));
			Assert.Equal("mine", Doc.CurrentProfile.Name);
			Assert.Equal(Localize.LoadedProfile + ": mine", Label());

			Dirty();
			// AskForClose returns false when the prompt is cancelled, leaving the profile dirty,
			// and true when No discards the changes.
			Ui.Answer(form => Press(form, "Cancel"));
			Assert.False(Ui.Editor.AskForClose());
			Assert.True(Doc.IsDirty);
			Ui.Answer(form => Press(form, "No"));
			Assert.True(Ui.Editor.AskForClose());
		});
	}

	[Fact]
	public void CancelledDialogs_ChangeNothing()
	{
		string kept = Path.Combine(Folder, "titled.profile");
		Ui.Run(() =>
		{
			// Save of an untitled profile whose name is not given; so is the save that closing offers.
			Dirty();
			// Cancelling the file dialog of this save must leave the profile untitled and dirty.
			// Cancelling the dialog that closing's Yes opens must do the same, and it also makes
			// AskForClose return false.
			Ui.Answer(dialog => Press(dialog, "Cancel"));
			Click("m_toolStripButtonSave");
			Ui.Answer(form => { Ui.Answer(dialog => Press(dialog, "Cancel")); Press(form, "Yes"); });
			Assert.False(Ui.Editor.AskForClose());
			Assert.False(Doc.IsProfileLoaded);
			Assert.True(Doc.IsDirty);

			// Save As of a titled profile, cancelled.
			Doc.Doc.File.Save(kept);
			Dirty();
			Ui.Answer(dialog => Press(dialog, "Cancel"));
			Click("m_toolStripMenuItemSaveAs");
			// A cancelled Save As keeps the old title and the dirty mark, so the label reads
			// "titled *".
			Assert.Equal(kept, Doc.Doc.Title.Path);
			Assert.True(Doc.IsDirty);
			Assert.Equal(Localize.LoadedProfile + ": titled *", Label());
		});
	}

	[Fact]
	public void XmlRoundTrip_KeepsControlsShiftStatesAndAssignments()
	{
		string path = Path.Combine(Folder, "roundtrip.profile");
		Ui.Run(() =>
		{
			// A state with a shift button and a fallback, holding one control of each kind, each
			// bound to a command by id, so the round trip covers each of these node kinds.
			ShiftState state = new ShiftState { Name = "Shifted", Command = "1", Fallback = "Normal", ShiftButton = 1 };
			ControlAxis axis = new ControlAxis { Index = 1, RoleType = PersistRole.EnumRoleType.Directional };
			ControlHat hat = new ControlHat { Index = 2 };
			axis.Add(new Directional { Sensitivity = 5, Up = "1", Down = "2" });
			hat.Add(new Bands { new Band { Value = 1, Command = "2" } });
			state.Add(new ControlButton { Index = 0, Command = "1" });
			state.Add(axis);
			state.Add(hat);
			Doc.CurrentProfile.Add(new Commands { new Command { Id = "1", Name = "Boost" }, new Command { Id = "2", Name = "Brake" } });
			Doc.CurrentProfile.Add(state);
			// The XML of both trees before saving is the reference: after New and Open, the
			// rewritten XML must match it string for string.
			string controller = Xml(Doc.CurrentController), profile = Xml(Doc.CurrentProfile);

			Doc.Doc.File.Save(path);
			// New comes between the save and the open, so the compared trees are read from the
			// file and not kept from memory.
			Click("m_toolStripButtonNew");
			Doc.Doc.File.Open(path);
			Assert.Equal(controller, Xml(Doc.CurrentController));
			Assert.Equal(profile, Xml(Doc.CurrentProfile));
			// The value read back must be the unsigned 1 set above.
			Assert.Equal(1u, Doc.CurrentProfile.ShiftStates.Single().ShiftButton);
		});
	}

	[Fact]
	public void GenericViewButton_Saves_ToolbarTextsAndVisibility()
	{
		string path = Path.Combine(Folder, "generic.profile");
		Ui.Run(() =>
		{
			// The save gives the profile a title; deleting the file then shows whether the generic
			// button saves to that title.
			Doc.Doc.File.Save(path);
			File.Delete(path);
			// A GenericViewButton whose Tag names the save command brings the file back at the
			// title's path.
			Events.GenericViewButton.Broadcast(new GenericViewButtonEventArgs(new Button { Tag = "System_Command_Save" }));
			Assert.True(File.Exists(path));

			// Toolbar texts come from Localize; Item finds Save As in the Save button's drop-down.
			Assert.Equal(Localize.ToolStrip_New, Item("m_toolStripButtonNew").Text);
			Assert.Equal(Localize.ToolStrip_SaveAs, Item("m_toolStripMenuItemSaveAs").Text);
			// ToolStripVisible shows or hides the whole strip that owns the buttons.
			Events.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(true));
			Assert.True(Item("m_toolStripButtonNew").Owner.Visible);
			Events.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(false));
			Assert.False(Item("m_toolStripButtonNew").Owner.Visible);
		});
	}

	[Fact]
	public void Delete_LoadedProfile_SavedThenANewOne_FileStartupEntryAndDriverCopyGone()
	{
		// The device file goes into the devices folder the constructor set, so the editor sees a
		// driver that holds this profile.
		string path = Path.Combine(Folder, "gone.profile"), link = Path.Combine(Ui.Devices, "holding.xml");
		Guid alias = Guid.NewGuid();
		// GetStartupProfile leaves its ref argument as it is when no entry exists, so "none"
		// surviving shows the entry was removed.
		string startup = "none";
		Ui.Run(() =>
		{
			Doc.Doc.File.Save(path);
			Dirty();
			Device(link, alias, path);
			Zalvazo.Registry.SetStartupProfile(alias, path);
			// Deleting the loaded profile's file must clear every trace of it: the file, the
			// alias's startup entry, the driver's Profile attribute, and the loaded profile, which
			// gives way to an untitled one.
			Events.Command_DeleteProfile.Broadcast(new DeleteProfileEventArgs(path));
			Zalvazo.Registry.GetStartupProfile(alias, ref startup);
		});
		Assert.False(File.Exists(path));
		Assert.Equal("none", startup);
		Assert.Equal("", new TorontoDevice(link).Profile);
		Assert.False(Doc.IsProfileLoaded);
		Assert.Equal(Localize.LoadedProfile + ": " + Localize.Untitled, Label());
		File.Delete(link);
	}

	[Fact]
	public void DeviceConnected_OpensTheProfileItsDriverHolds_WhenNoneIsLoaded()
	{
		string loaded = Path.Combine(Folder, "loaded.profile"), held = Path.Combine(Folder, "held.profile");
		string link = Path.Combine(Ui.Devices, "connected.xml");
		Ui.Run(() =>
		{
			// Saved twice: held.profile carries the name held, and the later save leaves
			// loaded.profile as the title.
			Doc.CurrentProfile.Name = "held";
			Doc.Doc.File.Save(held);
			Doc.Doc.File.Save(loaded);
			Device(link, Guid.NewGuid(), held);
			// While a profile is loaded, a device connecting with another profile in its driver
			// does not replace it.
			Events.DeviceChanged.Broadcast(new DeviceChangedArgs(new TorontoDevice(link)));
			Assert.Equal(loaded, Doc.Doc.Title.Path);

			// After New nothing is loaded, so the same broadcast opens the file that the driver
			// holds.
			Click("m_toolStripButtonNew");
			Events.DeviceChanged.Broadcast(new DeviceChangedArgs(new TorontoDevice(link)));
			Assert.Equal(held, Doc.Doc.Title.Path);
			Assert.Equal(Localize.LoadedProfile + ": held", Label());
			// The device file is removed and a null device is broadcast, so the controller is gone
			// before the next test.
			File.Delete(link);
			Events.DeviceChanged.Broadcast(new DeviceChangedArgs(null));
		});
	}

	/// <summary>Plugs in a simulated controller of the test pad's kind, its driver holding that profile.</summary>
	static void Device(string link, Guid alias, string profile)
	{
		// Alias is the device's own id, Balias ties it to the test pad's seed, and Profile is the
		// file its driver holds; one button and one axis are listed by Hid.
		File.WriteAllText(link, "<Device Alias=\"" + alias + "\" Balias=\"" + PadGuid + "\" DriverVersion=\"1.0.0.0\" Profile=\"" + profile +
			"\" CplMode=\"false\"><Button Hid=\"1\"/><Axis Hid=\"48\" Max=\"255\"/></Device>");
	}

	/// <summary>
	/// A ControlDataChange broadcast stands for any edit: it marks the profile dirty, which shows
	/// as " *" after the label.
	/// </summary>
	static void Dirty()
	{
		Events.ControlDataChange.Broadcast(new ControlDataChangeArgs());
	}

	static ToolStripItem Item(string name)
	{
		// The predicate accepts any strip, so this is the first ToolStrip met depth-first under
		// the editor; Items.Find looks only at its top-level items.
		ToolStripItem[] items = Find<ToolStrip>(Ui.Editor, strip => true).Items.Find(name, false);
		// A name that is not on the strip is looked up in the Save split button's drop-down, which
		// is where Save As sits.
		return items.Length > 0 ? items[0] : ((ToolStripSplitButton)Item("m_toolStripButtonSave")).DropDownItems[name];
	}

	static string Label()
	{
		return Item("toolStrip_ProfileName").Text;
	}

	static void Click(string name)
	{
		ToolStripItem item = Item(name);
		// On a split button, PerformButtonClick runs the button's own action instead of its
		// drop-down.
		if (item is ToolStripSplitButton)
			((ToolStripSplitButton)item).PerformButtonClick();
		else
			item.PerformClick();
	}

	static void Press(Form form, string text)
	{
		// Clicks the first button under the form whose Text matches, such as "Yes", "No", "Cancel"
		// or "OK".
		Find<Button>(form, button => button.Text == text).PerformClick();
	}

	/// <summary>Mono's FileDialog form: types the name into its "File name:" box, then presses Open / Save.</summary>
	static void FileDialog(Form dialog, string fileName)
	{
		// The name box is the first ComboBox that accepts typed text, since DropDownList boxes are
		// passed over; the dialog's AcceptButton then confirms the name.
		Find<ComboBox>(dialog, box => box.DropDownStyle != ComboBoxStyle.DropDownList).Text = fileName;
		((Button)dialog.AcceptButton).PerformClick();
	}

	static T Find<T>(Control root, Func<T, bool> match) where T : Control
	{
		foreach (Control child in root.Controls)
		{
			// Searches pre-order and depth-first: a child of type T that matches is returned
			// before its own children are searched, and otherwise the search goes down into the
			// child, whatever its type. Returns null when nothing under root matches.
			T found = (child as T != null && match((T)child)) ? (T)child : Find(child, match);
			if (found != null)
				return found;
		}
		return null;
	}

	static string Xml(Base node)
	{
		var text = new StringWriter();
		// Disposing the writer flushes it, so the StringWriter holds the full XML before ToString.
		using (XmlWriter writer = XmlWriter.Create(text))
			node.Write(writer);
		return text.ToString();
	}
}
