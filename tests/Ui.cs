using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Runs the program's controls on one UI thread with a message loop, answers the message boxes
/// and dialogs they open, and starts the server stand-in on a free port.
/// </summary>
internal static class Ui
{
    private static readonly SynchronizationContext context;
    private static StubServer server;
    public static string DataFile;
    /// <summary>The texts of the message boxes answered, in order.</summary>
    public static readonly List<string> Messages = new List<string>();
    /// <summary>The button that the next message boxes are answered with.</summary>
    public static DialogResult Answer = DialogResult.OK;
    /// <summary>Called once for each other modal form that opens; the form is closed after it.</summary>
    public static Action<Form> OnDialog;

    static Ui()
    {
        ManualResetEvent ready = new ManualResetEvent(false);
        SynchronizationContext created = null;
        Thread thread = new Thread(() =>
        {
            created = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(created);
            System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 50 };
            watcher.Tick += delegate { AnswerModalForms(); };
            watcher.Start();
            ready.Set();
            Application.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        ready.WaitOne();
        context = created;
        StartServer();
    }

    private static readonly HashSet<Form> seen = new HashSet<Form>();
    private static Exception dialogError;

    private static void AnswerModalForms()
    {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
        {
            if (!form.Visible || !form.Modal || seen.Contains(form))
                continue;
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
            {
                Button[] buttons = (Button[])form.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                // Mono's message box buttons carry no DialogResult of their own: find one by its text.
                Button button = buttons.FirstOrDefault(b => b != null && b.Text == Answer.ToString());
                if (button == null)
                    continue;
                seen.Add(form);
                Messages.Add((string)text.GetValue(form));
                button.PerformClick();
            }
            else if (OnDialog != null)
            {
                seen.Add(form);
                Action<Form> handler = OnDialog;
                // Posted, so that the watcher's next tick can answer a box that the handler opens.
                // A failing handler is kept for Run to throw, and the form is closed either way.
                form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        handler(form);
                    }
                    catch (Exception e)
                    {
                        dialogError = e;
                    }
                    if (form.Visible)
                        form.Close();
                }));
            }
        }
    }

    /// <summary>Runs the action on the UI thread, with Messages cleared and boxes answered OK.</summary>
    public static void Run(Action action)
    {
        Exception error = null;
        context.Send(state =>
        {
            Messages.Clear();
            Answer = DialogResult.OK;
            OnDialog = null;
            dialogError = null;
            try
            {
                action();
                if (dialogError != null)
                    throw dialogError;
            }
            catch (Exception e)
            {
                error = e;
            }
        }, null);
        if (error != null)
            throw new Exception(error.Message, error);
    }

    /// <summary>Lets the message loop run until the condition holds or the time is up.</summary>
    public static bool Pump(Func<bool> condition, int milliseconds = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.Now > end)
                return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>A new main window, created as Program.Main creates it, and shown.</summary>
    public static HostContext NewHost()
    {
        HostContext host = new HostContext();
        host.Show();
        Application.DoEvents();
        return host;
    }

    /// <summary>Selects the document that shows the control, so that its Load runs.</summary>
    public static void ShowDocument(Control client)
    {
        TabPage page = (TabPage)client.Parent;
        ((TabControl)page.Parent).SelectedTab = page;
        Application.DoEvents();
    }

    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A field of the program's object, private ones included.</summary>
    public static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, Members).GetValue(o);
    }

    /// <summary>Calls a method of the program's object, private ones included.</summary>
    public static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethod(name, Members).Invoke(o, args);
    }

    public static string Status(HostContext host)
    {
        return host.Controls.OfType<StatusStrip>().Single().Items[0].Text;
    }

    private static void StartServer()
    {
        string dir = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        DataFile = Path.Combine(dir, "server-data.txt");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server-data.txt"), DataFile);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new StubServer(DataFile, Path.Combine(dir, "userdata.txt"));
        server.Start(port);
        M4.Properties.Settings.Default.ServerUrl = "http://127.0.0.1:" + port + "/";
        M4.Properties.Settings.Default.TraderId = "demo1";
    }

    public static void StopServer()
    {
        server.Stop();
    }

    public static void RestartServer()
    {
        server.Start(new Uri(M4.Properties.Settings.Default.ServerUrl).Port);
    }
}
