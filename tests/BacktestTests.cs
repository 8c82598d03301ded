/*
 * Drives the backtest page end to end: it fills the symbol, bar count and rule boxes, clicks run,
 * then checks the chart, the report list and that the page unlocks again. Some tests call the
 * page's private FinalLoadIndicator with a session built from hand-made bars, so that every
 * record, trade line and chart mark can be traced by hand. Other tests cover input checks that
 * stop before any request, engine errors that raise a box, and time text that must parse back the
 * same under any culture. Private fields and methods are reached by name through Field and Call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AxSTOCKCHARTXLib;
using Xunit;
using static Ui;

public class BacktestTests
{
    /// <summary>
    /// Single throws unless exactly one document hosts a JulianDateConverter, so a second backtest
    /// page fails every test at once. The page is shown before it is returned, so its controls are
    /// live when the test uses them.
    /// </summary>
    static JulianDateConverter Page(HostContext host)
    {
        JulianDateConverter page = host.DockManager.DocumentManager.Documents.Select(d => d.Client).OfType<JulianDateConverter>().Single();
        Ui.ShowDocument(page);
        return page;
    }

    /// <summary>
    /// Only the main rule box and the exit rule box are set, and the other rule tabs keep their
    /// text. An empty exit rule is passed as "".
    /// </summary>
    static void Fill(JulianDateConverter page, string symbol, string bars, string first, string third)
    {
        Field<TextBox>(page, "symbolTextBox").Text = symbol;
        Field<TextBox>(page, "barCountTextBox").Text = bars;
        Field<TextBox>(page, "scriptTextBox").Text = first;
        Field<TextBox>(page, "exitRuleTextBox").Text = third;
    }

    /// <summary>
    /// The run button's idle caption "提交" is part of the check, so a page that is enabled but still
    /// shows another caption does not count as unlocked.
    /// </summary>
    static bool Unlocked(JulianDateConverter page)
    {
        Button run = Field<Button>(page, "runButton");
        return run.Enabled && run.Text == "提交" && Field<Control>(page, "inputGroup").Enabled && Field<Control>(page, "ruleTabs").Enabled;
    }

    // The line before ###GRAPH### keeps the "\r" of its "\r\n" (DrawGraph cuts one character before the marker).
    static string[] Items(JulianDateConverter page)
    {
        return Field<ListView>(page, "resultsList").Items.Cast<ListViewItem>().Select(i => i.Text.TrimEnd('\r')).ToArray();
    }

    /// <summary>
    /// The value is printed with the invariant culture so that 1.5 always reads "1.5", whatever
    /// culture the thread has.
    /// </summary>
    static string[] Marks(AxStockChartX chart)
    {
        return chart.Symbols.Select(s => s.Type + "@" + s.Record + "=" + s.Value.ToString(CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void SubmitChartsTheScriptsAndListsTheReport()
    {
        Ui.Run(() =>
        {
            using (HostContext host = Ui.NewHost())
            {
                JulianDateConverter page = Page(host);
                Fill(page, "EURUSD", "50", "CLOSE > OPEN", "CLOSE < OPEN");
                Field<Button>(page, "runButton").PerformClick();
                // The lock is checked right after the click, while the request is still
                // outstanding.
                Assert.False(Unlocked(page));
                // Waits until the report fills the results list, which is the sign that the run
                // has finished.
                Assert.True(Ui.Pump(() => Items(page).Length > 0));

                Assert.True(Unlocked(page));
                Assert.Empty(Ui.Messages);
                // The four documents of the main window come first, and the chart of the run is
                // added as the fifth, at index 4.
                Assert.Equal(5, host.DockManager.DocumentManager.Documents.Length);
                AxStockChartX chart = (AxStockChartX)host.DockManager.DocumentManager.Documents[4].Client;
                TradeSession session = Field<TradeSession>(page, "session");
                Assert.Same(session.StockChart, chart);
                Assert.Equal("EURUSD", chart.Symbol);
                // Panel 0 holds open, high, low and close, panel 1 holds volume, and each rule
                // gets its own panel: the main rule 2 and the exit rule 3.
                var panels = new Dictionary<string, int>
                {
                    { "EURUSD开盘价", 0 }, { "EURUSD最高价", 0 }, { "EURUSD最低价", 0 }, { "EURUSD收盘价", 0 },
                    { "EURUSD成交量", 1 }, { "CLOSE > OPEN", 2 }, { "CLOSE < OPEN", 3 },
                };
                // Both sides are sorted by key so that the comparison does not depend on
                // dictionary order.
                Assert.Equal(panels.OrderBy(p => p.Key), chart.SeriesPanels.OrderBy(p => p.Key));
                // 50 bars chart as records 1..48: bars[1]..bars[48].
                BarAggregator.Bar[] bars = session.GetBars();
                Assert.Equal(50, bars.Length);
                Assert.Equal(48, chart.RecordCount);
                // The last argument asks for equality to 10 decimal places.
                Assert.Equal(bars[1].Close, chart.GetValue("EURUSD收盘价", 1), 10);
                Assert.Equal(bars[48].High, chart.GetValue("EURUSD最高价", 48), 10);

                string[] items = Items(page);
                Assert.Equal("回测报告", items[0]);
                Assert.StartsWith("交易次数: ", items[1]);
                Assert.StartsWith("净收益: ", items[2]);
                Assert.NotEmpty(chart.Symbols);
                // The report has three header lines, and every line after them matches one mark on
                // the chart.
                Assert.Equal(items.Length - 3, chart.Symbols.Count);
                // Exit marks are skipped here because they sit at the close. A buy must fall on a
                // rising bar and sit at its high, and a sell on a falling bar at its low.
                foreach (AxStockChartX.ChartSymbol mark in chart.Symbols.Where(s => s.Type != STOCKCHARTXLib.SymbolType.soExitSymbolObject))
                {
                    bool open = mark.Type == STOCKCHARTXLib.SymbolType.soBuySymbolObject;
                    double o = chart.GetValue("EURUSD开盘价", mark.Record), c = chart.GetValue("EURUSD收盘价", mark.Record);
                    Assert.True(open ? c > o : c < o);
                    Assert.Equal(chart.GetValue(open ? "EURUSD最高价" : "EURUSD最低价", mark.Record), mark.Value);
                }

                Field<Button>(page, "aboutButton").PerformClick();
                Assert.Equal(new[] { "1932576429" }, Ui.Messages);
            }
        });
    }

    [Fact]
    public void BadInputStopsWithItsMessageBeforeAnyRequest()
    {
        Ui.Run(() =>
        {
            using (HostContext host = Ui.NewHost())
            {
                JulianDateConverter page = Page(host);
                // Read by reflection; it must stay empty to prove that no input error sent a
                // request.
                IList sessions = Field<IList>(Field<AnalysisService>(page, "analysisService"), "sessions");
                Fill(page, "   ", "50", "CLOSE > OPEN", "");
                Field<Button>(page, "runButton").PerformClick();
                Fill(page, "EURUSD", "abc", "CLOSE > OPEN", "");
                Field<Button>(page, "runButton").PerformClick();
                // Answers No to the "show help?" question that comes with a rule error.
                Ui.Answer = DialogResult.No;
                Fill(page, "EURUSD", "50", "CLOSE > OPEN", "CLOSE >");
                Field<Button>(page, "runButton").PerformClick();
                // Lets queued window messages run before the counts are checked.
                Application.DoEvents();

                // Each bad input stops with its own message: a blank symbol, a bar count that is
                // not a number, and a broken exit rule, which the message names as sub-chart 2.
                Assert.Equal(new[] { "请输入品种", "推算长度有错误", "副图2公式中有错误第1行无法识别: CLOSE >,是否显示帮助信息?" }, Ui.Messages);
                // The tab of the faulty rule, index 2, is brought to the front.
                Assert.Equal(2, Field<TabControl>(page, "ruleTabs").SelectedIndex);
                Assert.Empty(sessions);
                // Still four documents, so no chart was opened.
                Assert.Equal(4, host.DockManager.DocumentManager.Documents.Length);
                Assert.True(Unlocked(page));
            }
        });
    }

    [Fact]
    public void FirstAndLastBarsAreLeftOutAndEachSignalIsDrawn()
    {
        Ui.Run(() =>
        {
            using (HostContext host = Ui.NewHost())
            {
                JulianDateConverter page = Page(host);
                // This test does not click run: it builds the session from hand-made bars and
                // calls FinalLoadIndicator directly.
                Fill(page, "EURUSD", "5", "CLOSE > OPEN", "CLOSE < OPEN");
                // Bars 0 and 4 would open earlier and close the last long; records get whole seconds.
                DateTime t = new DateTime(2024, 3, 5, 10, 0, 0, 250);
                // Each row is open, high, low, close. Bar 1 rises (1→2), bar 2 falls (2→1.5) and
                // bar 3 rises (1→4 high, close 3). Bars 0 and 4 are dropped.
                double[][] ohlc = { new[] { 1, 2, 0.5, 1.5 }, new[] { 1, 3, 0.5, 2 }, new[] { 2, 2.5, 1, 1.5 }, new[] { 1, 4, 0.8, 3 }, new[] { 3, 3, 1, 1.0 } };
                List<BarAggregator.Bar> bars = ohlc.Select((v, i) => new BarAggregator.Bar { Time = t.AddHours(i), Open = v[0], High = v[1], Low = v[2], Close = v[3], Volume = 100 }).ToList();
                TradeSession session = new TradeSession(host, "EURUSD", bars);
                // Locks the page as a submit would, so the Unlocked check later proves that
                // FinalLoadIndicator released it.
                Call(page, "EnableControls", false);
                Call(page, "FinalLoadIndicator", session, "EURUSD");

                AxStockChartX chart = session.StockChart;
                // Five bars without the first and the last leave three records.
                Assert.Equal(3, chart.RecordCount);
                // Bar 1 opens a long at its close 2, bar 2 closes it at 1.5, bar 3 opens another
                // at 3, and the end of the data closes everything at 3. That makes two trades.
                Assert.Equal(new[]
                {
                    "回测报告", "交易次数: 2", "净收益: -0.504",
                    "2024-03-05 11:00:00,1 开多,2", "2024-03-05 12:00:00,0 平多,1.5",
                    "2024-03-05 13:00:00,1 开多,3", "2024-03-05 13:00:00,2 全平,3",
                }, Items(page));
                // A buy sits at the bar's high (3, then 4), a sell at the low (1), and the final
                // exit at the close (3).
                Assert.Equal(new[] { "soBuySymbolObject@1=3", "soSellSymbolObject@2=1", "soBuySymbolObject@3=4", "soExitSymbolObject@3=3" }, Marks(chart));
                Assert.True(Unlocked(page));

                // Fewer than 3 bars: nothing is charted or listed, but the chart is shown and the page unlocked.
                TradeSession small = new TradeSession(host, "GBPUSD", bars.Take(2).ToList());
                Call(page, "EnableControls", false);
                Call(page, "FinalLoadIndicator", small, "GBPUSD");
                Assert.DoesNotContain("GBPUSD收盘价", small.StockChart.SeriesPanels.Keys);
                Assert.Empty(small.StockChart.Symbols);
                // The list keeps the seven lines of the run before it, because a two-bar session
                // adds nothing.
                Assert.Equal(7, Items(page).Length);
                Assert.Same(small.StockChart, host.DockManager.DocumentManager.Documents.Last().Client);
                Assert.True(Unlocked(page));

                // A session without bars leaves its pending count as it was.
                TradeSession none = new TradeSession(host, "USDJPY", new List<BarAggregator.Bar>());
                Call(page, "FinalLoadIndicator", none, "USDJPY");
                // Neither session's pending count drops below zero.
                Assert.Equal(new[] { 0, 0 }, new[] { small.PendingCount, none.PendingCount });
            }
        });
    }

    [Fact]
    public void ParseToJulianReadsTheEngineTimeTextBackUnderAnyCulture()
    {
        Ui.Run(() =>
        {
            // The culture is saved here and restored in finally, so that the cultures set in the
            // loop do not leak into other tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (JulianDateConverter page = new JulianDateConverter(null, null))
            {
                try
                {
                    TradeScriptLib.ScriptOutput engine = new TradeScriptLib.ScriptOutput();
                    // A leap-day time two seconds before midnight, turned into a Julian number by
                    // the engine itself.
                    double jdate = engine.ToJulianDate(2024, 2, 29, 23, 59, 58, 0);
                    engine.AppendRecord(jdate, 1, 1, 1, 1, 1);
                    string text = engine.GetScriptOutput("").Split(new[] { "\r\n" }, StringSplitOptions.None)[1].Split(',')[0];
                    Assert.Equal("2024-02-29 23:59:58", text);
                    // By default th-TH uses the Thai Buddhist calendar and ar-SA the Um Al Qura
                    // calendar, so parsing under these cultures with their calendars would give
                    // other years. The result must match to 7 decimal places.
                    foreach (string name in new[] { "en-US", "th-TH", "ar-SA" })
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
                        Assert.Equal(jdate, (double)Call(page, "ParseToJulian", text), 7);
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        });
    }

    [Fact]
    public void EngineErrorShowsItsBoxAndUnlocksThePage()
    {
        Ui.Run(() =>
        {
            // The page is built with no host, so only its own engine objects and controls take
            // part.
            using (JulianDateConverter page = new JulianDateConverter(null, null))
            {
                Ui.Answer = DialogResult.No;
                Call(page, "EnableControls", false);
                // A broken graphic script makes the engine raise its error box. The page must
                // unlock even though no run finished.
                Field<TradeScriptLib.ScriptOutput>(page, "scriptOutput").GetScriptOutput("CLOSE >");
                Assert.True(Unlocked(page));
                Call(page, "EnableControls", false);
                // An entry rule of just "OPEN" fails the same way in the backtest engine.
                Field<TradeScriptLib.Backtest>(page, "TSBackTest").Backtest("", "", "OPEN", "", 0);
                Assert.True(Unlocked(page));
                Assert.Equal(new[]
                {
                    "抱歉, 图形化公式中有错误第1行无法识别: CLOSE >,是否显示帮助信息?",
                    "抱歉, 图形化公式中有错误第1行无法识别: OPEN,是否显示帮助信息?",
                }, Ui.Messages);
            }
        });
    }
}
