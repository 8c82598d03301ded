/*
 * Drives the alert setup page of a newly built main window through reflection, setting and reading
 * its private controls, timers and fields by name, and checks saved setups, starting and stopping
 * scripts, signal latches and order placement. Each test runs inside OnPage, which makes a host
 * through Ui.Run, takes the client of its third document as the page and shows it before handing
 * both to the test. Control values travel as name/value pairs whose runtime value type picks the
 * property that is written or read. Setups are stored in the user data service under Prefix plus
 * the setup name, and tests that save one blank those entries in a finally block so later tests do
 * not see them. Tests about orders wrap OnPage in WithSignalFile, which resets static fields of
 * the page and creates the signal file beside the program, deleting it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using M4.modulusfe.platform;
using Xunit;
using static Ui;
using static HostContext;
using Page = AlertSetupControl;

public class AlertTests
{
    /// <summary>
    /// Lets reflection reach the page's private instance fields and its static fields alike.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// StartText is the start button's caption whenever alerts are not running, as the tests assert
    /// after each stop; Prefix is put in front of every setup name in the user data keys.
    /// </summary>
    const string StartText = "1932576352", Prefix = "1932576564";
    /// <summary>
    /// Whether this file exists decides whether a signal only shows a result or also places an
    /// order.
    /// </summary>
    static readonly string SignalFile = Application.StartupPath + Path.DirectorySeparatorChar + "1932574883";

    static Control C(Page p, string name) => Field<Control>(p, name);
    static void Click(Page p, string name) => Field<Button>(p, name).PerformClick();
    static ComboBox Setups(Page p) => Field<ComboBox>(p, "SavedSetupCombo");
    static ListView Results(Page p) => Field<ListView>(p, "ResultsList");
    static bool Polling(Page p) => Field<Timer>(p, "PollTimer").Enabled;
    /// <summary>
    /// Get and Put use a new Service on each call; Put with an empty string is how tests remove a
    /// setup, and Get gives an empty string for a setup that was never saved or was deleted.
    /// </summary>
    static string Get(string name) => new Service().GetUserData(UserDataNamespace, UserDataSection, UserDataGroup, Prefix + name);
    static void Put(string name, string data) => new Service().SetUserData(UserDataNamespace, UserDataSection, UserDataGroup, Prefix + name, data);
    /// <summary>
    /// FindStringExact gives -1 for a name that is not listed, so Pick then clears the selection
    /// instead of throwing.
    /// </summary>
    static int Listed(Page p, string name) => Setups(p).FindStringExact(name);
    static void Pick(Page p, string name) => Setups(p).SelectedIndex = Listed(p, name);
    /// <summary>
    /// Fills the name, symbol, bar count and first script, which are enough for a save to pass
    /// validation.
    /// </summary>
    static void Fill(Page p, string name, string script) => Set(p, "ProfileNameBox", name, "SymbolBox", "EURUSD", "BarCountBox", "60", "FirstScriptBox", script);
    /// <summary>
    /// Equals is called on the literal so an empty status cell gives false rather than throwing.
    /// </summary>
    static DataGridViewRow[] Pending(HostContext host) =>
        Field<DataGridView>(host.GetOrdersView(), "OrdersGrid").Rows.Cast<DataGridViewRow>().Where(r => "Pending".Equals(r.Cells[1].Value)).ToArray();

    // Name/value pairs of controls: Text (string), Checked (bool), Value (decimal) or SelectedIndex (int).
    static void Set(Page p, params object[] pairs)
    {
        // Each value goes to the property Prop picks from its runtime type, so the type in the
        // pair matters: 3m is written to Value, while the string "3" would go to Text.
        for (int i = 0; i < pairs.Length; i += 2)
            Prop(p, (string)pairs[i], pairs[i + 1]).SetValue(C(p, (string)pairs[i]), pairs[i + 1]);
    }

    /// <summary>
    /// Keeps each name at its even index and replaces each value with the control's current value
    /// of the same property, so Read(p, saved) equals saved only when every control still holds
    /// what was set.
    /// </summary>
    static object[] Read(Page p, object[] pairs) =>
        pairs.Select((v, i) => i % 2 == 0 ? v : Prop(p, (string)pairs[i - 1], v).GetValue(C(p, (string)pairs[i - 1]))).ToArray();

    /// <summary>
    /// For example "CountUpDown", 3m uses Value; "PeriodicityCombo", 2 uses SelectedIndex;
    /// "FirstScriptBox", "CLOSE &gt; 0" uses Text.
    /// </summary>
    static PropertyInfo Prop(Page p, string name, object value) =>
        C(p, name).GetType().GetProperty(value is bool ? "Checked" : value is decimal ? "Value" : value is int ? "SelectedIndex" : "Text");

    // A new main window, made as the program makes it, with its alert page shown.
    static void OnPage(Action<HostContext, Page> test) => Ui.Run(() =>
    {
        using (HostContext host = Ui.NewHost())
        {
            // The alert page is taken to be the third document of the main window.
            Page page = (Page)host.DockManager.DocumentManager.Documents[2].Client;
            Ui.ShowDocument(page);
            test(host, page);
        }
    });

    // With the signal file, and the statics behind the 5 s log, 15 s status and one-order rules cleared.
    static void WithSignalFile(Action<HostContext, Page> test)
    {
        // MinValue makes each time-based rule treat its last run as long past, and a zero record
        // count lets the first signal place an order.
        foreach (string name in new[] { "startTime", "last_timeLongSignal_called", "last_timeShortSignal_called" })
            typeof(Page).GetField(name, All).SetValue(null, DateTime.MinValue);
        typeof(Page).GetField("currentAlertRecords", All).SetValue(null, 0);
        // An empty file is enough; the finally block deletes it even when the test fails.
        File.WriteAllText(SignalFile, "");
        try { OnPage(test); }
        finally { File.Delete(SignalFile); }
    }

    /// <summary>
    /// Ui.Pump returns false when the poll timer never turns on, which fails the test.
    /// </summary>
    static void StartAlerts(Page p) { Click(p, "StartButton"); Assert.True(Ui.Pump(() => Polling(p))); }

    [Fact]
    public void SetupIsSavedListedLoadedDeletedAndSurvivesRestarts()
    {
        string name = "alerts-setup";
        object[] saved = { "ProfileNameBox", name, "SymbolBox", "EURUSD", "BarCountBox", "60", "FirstScriptBox", "CLOSE > 0\r\nOPEN < 1", "AdvancedCheck", true, "PrimaryTextBox", "EUR",
            "CountUpDown", 3m, "LimitRadio", true, "StopValueBox", "1.5", "GoodTillCancelRadio", true, "PeriodicityCombo", 2 };
        object[] other = { "ProfileNameBox", "other", "SymbolBox", "GBPUSD", "BarCountBox", "5", "FirstScriptBox", "", "AdvancedCheck", false, "PrimaryTextBox", "",
            "CountUpDown", 7m, "MarketRadio", true, "StopValueBox", "", "DayRadio", true, "PeriodicityCombo", 0 };
        try
        {
            OnPage((host, p) =>
            {
                // Three bad saves in turn: empty name, empty symbol, a bar count that is not a
                // number; each gives its own message and nothing is stored.
                foreach (string[] bad in new[] { new[] { "", "EURUSD", "60" }, new[] { name, "", "60" }, new[] { name, "EURUSD", "x" } })
                {
                    Set(p, "ProfileNameBox", bad[0], "SymbolBox", bad[1], "BarCountBox", bad[2]);
                    Click(p, "SaveProfileButton");
                }
                Assert.Equal(new[] { "1932576715", "1932576641", "1932574791" }, Ui.Messages);
                Assert.Equal("", Get(name));

                Set(p, saved);
                Click(p, "SaveProfileButton");
                Assert.NotEqual(-1, Listed(p, name));
                // Clearing the selection first makes the later Pick a real change of selection, so
                // the page loads the setup and asks about the unsaved edits.
                Setups(p).SelectedIndex = -1;
                Set(p, other);
                // No drops the edits: the prompt names the edited setup "other", and the saved
                // values come back unchanged.
                Ui.Answer = DialogResult.No;
                Pick(p, name);
                Assert.Equal("1932574834other1932574735", Ui.Messages.Last());
                Assert.Equal(saved, Read(p, saved));

                // Yes saves the edits under their new name, and the setup chosen is the one loaded.
                Setups(p).SelectedIndex = -1;
                Set(p, other);
                Ui.Answer = DialogResult.Yes;
                Pick(p, name);
                Assert.NotEqual("", Get("other"));
                Assert.Equal(saved, Read(p, saved));
            });

            // The stand-in reads its user-data file only when made: a second one on the same files, with a new main window, is a restart of both.
            Ui.StopServer();
            // The second server uses the same data file and the userdata.txt beside it, on the
            // port from the configured server URL so the new main window reaches it.
            StubServer second = new StubServer(Ui.DataFile, Path.Combine(Path.GetDirectoryName(Ui.DataFile), "userdata.txt"));
            try
            {
                second.Start(new Uri(M4.Properties.Settings.Default.ServerUrl).Port);
                OnPage((host, p) => { Pick(p, name); Assert.Equal(saved, Read(p, saved)); });
            }
            finally { second.Stop(); Ui.RestartServer(); }

            OnPage((host, p) =>
            {
                // Deleting asks one confirmation that names the setup, then takes it off the list
                // and out of the store.
                Pick(p, name);
                Click(p, "DeleteProfileButton");
                Assert.Equal(new[] { "1932574952" + name + "1932574852" }, Ui.Messages);
                Assert.Equal(-1, Listed(p, name));
            });
            Assert.Equal("", Get(name));
        }
        finally { Put(name, ""); Put("other", ""); }
    }

    [Fact]
    public void StartRunsTheScriptsOverTheSessionAndStopReleasesThem()
    {
        OnPage((host, p) =>
        {
            BarAggregator bars = Field<AnalysisService>(p, "analysisService").Aggregator;
            TradeScriptLib.Alert first = Field<TradeScriptLib.Alert>(p, "longAlert");
            Fill(p, "run", "CLOSE > 0");
            // "CLOSE >" has no right operand, so the second script fails to parse: Start gives one
            // message, selects the second script's tab and leaves the button caption as it was.
            Set(p, "SecondScriptBox", "CLOSE >");
            Ui.Answer = DialogResult.No;
            Click(p, "StartButton");
            Assert.StartsWith("1932575247", Ui.Messages.Single());
            Assert.Equal(1, Field<TabControl>(p, "ScriptTabs").SelectedIndex);
            Assert.Equal(StartText, C(p, "StartButton").Text);

            // a bar count no other test uses: the first tick edits the history's last bar, whatever another page saw
            Set(p, "SecondScriptBox", "", "BarCountBox", "45");
            Click(p, "StartButton");
            Assert.Equal("1932576466", C(p, "StartButton").Text);
            Assert.True(Ui.Pump(() => Polling(p)));
            TradeSession session = Field<TradeSession>(p, "session");
            // Checks 45 bars in the session, 45 records in the long alert, its script, a 500 ms
            // poll interval, one reference on the session and the symbol's series in the
            // aggregator.
            Assert.Equal(new object[] { 45, 45, "CLOSE > 0", 500, 1, true }, new object[] { session.GetBars().Length, first.RecordCount, first.AlertScript,
                Field<Timer>(p, "PollTimer").Interval, session.ReferenceCount, bars.HasSeries("EURUSD") });
            // CLOSE > 0 holds on any positive close, so the long latch turns on within 2000 ms;
            // the count staying at 45 shows the tick replaced the newest record instead of adding
            // one.
            Assert.True(Ui.Pump(() => Field<bool>(p, "m_bSendLong"), 2000));
            Assert.Equal(45, first.RecordCount);

            // Stopping turns the timer off, empties the alert's records and script, and removes
            // the symbol's series from the aggregator.
            Click(p, "StartButton");
            Assert.Equal(StartText, C(p, "StartButton").Text);
            Assert.Equal(new object[] { false, 0, "", false }, new object[] { Polling(p), first.RecordCount, first.AlertScript, bars.HasSeries("EURUSD") });

            // A restart takes a new session: the old one ends with no references and the new one
            // holds one.
            StartAlerts(p);
            Assert.Equal(new[] { 0, 1 }, new[] { session.ReferenceCount, Field<TradeSession>(p, "session").ReferenceCount });
        });
    }

    [Fact]
    public void SignalIsShownAndLoggedOrBecomesAnOrderWithTheSignalFile()
    {
        WithSignalFile((host, p) =>
        {
            // Without the advanced mode a signal adds one result row and sets the status text, and
            // stopping leaves no pending orders.
            Fill(p, "signal", "CLOSE > 0");
            StartAlerts(p);
            Assert.True(Ui.Pump(() => Results(p).Items.Count == 1, 3000));
            Assert.Equal("1932575044", Results(p).Items[0].SubItems[1].Text);
            Assert.Equal("1932575065EURUSD1932575093", Ui.Status(host));
            Click(p, "StartButton");
            Assert.Empty(Pending(host));

            // With the advanced mode on and a primary text set, the same run places one pending
            // order whose sixth cell holds the count of 2.
            Set(p, "AdvancedCheck", true, "PrimaryTextBox", "EUR", "CountUpDown", 2m, "FirstScriptBox", "CLOSE >= 0");
            StartAlerts(p);
            Assert.True(Ui.Pump(() => Pending(host).Length == 1, 3000));
            DataGridViewRow row = Pending(host)[0];
            Assert.Equal(new object[] { "EURUSD", "1932584659", 2 }, new[] { row.Cells[4].Value, row.Cells[5].Value, row.Cells[6].Value });
        });
    }

    [Fact]
    public void AdvancedModeHelpAndCaptionFollowThePage()
    {
        string name = "alerts-caption";
        try
        {
            OnPage((host, p) =>
            {
                foreach (bool on in new[] { true, false })
                {
                    // The lower panel is enabled exactly while the check is on, and the status
                    // text changes with it.
                    Set(p, "AdvancedCheck", on);
                    Assert.Equal(new object[] { on, on ? "1932576602" : "1932576635" }, new object[] { C(p, "LowerPanel").Enabled, Ui.Status(host) });
                }

                Click(p, "ResetButton");
                // Reset gives exactly one message.
                Assert.Equal(new[] { "1932576429" }, Ui.Messages);

                Fill(p, name, "");
                Click(p, "SaveProfileButton");
                // After a save the document caption is a fixed prefix followed by the setup name.
                Assert.Equal("1932574913" + name, host.DockManager.DocumentManager.Documents[2].Text);
            });
        }
        finally { Put(name, ""); }
    }

    [Fact]
    public void SetupIsStoredInTheTwentyThreeFieldLayoutAndShortRecordsAreIgnored()
    {
        string name = "alerts-layout", shortName = "alerts-short";
        try
        {
            OnPage((host, p) =>
            {
                Fill(p, name, "CLOSE > 0");
                Set(p, "SecondScriptBox", "OPEN < 1", "ThirdScriptBox", "HIGH > 0", "FourthScriptBox", "LOW > 0", "AdvancedCheck", true,
                    "PrimaryTextBox", "EUR", "CountUpDown", 4m, "StopLimitRadio", true, "StopValueBox", "2.5", "ImmediateOrCancelRadio", true);
                Click(p, "SaveProfileButton");
                // The stored record has 23 fields split by (char)134: symbol first, the bar count
                // fourth, the four scripts next, radio and check states as "True" or "False", the
                // stop value, and the start caption last.
                Assert.Equal(new[] { "EURUSD", "1932575744", "1932574756", "60", "CLOSE > 0", "OPEN < 1", "HIGH > 0", "LOW > 0", "True", "", "EUR",
                    "1932576305", "4", "False", "False", "False", "True", "2.5", "False", "True", "False", "False", StartText }, Get(name).Split((char)134));

                // A record with only 22 fields is listed after FillSavedSetups reloads the store,
                // but picking it leaves the controls as they were and keeps the combo and both
                // buttons enabled.
                Put(shortName, string.Join(((char)134).ToString(), Enumerable.Repeat("XAUUSD", 22)));
                Call(p, "FillSavedSetups");
                Pick(p, shortName);
                Assert.Equal("EURUSD", C(p, "SymbolBox").Text);
                Assert.True(Setups(p).Enabled && C(p, "SaveProfileButton").Enabled && C(p, "DeleteProfileButton").Enabled);
            });
        }
        finally { Put(name, ""); Put(shortName, ""); }
    }

    [Fact]
    public void ValidateDataStopsOnEachBadField()
    {
        OnPage((host, p) =>
        {
            Fill(p, "valid", "");
            // Each step: whether the data is then valid, the primary box's text after, the controls changed first.
            foreach (object[] step in new[] { new object[] { true, "" }, new object[] { false, "", "PeriodicityCombo", -1, "PeriodicityCombo", "" },
                new object[] { false, "", "PeriodicityCombo", 0, "BarCountBox", "-1" }, new object[] { false, "", "BarCountBox", "1.5" },
                new object[] { false, "", "BarCountBox", "60", "AdvancedCheck", true, "PrimaryTextBox", "  " }, new object[] { true, "EUR", "PrimaryTextBox", " EUR " } })
            {
                Set(p, step.Skip(2).ToArray());
                Assert.Equal(step.Take(2), new object[] { Call(p, "ValidateData"), C(p, "PrimaryTextBox").Text });
            }
            Assert.Equal(new[] { "1932576677", "1932574791", "1932574791", "1932576641" }, Ui.Messages);
        });
    }

    [Fact]
    public void SignalsWithoutTheSignalFileOnlySwitchTheirLatches()
    {
        // With no signal file, signals only change the page's four latches.
        File.Delete(SignalFile);
        OnPage((host, p) =>
        {
            string status = Ui.Status(host);
            string[] names = { "m_bSendLong", "m_bSendShort", "m_bSendCloseLong", "m_bSendCloseShort" };
            Func<string> latches = () => string.Concat(names.Select(n => Field<bool>(p, n) ? "1" : "0"));
            // Each step: the latches before, the signal, the latches after (a repeated signal changes nothing).
            foreach (string[] step in new[] { new[] { "0111", "OnLongSignal", "1001" }, new[] { "1101", "OnLongSignal", "1101" },
                new[] { "1101", "OnCloseLongSignal", "0011" }, new[] { "0011", "OnShortSignal", "0110" }, new[] { "0110", "OnCloseShortSignal", "0011" } })
            {
                for (int i = 0; i < 4; i++)
                    p.GetType().GetField(names[i], All).SetValue(p, step[0][i] == '1');
                Call(p, step[1], "EURUSD", "alert");
                Assert.Equal(step[1] + step[2], step[1] + latches());
            }
            // Changing the symbol clears all four latches; no result row or status change came
            // from any of these signals.
            Set(p, "SymbolBox", "GBPUSD");
            Assert.Equal("0000", latches());
            Assert.Empty(Results(p).Items);
            Assert.Equal(status, Ui.Status(host));
        });
    }

    [Fact]
    public void OneOrderIsPlacedPerRecordCount()
    {
        WithSignalFile((host, p) =>
        {
            Fill(p, "once", "");
            Set(p, "AdvancedCheck", true, "PrimaryTextBox", "EUR");
            StartAlerts(p);
            // Two signals on the same record count give only one order and one result row.
            Call(p, "OnLongSignal", "EURUSD", "a");
            Call(p, "OnShortSignal", "EURUSD", "b");
            Assert.Single(Pending(host));
            Assert.Single(Results(p).Items);

            AxSTOCKCHARTXLib.AxStockChartX chart = Field<TradeSession>(p, "session").Data;
            // Appending one value at a Julian date one day past the last record adds a single new
            // record, since every later series finds that date and reuses its record, so the
            // close-long signal may place a second order.
            double next = chart.GetJDate("EURUSD1932575176", chart.RecordCount) + 1;
            foreach (string series in new[] { "1932575199", "1932575203", "1932575223", "1932575176", "1932575224" })
                chart.AppendValue("EURUSD" + series, next, 1);
            Call(p, "OnCloseLongSignal", "EURUSD", "c");
            Assert.Equal(new object[] { "1932584659", "1932590822" }, Pending(host).Select(r => r.Cells[5].Value));
        });
    }
}
