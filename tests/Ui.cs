using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The editor as the program hosts it: one MainForm in a plain WinForms Form, on a UI thread of
/// its own. Tests run their steps on that thread with Run, and answer the dialogs a step opens
/// with Answer, as a user would.
/// </summary>
internal static class Ui
{
    /// <summary>The tests' own folder (the home folder is under it, see tests.runsettings).</summary>
    public static readonly string Root = "/tmp/SmartTechnologyTests";
    public static readonly string Devices = Path.Combine(Root, "devices");

    private static Form m_host;
    private static Zalvazo.ProfileEditorControl.MainForm m_editor;

    public static Zalvazo.ProfileEditorControl.MainForm Editor
    {
        get { Start(); return m_editor; }
    }

    static Ui()
    {
        foreach (string folder in new[] { Path.Combine(Root, "home"), Devices, Path.Combine(Root, "files") })
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
        }
    }

    public static void Start()
    {
        if (m_host != null)
            return;

        var ready = new ManualResetEvent(false);
        var thread = new Thread(() =>
        {
            m_host = new Form { Width = 800, Height = 600 };
            m_editor = new Zalvazo.ProfileEditorControl.MainForm { Dock = DockStyle.Fill };
            m_host.Controls.Add(m_editor);
            m_host.Show();
            m_editor.Show();
            ready.Set();
            Application.Run(m_host);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        ready.WaitOne();
    }

    /// <summary>Runs a step on the UI thread and waits for it.</summary>
    public static void Run(Action step)
    {
        Run<object>(() => { step(); return null; });
    }

    public static T Run<T>(Func<T> step)
    {
        Start();
        Exception error = null;
        T result = default(T);
        m_host.Invoke((MethodInvoker)(() =>
        {
            try { result = step(); }
            catch (Exception e) { error = e; }
        }));
        if (error != null)
            throw new Exception("UI step failed: " + error.Message, error);
        return result;
    }

    /// <summary>
    /// Waits, on the UI thread, for a window other than the host to open, and calls answer with
    /// it. Call it inside a step, before the click that opens the dialog.
    /// </summary>
    public static void Answer(Action<Form> answer)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form != m_host && form.Visible)
                {
                    timer.Stop();
                    timer.Dispose();
                    answer(form);
                    return;
                }
            }
        };
        timer.Start();
    }

    /// <summary>Lets the UI thread handle what is queued, for the given time.</summary>
    public static void Settle(int milliseconds = 200)
    {
        var until = DateTime.Now.AddMilliseconds(milliseconds);
        while (DateTime.Now < until)
        {
            Run(() => Application.DoEvents());
            Thread.Sleep(20);
        }
    }
}
