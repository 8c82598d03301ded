/*
 * Builds the main window, with a dock manager that holds the orders, back-test, alerts and scan
 * pages, a settings menu, and a status bar with a message label and an account label. A one-second
 * timer copies the static AccountSummary into the account label and drives the bar aggregator's
 * samples. Announcer sends announcements to the message label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MOMS.Comm.Common;
using Nevron.UI.WinForm.Controls;

/// <summary>The main window: hosts the program's pages as documents, a menu and a status bar.</summary>
public sealed class HostContext : NForm
{
    /// <summary>Stands in for speech: announces a text in the main window's status bar.</summary>
    public sealed class Announcer
    {
        private readonly HostContext host;

        internal Announcer(HostContext host)
        {
            this.host = host;
        }

        public bool IsEnabled
        {
            // The Announce setting is read on each access, so a change in settings applies at
            // once.
            get { return M4.Properties.Settings.Default.Announce; }
        }

        public void Announce(string text)
        {
            host.ShowStatus(text);
        }
    }

    public static string AccountSummary = string.Empty;
    /// <summary>
    /// Set by each HostContext constructor, so it points to the most recently created window.
    /// </summary>
    public static Announcer Notifier;
    public static NPalette CurrentPalette = new NPalette();
    public const string UserDataNamespace = "Client";
    public const string UserDataSection = "Alerts";
    public const string UserDataGroup = "Setups";

    private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
    private readonly ToolStripStatusLabel accountLabel = new ToolStripStatusLabel();
    private readonly Timer clock = new Timer();
    private readonly AnalysisService analysisService;
    private readonly OrdersView ordersView;
    private readonly UserDataListControl userDataList = new UserDataListControl();

    public HostContext()
    {
        Notifier = new Announcer(this);
        Text = "Client";
        Size = new Size(1200, 800);

        // The dock manager must exist before any page is added as a document below.
        DockManager = new NDockManager(this);
        MenuStrip menu = new MenuStrip();
        ToolStripMenuItem settingsItem = new ToolStripMenuItem("Settings...");
        settingsItem.Click += delegate
        {
            // The dialog is modal and is disposed once it closes.
            using (SettingsForm form = new SettingsForm(userDataList))
            {
                form.ShowDialog(this);
            }
        };
        menu.Items.Add(settingsItem);
        StatusStrip statusBar = new StatusStrip();
        // Spring lets the message label take the free width, which pushes the account label to the
        // right.
        statusLabel.Spring = true;
        statusLabel.TextAlign = ContentAlignment.MiddleLeft;
        statusBar.Items.AddRange(new ToolStripItem[] { statusLabel, accountLabel });
        Controls.Add(menu);
        Controls.Add(statusBar);
        MainMenuStrip = menu;

        // The service is created before the pages that take it, so all of them share one
        // aggregator.
        analysisService = new AnalysisService(this);
        ordersView = new OrdersView(this, analysisService);
        DockManager.DocumentManager.AddDocument(new NUIDocument("Orders", ordersView));
        DockManager.DocumentManager.AddDocument(new NUIDocument("Back-test", new JulianDateConverter(analysisService, this)));
        DockManager.DocumentManager.AddDocument(new NUIDocument("Alerts", new AlertSetupControl(this, analysisService, new M4.modulusfe.platform.Service())));
        DockManager.DocumentManager.AddDocument(new NUIDocument("Scan symbols", userDataList));

        clock.Interval = 1000;
        clock.Tick += delegate
        {
            accountLabel.Text = AccountSummary;
            // Called every second; the aggregator itself limits samples to one per 15 seconds.
            analysisService.Aggregator.RaiseDueSamples(DateTime.Now);
        };
        clock.Start();
        // The timer is in no components container, so it is disposed here.
        Disposed += delegate { clock.Dispose(); };
        // Settings changed during the session are saved when the window closes.
        FormClosed += delegate { M4.Properties.Settings.Default.Save(); };
    }

    public NDockManager DockManager { get; private set; }

    public string TraderId
    {
        get { return M4.Properties.Settings.Default.TraderId; }
    }

    /// <summary>Whether the order server answers.</summary>
    public bool IsConnected
    {
        get
        {
            try
            {
                // Each read sends a blocking request to the server; any exception, not only a
                // network failure, yields false.
                new RequestSender().Send(string.Format(AppHelper.AccountQuery, Uri.EscapeDataString(TraderId)));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public bool IsSessionValid
    {
        // Checks only that a trader id is set, not that the server accepts it.
        get { return !string.IsNullOrEmpty(TraderId); }
    }

    public void ShowStatus(string text)
    {
        statusLabel.Text = text;
    }

    public void OnWatchListChanged()
    {
        ShowStatus(M4.Properties.Settings.Default.Symbol);
    }

    public void ShowHelp(string caption, string text)
    {
        MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public OrdersView GetOrdersView()
    {
        return ordersView;
    }
}
