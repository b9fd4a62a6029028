using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.ProfileEvents;

public class DevicesTests
{
    /// <summary>
    /// A controller file added to the devices folder after Start is broadcast as plugged in, its
    /// removal as removed, both on the thread that called Start.
    /// </summary>
    [Fact]
    public void PlugInAndRemovalAreBroadcastOnTheStartingThread()
    {
        string oldFolder = Environment.GetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES");
        Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", Ui.Devices);
        int uiThread = Ui.Run(() => Thread.CurrentThread.ManagedThreadId);
        string pad = Path.Combine(Ui.Devices, "watched.xml");
        var seen = new List<string>();
        bool listening = true;
        EventsInstance.Events.HidDevicePluggedIn.Register(args => { if (listening) seen.Add("in " + args.Device.LinkName + " " + (Thread.CurrentThread.ManagedThreadId == uiThread)); });
        EventsInstance.Events.HidDeviceRemoved.Register(args => { if (listening) seen.Add("out " + args.Device.LinkName + " " + (Thread.CurrentThread.ManagedThreadId == uiThread)); });

        Ui.Run(() => ConnectedDevicesManager.Instance.Manager.Start());
        try
        {
            File.WriteAllText(pad, "<Device Alias=\"" + Guid.NewGuid() + "\" Balias=\"" + Guid.NewGuid() + "\" DriverVersion=\"1.0.0.0\" Profile=\"\" CplMode=\"false\"><Button Hid=\"1\"/></Device>");
            WaitFor(() => seen.Count == 1);
            File.Delete(pad);
            WaitFor(() => seen.Count == 2);
            Assert.Equal(new[] { "in " + pad + " True", "out " + pad + " True" }, Ui.Run(() => seen.ToArray()));
        }
        finally
        {
            Ui.Run(() => ConnectedDevicesManager.Instance.Manager.Stop());
            listening = false;
            File.Delete(pad);
            Environment.SetEnvironmentVariable("SMARTTECHNOLOGY_DEVICES", oldFolder);
        }
    }

    private static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 50 && !Ui.Run(done); i++)
            Ui.Settle(100);
    }
}
