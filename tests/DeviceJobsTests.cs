/*
 * Tests the editor's device commands and its handling of controller input against a simulated
 * controller. Each test writes a new controller file into the devices folder, adds a matching seed
 * and connects the controller through a DeviceChanged broadcast. Dispose disconnects it and
 * deletes its files. Selection and value events are recorded as strings in one shared list, which
 * the constructor empties after setup, so a test sees only what its own steps cause. Tests then
 * check those strings, the attributes in the controller file and the editor's document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using SaiNode.Schema.SD;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;
using Zalvazo.ProfileEditorControl;
using Zalvazo.ProfileEvents;

/// <summary>
/// The editor's device commands and controller input, on a simulated controller connected the
/// way the main window connects it.
/// </summary>
public class DeviceJobsTests : IDisposable
{
    private static readonly ProfileEventsClass Events = (ProfileEventsClass)EventsInstance.Events;
    /// <summary>
    /// The list is static and filled by handlers registered once in the static constructor, so
    /// every test instance shares it.
    /// </summary>
    private static readonly List<string> Seen = new List<string>();
    private readonly string m_link;

    static DeviceJobsTests()
    {
        Events.ControlSelectionChange.Register(args => Seen.Add("select " + args.Index));
        Events.ControlValueChanged.Register(args => Seen.Add("value " + args.Id + "=" + args.Value));
    }

    public DeviceJobsTests()
    {
        // The simulated device library reads its folder from this variable, so the controller file
        // written below counts as plugged in.
        Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", Ui.Devices);
        Guid balias = Guid.NewGuid();
        // The file is named after the Balias guid, and the seed added below uses the same guid.
        m_link = Path.Combine(Ui.Devices, balias + ".xml");
        // The axis has Max 255, so the simulated reader starts its value at (255 + 1) / 2 = 128.
        new XElement("Device", new XAttribute("Alias", Guid.NewGuid()), new XAttribute("Balias", balias),
            new XAttribute("DriverVersion", "1.0.0.0"), new XAttribute("Profile", ""), new XAttribute("CplMode", "false"),
            new[] { 1, 2, 3, 5 }.Select(hid => new XElement("Button", new XAttribute("Hid", hid))),
            new XElement("Axis", new XAttribute("Hid", 48), new XAttribute("Max", 255))).Save(m_link);

        // Indexes differ from hids. "select" strings name indexes and "value" strings name hids:
        // Fire is index 0 but hid 1. Dial has hid 9, which the controller file lacks, and reaches
        // the device only through its OddInput on hid 5.
        var controller = (Controller)SaiNode.Base.Read(Xml(
            "<Controller><ControlList>" +
            "<ControlButton Index='0' Hid='1' Name='Fire'/><ControlButton Index='1' Hid='2' Name='Shift'/>" +
            "<ControlButton Index='2' Hid='3' Name='Lock' Latchable='true' Latched='true'/>" +
            "<ControlAxis Index='3' Hid='48' Name='Throttle'/>" +
            "<ControlButton Index='4' Hid='9' Name='Dial'><OddInput Hid='5' Value='3'/></ControlButton>" +
            "</ControlList></Controller>"));
        Ui.Run(() =>
        {
            Seeds.Instance.Add(new Seed(balias, "Pad", controller));
            Seeds.Instance.CurIndex = Seeds.Instance.SeedCount - 1;
            Events.DeviceChanged.Broadcast(new DeviceChangedArgs(new TorontoDevice(m_link)));
        });
        // Clearing after setup has settled keeps setup's events out of each test's expectations.
        Ui.Settle();
        Seen.Clear();
    }

    public void Dispose()
    {
        // The device is disconnected before its files are deleted.
        Ui.Run(() => Events.DeviceChanged.Broadcast(new DeviceChangedArgs(null)));
        File.Delete(m_link);
        File.Delete(m_link + ".input");
    }

    private static System.Xml.XmlElement Xml(string text)
    {
        var document = new System.Xml.XmlDocument();
        document.LoadXml(text);
        return document.DocumentElement;
    }

    private void Input(params string[] reports)
    {
        // AppendAllLines ends each report with a newline, and the simulated reader takes only
        // whole lines, polling every 50 ms. The settle afterwards gives it time to deliver them.
        File.AppendAllLines(m_link + ".input", reports);
        Ui.Settle(600);
    }

    private string Driver(string attribute)
    {
        return XElement.Load(m_link).Attribute(attribute).Value;
    }

    private static string SavedProfile(string name)
    {
        string path = Path.Combine(Ui.Root, "files", name + ".profile");
        Ui.Run(() =>
        {
            // OnSavingDoc is called before the file is written, mirroring a save from the editor.
            ProfileDoc.Instance.Profile.OnSavingDoc(path);
            ProfileDoc.Instance.Profile.Doc.File.Save(path);
        });
        return path;
    }

    [Fact]
    public void ProfileCommandGivesTheDriverTheSavedProfile()
    {
        string path = SavedProfile("driven");
        Ui.Run(() => Events.Command_ActivateProfile.Broadcast(new NoArgs()));
        Assert.Equal(path, TorontoDevice.GetActiveProfile(m_link));
    }

    [Fact]
    public void ProfileCommandShowsTheErrorWhenTheDriverRefuses()
    {
        // With the controller file gone, the stub's Profile setter finds the saved profile but
        // cannot write the attribute, so it throws "No such controller". The editor is expected to
        // show its localized Profile message.
        SavedProfile("refused");
        File.Delete(m_link);
        string shown = null;
        Ui.Run(() =>
        {
            Ui.Answer(box => { shown = box.Text; box.Close(); });
            Events.Command_ActivateProfile.Broadcast(new NoArgs());
        });
        Assert.Equal(ProfileEditorForms.Localize.Profile, shown);
    }

    [Fact]
    public void TestRunsAnUnsavedCopyThenRestoresTheDriversProfile()
    {
        // The driver holds the saved profile, and the document gains an unsaved shift state. While
        // the test dialog is open, the driver must hold another file containing that state. After
        // the dialog is accepted, that file is gone, the saved path is back, and the document
        // keeps its path, name and dirty flag.
        string path = SavedProfile("tested");
        var own = new TorontoDevice(m_link);
        own.Profile = path;
        string during = null, copy = null;
        Ui.Run(() =>
        {
            ProfileDoc.Instance.Profile.CurrentProfile.Add(new ShiftState { Name = "Unsaved" });
            ProfileDoc.Instance.Profile.SetDirty();
            Ui.Answer(dialog =>
            {
                during = TorontoDevice.GetActiveProfile(m_link);
                copy = File.ReadAllText(during);
                ((Testing)dialog).AcceptButton.PerformClick();
            });
            Events.Command_TestProfile.Broadcast(new NoArgs());
        });
        Assert.NotEqual(path, during);
        Assert.Contains("Unsaved", copy);
        Assert.False(File.Exists(during));
        Assert.Equal(path, TorontoDevice.GetActiveProfile(m_link));
        var doc = ProfileDoc.Instance.Profile;
        Assert.Equal(path, doc.Doc.Title.Path);
        Assert.Equal("tested", doc.CurrentProfile.Name);
        Assert.True(doc.IsDirty);
    }

    [Fact]
    public void ClearLeavesTheDriverWithoutAProfile()
    {
        new TorontoDevice(m_link).Profile = SavedProfile("cleared");
        Ui.Run(() => Events.Command_ClearProfile.Broadcast(new NoArgs()));
        // GetActiveProfile gives null when the controller file can't be loaded and "" when it
        // holds no profile, so both count as cleared.
        Assert.Equal("", TorontoDevice.GetActiveProfile(m_link) ?? "");
    }

    [Fact]
    public void InputSelectsItsControlOnce()
    {
        Ui.Run(() => ProfileDoc.Instance.Profile.CurrentProfile.Add(new ShiftState { Name = "Shifted", ShiftButton = 2 }));
        // The hid 2 report gives a value but no selection. The first press on hid 1 selects index
        // 0, and its later reports don't select it again, even after hid 48's first report has
        // selected index 3. 200 and 128 differ by far more than 1, so anti-jitter keeps both axis
        // reports.
        Input("2 1", "1 1", "1 0", "1 1", "48 200", "1 0", "48 128");
        Assert.Equal(new[] { "value 2=1", "select 0", "value 1=1", "value 1=0", "value 1=1", "select 3", "value 48=200", "value 1=0", "value 48=128" }, Seen);
    }

    [Fact]
    public void OddControlIsReportedUnderItsOwnHid()
    {
        // The hid 5 report comes out as the Dial's hid 9 with the OddInput's value 3.
        Input("5 1");
        Assert.Equal(new[] { "value 9=3" }, Seen);
    }

    [Fact]
    public void LatchedButtonFollowsTheProfileData()
    {
        // Lock starts latched, so each press toggles it and releases are dropped. The first "3 1"
        // gives 1, "3 0" gives nothing, and the second "3 1" gives 0.
        Input("3 1", "3 0", "3 1");
        Assert.Equal(new[] { "select 2", "value 3=1", "value 3=0" }, Seen);
        Seen.Clear();
        Ui.Run(() =>
        {
            ((ControlButton)ProfileDoc.Instance.Profile.CurrentController.FindChildRecursive(ControlList.StaticTag).Children[2]).Latched = false;
            Events.ControlDataChange.Broadcast(new ControlDataChangeArgs());
        });
        Input("3 1", "3 0");
        Assert.Equal(new[] { "value 3=1", "value 3=0" }, Seen);
    }

    [Fact]
    public void FocusTurnsControlPanelModeAndInputOffAndOn()
    {
        // Connecting the controller in the constructor has already put the driver in control panel
        // mode.
        Assert.Equal("true", Driver("CplMode"));
        Ui.Run(() => Ui.Editor.DeactivateHidControlInput());
        Assert.Equal("false", Driver("CplMode"));
        Input("1 1");
        Assert.Empty(Seen);
        Ui.Run(() => Ui.Editor.ActiveHidControlInput());
        Assert.Equal("true", Driver("CplMode"));
        Input("1 0");
        Assert.Equal(new[] { "value 1=0" }, Seen);
    }

    [Fact]
    public void DisconnectedControllerIsClosed()
    {
        string closed = null;
        // The handler stays registered after this test, so the ?? keeps the first link name it
        // receives.
        Events.HidDeviceClosed.Register(args => closed = closed ?? args.LinkName);
        Ui.Run(() => Events.DeviceChanged.Broadcast(new DeviceChangedArgs(null)));
        Assert.Equal(m_link, closed);
        Assert.Equal("false", Driver("CplMode"));
        Input("1 1");
        Assert.Empty(Seen);
    }

    [Fact]
    public void StartupPageKeepsItsShowAtStartupChoice()
    {
        Ui.Run(() =>
        {
            using (var page = new StartupPage())
            {
                page.Show();
                page.Controls.OfType<CheckBox>().Single().Checked = false;
            }
        });
        Assert.False(StartupPage.ShowStartupPage);
        // The static setting is put back so later tests start with the page shown.
        StartupPage.ShowStartupPage = true;
    }
}
