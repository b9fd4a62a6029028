/*
 * Loads the device plug-in for the Pad seed and checks the views that the editor's ViewManager
 * places in its ToolStripContainer. It covers which views appear and which one is shown, how the
 * toolbar and SetViewById switch between them, and how the choice is saved to ViewsStatus.xml and
 * restored after a new setup. ViewManager is reached by reflection. A wrapper plug-in drops a view
 * for every alias except the empty one, to show that returning to a controller brings back all of
 * its views.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalvazo;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEditorControl;
using Zalvazo.ProfileEvents;

/// <summary>Job 17: the controller views of the stand-in plug-in, reached as MainWindow reaches it.</summary>
public class ViewsTests
{
	private static readonly Guid Pad = new Guid("5f0c7b3e-2d4a-4c1e-9b8a-6e2f1d3c4b5a");

	private static IProfileDevice PlugIn()
	{
		// Looks in the device DLL file named for Pad for a type implementing IProfileDevice; the
		// result is null when a file holds none, as the test on the xUnit assembly expects.
		return Zalvazo.Helpers.Reflection.GrabInterface(Zalvazo.File.Filenames.MakeDeviceDLLFilename(Pad), "IProfileDevice") as IProfileDevice;
	}

	// ViewManager is internal to the program: its one instance is reached by name.
	private static object Manager
	{
		get { return typeof(MainForm).Assembly.GetType("SmartTechnology.ViewManager+Instance").GetProperty("Manager").GetValue(null); }
	}

	private static void Call(string method, params object[] args)
	{
		Manager.GetType().GetMethod(method).Invoke(Manager, args);
	}

	/// <summary>A plug-in that gives every controller but the empty alias one view fewer.</summary>
	private class FewerViewsForOtherControllers : IProfileDevice
	{
		public System.Collections.ObjectModel.ReadOnlyCollection<IProfileView> Views(string alias)
		{
			var views = PlugIn().Views(alias);
			// With alias Guid.Empty the plug-in's views pass through unchanged; any other alias
			// gets the same list without its last view, so two views become one.
			return alias == Guid.Empty.ToString() ? views : new System.Collections.ObjectModel.ReadOnlyCollection<IProfileView>(views.Take(views.Count - 1).ToList());
		}

		public IApplicationView ApplicationView(string skinId) { return null; }
	}

	[Fact]
	public void GrabInterfaceFindsThePlugInsDeviceAndNothingInOtherDlls()
	{
		Assert.NotNull(PlugIn());
		Assert.Null(Zalvazo.Helpers.Reflection.GrabInterface(typeof(FactAttribute).Assembly.Location, "IProfileDevice"));
	}

	[Fact]
	public void ViewsAreShownSwitchedAndRememberedPerSeed()
	{
		ToolStripContainer container = Ui.Run(() => Ui.Editor.Controls.OfType<ToolStripContainer>().First());
		ToolStrip bar = (ToolStrip)container.TopToolStripPanel.Controls[0];
		// Gives the index of the first visible view in the content panel, or -1 when none is
		// visible.
		Func<int> shown = () => Ui.Run(() => container.ContentPanel.Controls.OfType<IProfileView>().ToList().FindIndex(view => view.Visible));
		string status = Path.Combine(Folders.Profile, "ViewsStatus.xml");

		Ui.Run(() =>
		{
			EventsInstance.Events.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(false));
			Seeds.Instance.Add(Seed.Load(Path.Combine(Folders.CommonSeed, Pad + ".xml")));
			Seeds.Instance.CurIndex = Seeds.Instance.Cast<Seed>().ToList().FindIndex(seed => seed.Guid == Pad);
			Manager.GetType().GetProperty("ViewsVisible").SetValue(Manager, true);
			// The seed from the common seed folder is made current and the views are made visible
			// before the plug-in's views for the empty alias are shown.
			Ui.Editor.ShowController(PlugIn(), Guid.Empty);
		});
		Assert.Equal(new[] { "StandInPad.Controls", "StandInPad.Assignments" }, Ui.Run(() => container.ContentPanel.Controls.OfType<IProfileView>().Select(view => view.Id).ToArray()));
		Assert.Equal(0, shown());
		Assert.True(Ui.Run(() => bar.Visible));

		// A profile loaded as the editor loads one: the views follow it.
		string race = Path.Combine(Ui.Root, "files", "race.profile");
		File.WriteAllText(race, "<ProfileFile><Controller><ControlList><ControlButton Index=\"0\" Hid=\"1\" Name=\"Button 1\" /></ControlList></Controller>" +
			"<Profile Name=\"race\"><Commands><Command Id=\"1\" Name=\"Boost\" /><Command Id=\"2\" Name=\"Brake\" /></Commands>" +
			"<ShiftState Name=\"Normal\"><ControlButton Index=\"0\" Command=\"1\" /></ShiftState>" +
			"<ShiftState Name=\"Shifted\"><ControlButton Index=\"0\" Command=\"2\" /></ShiftState></Profile></ProfileFile>");
		string[] assignments = Ui.Run(() =>
		{
			ProfileDoc.Instance.Profile.Doc.File.Open(race);
			ProfileDoc.Instance.Profile.OnNewDoc();
			ListView list = ((Control)container.ContentPanel.Controls.OfType<IProfileView>().Last()).Controls.OfType<ListView>().Single();
			return list.Columns.Cast<ColumnHeader>().Select(column => column.Text).Concat(list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text)).ToArray();
		});
		// The Assignments view's list has one column per shift state after Control and Hid, and
		// its first row resolves command ids 1 and 2 to Boost and Brake.
		Assert.Equal(new[] { "Control", "Hid", "Normal", "Shifted", "Button 1", "1", "Boost", "Brake" }, assignments);

		// The fifth toolbar item is the views split button: its drop-down entry 1 shows the second
		// view, and its own click brings the view at index 0 back here.
		ToolStripSplitButton views = (ToolStripSplitButton)bar.Items[4];
		Ui.Run(() => views.DropDown.Items[1].PerformClick());
		Assert.Equal(1, shown());
		Ui.Run(() => views.PerformClick());
		Assert.Equal(0, shown());
		Ui.Run(() => ((ProfileEventsClass)EventsInstance.Events).SetViewById.Broadcast(new SetViewByIdArgs("StandInPad.Assignments")));
		Assert.Equal(1, shown());

		Ui.Run(() => Call("SaveViewsStatus"));
		// The saved status records the shown view's index as an attribute of a Seed element whose
		// text is the seed's Guid.
		Assert.Contains("View=\"1\">" + Pad + "</Seed>", File.ReadAllText(status));

		// The editor loads again and reads the choices back: a new plug-in instance shows the saved view.
		Ui.Run(() =>
		{
			EventsInstance.Events.Command_ViewPressed.Broadcast(new NoArgs());
			// Command_ViewPressed and a fresh ViewManagerSetup rebuild the views, and showing the
			// controller again brings back the saved view 1.
			Call("ViewManagerSetup", Ui.Editor, container, bar);
			Ui.Editor.ShowController(PlugIn(), Guid.Empty);
		});
		Assert.Equal(1, shown());

		// The same plug-in shows another controller with fewer views, so the selection is lost; back on
		// the first controller, every one of its views is in the panel again.
		var plugIn = new FewerViewsForOtherControllers();
		Ui.Run(() =>
		{
			Ui.Editor.ShowController(plugIn, Guid.Empty);
			Ui.Editor.ShowController(plugIn, Pad);
			Ui.Editor.ShowController(plugIn, Guid.Empty);
		});
		Assert.Equal(new[] { "StandInPad.Controls", "StandInPad.Assignments" }, Ui.Run(() => container.ContentPanel.Controls.OfType<IProfileView>().Select(view => view.Id).ToArray()));
		Ui.Run(() => Manager.GetType().GetProperty("ViewsVisible").SetValue(Manager, false));
	}
}
