/*
 * Tests how seeds are loaded and chosen. A seed in the local folder takes the place of a common
 * seed with the same Guid, and an unreadable file is passed over. The initial seed follows the
 * controller found in the devices folder, and SeedChanged is broadcast once for each change of
 * seed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Zalvazo.DeviceSeeds;

public class SeedsTests
{
    /// <summary>
    /// Writes a minimal seed file, named after its Guid, with an empty control list.
    /// </summary>
    private static void WriteSeed(string folder, Guid guid, string name)
    {
        Directory.CreateDirectory(folder);
        new XElement("Seed", new XAttribute("Guid", guid), new XAttribute("Name", name),
            new XElement("Controller", new XElement("ControlList"))).Save(Path.Combine(folder, guid + ".xml"));
    }

    [Fact]
    public void LocalSeedReplacesTheCommonOneAndADamagedFileIsSkipped()
    {
        Guid guid = Guid.NewGuid();
        WriteSeed(Zalvazo.Folders.CommonSeed, guid, "Common");
        WriteSeed(Zalvazo.Folders.LocalSeed, guid, "Local");
        // Cut off in the middle of an attribute, so it is not well-formed XML, and loading must go
        // on without it.
        File.WriteAllText(Path.Combine(Zalvazo.Folders.LocalSeed, "damaged.xml"), "<Seed Guid=");
        try
        {
            Seeds.Instance.LoadSeeds();
            Assert.Equal(new[] { "Local" }, Seeds.Instance.Cast<Seed>().Where(s => s.Guid == guid).Select(s => s.Name));
        }
        finally
        {
            File.Delete(Path.Combine(Zalvazo.Folders.CommonSeed, guid + ".xml"));
            Directory.Delete(Zalvazo.Folders.LocalSeed, true);
        }
    }

    [Fact]
    public void InitialSeedIsThatOfAPluggedInControllerAndSeedChangedGoesOutOncePerChange()
    {
        string devices = Path.Combine(Ui.Root, "seed-devices");
        Directory.CreateDirectory(devices);
        Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", devices);
        Guid plugged = Guid.NewGuid();
        int changes = 0;
        Ui.Run(() =>
        {
            Seeds.Instance.Add(new Seed(plugged, "Plugged", new SaiNode.Schema.SD.Controller()));
            Seeds.Instance.Add(new Seed(Guid.NewGuid(), "Other", new SaiNode.Schema.SD.Controller()));
            // Starts on the last seed, Other, so choosing Plugged is a change; the handler is
            // registered after this, so the switch made here is not counted.
            Seeds.Instance.CurIndex = Seeds.Instance.SeedCount - 1;
            Zalvazo.ProfileEvents.EventsInstance.Events.SeedChanged.Register(args => changes++);
        });
        try
        {
            // With no device file yet there is no plugged-in controller, and SetInitialSeed
            // returns false.
            Assert.False(Ui.Run(() => Seeds.Instance.SetInitialSeed()));
            new XElement("Device", new XAttribute("Alias", Guid.NewGuid()), new XAttribute("Balias", plugged),
                new XAttribute("Profile", ""), new XAttribute("CplMode", "false")).Save(Path.Combine(devices, "pad.xml"));

            Assert.True(Ui.Run(() => Seeds.Instance.SetInitialSeed()));
            Assert.Equal(plugged, Seeds.Instance.CurBalias);
            Assert.True(Seeds.Instance.CurSeedPluggedIn);
            // Setting the index it already has broadcasts nothing, so the one change counted is
            // the switch to Plugged.
            Ui.Run(() => Seeds.Instance.CurIndex = Seeds.Instance.CurIndex);
            Assert.Equal(1, changes);
        }
        finally
        {
            Directory.Delete(devices, true);
            Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", Ui.Devices);
        }
    }
}
