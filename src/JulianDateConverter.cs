/*
 * Runs a trading-script back-test for one symbol and draws its output. The user enters a symbol,
 * periodicity, bar count and four scripts. DoSubmit checks the inputs, validates the scripts,
 * locks the controls and asks AnalysisService for a session. The posted callback,
 * FinalLoadIndicator, feeds the bars to the script and back-test engines, rebuilds the session's
 * chart from the script output and shows it. DrawGraph then lists the back-test report and signals
 * and marks the signals on that chart. The engines' error events and the end of each run unlock
 * the controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;

using Nevron.UI.WinForm.Controls;

#region public sealed partial class JulianDateConverter : UserControl, IAnalysisHost
/// <summary>
/// 高级脚本功能页
/// </summary>
public sealed partial class JulianDateConverter : UserControl, IAnalysisHost
{
    public bool IsInitialized;

    /// <summary>
    /// The session of the last finished request; DrawGraph draws on its chart, so this must be set
    /// before DrawGraph runs.
    /// </summary>
    private TradeSession session;
    private readonly AnalysisService analysisService;
    private readonly HostContext hostContext;
    /// <summary>
    /// Both engines get the same bar records: scriptOutput yields the CSV that rebuilds the chart,
    /// and TSBackTest yields the report and signal text.
    /// </summary>
    private readonly TradeScriptLib.ScriptOutput scriptOutput;
    private readonly TradeScriptLib.Backtest TSBackTest;
    /// <summary>
    /// Numbers in the script output are read with en-US rules, so a '.' decimal parses the same
    /// under any user locale.
    /// </summary>
    private readonly CultureInfo ci = new CultureInfo("en-US");

    private System.ComponentModel.IContainer components;
    internal NButton aboutButton;
    internal Label periodLabel;
    internal NComboBox periodicityCombo;
    internal NTabPage scriptTab;
    internal NTextBox scriptTextBox;
    internal NTabPage entryTab;
    internal NTextBox entryRuleTextBox;
    internal NTextBox exitRuleTextBox;
    internal NTabPage riskTab;
    internal NTextBox riskRuleTextBox;
    internal NTabPage exitTab;
    internal NTabControl ruleTabs;
    internal ImageList tabIcons;
    internal NTextBox barCountTextBox;
    internal ListView resultsList;
    internal ColumnHeader resultColumn;
    internal NGrouper resultsGroup;
    internal NButton runButton;
    internal Label barCountLabel;
    internal System.Windows.Forms.Timer refreshTimer;
    internal Label symbolLabel;
    internal NGrouper inputGroup;
    internal NTextBox symbolTextBox;

    #region public JulianDateConverter()
    public JulianDateConverter(AnalysisService analysisService, HostContext hostContext)
    {
        // The controls must exist before the Enter handlers below are attached to them.
        InitializeComponent();

        scriptOutput = new TradeScriptLib.ScriptOutput();
        TSBackTest = new TradeScriptLib.Backtest();
        this.analysisService = analysisService;
        this.hostContext = hostContext;
        // Both engines report script errors through these events, and the handlers also unlock the
        // controls.
        scriptOutput.ErrorMsg += TSOutput_ErrorMsg;
        TSBackTest.ErrorMsg += TSBackTest_ErrorMsg;
        scriptTextBox.Enter += scriptTextBox_Enter;
        barCountTextBox.Enter += barCountTextBox_Enter;
    }
    #endregion

    void JulianDateConverter_Load(object sender, EventArgs e)
    {
        // Selects the first periodicity item when the page loads.
        periodicityCombo.SelectedIndex = 0;

        IsInitialized = false;
    }

    /// <summary>
    /// Locks or unlocks the inputs, rule tabs and run button together, and switches the button
    /// between its submit and waiting text and colours.
    /// </summary>
    private void EnableControls(bool enable)
    {
        inputGroup.Enabled = enable;
        ruleTabs.Enabled = enable;
        runButton.Enabled = enable;

        if (enable)
        {
            runButton.Text = "提交";
            runButton.Border.BaseColor = Color.Lime;
        }
        else
        {
            runButton.Text = "等待加载";
            runButton.Border.BaseColor = Color.Red;
        }
        runButton.Border.Update();
    }

    /// <summary>
    /// Shows a help box whose caption and text come from the string table.
    /// </summary>
    private void aboutButton_Click(object sender, EventArgs e)
    {
        hostContext.ShowHelp(StringTable.Get(1932576488), StringTable.Get(1932576429));
    }

    /// <summary>
    /// Hooked to Resize: keeps 75 pixels under the rule tabs for the buttons and stretches the
    /// results group to the right edge. At 997 by 602 with the tabs at top 134, the tabs are 393
    /// high, the buttons sit at 537, and the results group is 342 wide and 517 high with a 332-wide
    /// column.
    /// </summary>
    private void UserControl_SizeChanged(object sender, EventArgs e)
    {
        ruleTabs.Height = this.Height - ruleTabs.Top - 75;

        runButton.Top = ruleTabs.Top + ruleTabs.Height + 10;
        aboutButton.Top = ruleTabs.Top + ruleTabs.Height + 10;

        resultsGroup.Width = this.Width - resultsGroup.Left - 8;
        resultsGroup.Height = ruleTabs.Top + ruleTabs.Height - 10;
        resultsList.Columns[0].Width = resultsGroup.Width - 10;
    }

    private static void SelectAllText(TextBoxBase textBox)
    {
        textBox.SelectAll();
    }

    /// <summary>
    /// These host members do nothing: the page takes no live ticks or bars, and its handle is
    /// always IntPtr.Zero.
    /// </summary>
    public System.IntPtr GetNativeHandle() { return System.IntPtr.Zero; }
    public void ReceiveBarData(string symbol, BarAggregator.BarPeriod period, int index, BarAggregator.Bar bar, bool isNewBar) { }
    public void ReceiveTickData(string symbol, DateTime time, double price, long volume) { }

    #region TSOutput error
    /// <summary>
    /// Shows the error, offering the engine's script help when there is any, then unlocks the
    /// controls so the page is not left waiting.
    /// </summary>
    private void TSOutput_ErrorMsg(string msg)
    {
        if (scriptOutput.ScriptHelp != string.Empty)
        {
            if (MessageBox.Show("抱歉, 图形化公式中有错误" + msg + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                == DialogResult.Yes)
            {
                MessageBox.Show(scriptOutput.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        else
        {
            MessageBox.Show("抱歉, 图形化公式中有错误" + msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        this.EnableControls(true);
    }
    #endregion

    #region TSBackTest error
    /// <summary>
    /// Same handling as TSOutput_ErrorMsg, for errors raised by the back-test engine.
    /// </summary>
    private void TSBackTest_ErrorMsg(string msg)
    {
        if (TSBackTest.ScriptHelp != string.Empty)
        {
            if (MessageBox.Show("抱歉, 图形化公式中有错误" + msg + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                == DialogResult.Yes)
            {
                MessageBox.Show(TSBackTest.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        else
        {
            MessageBox.Show("抱歉, 图形化公式中有错误" + msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        this.EnableControls(true);
    }
    #endregion

    private void runButton_Click(object sender, EventArgs e)
    {
        DoSubmit();
    }

    #region private bool CheckInputOK()
    /// <summary>
    /// Checks the symbol, periodicity and bar count in that order, focusing and reporting the first
    /// bad field.
    /// </summary>
    private bool CheckInputOK()
    {
        // The trimmed text is written back, so the symbol sent with the request has no surrounding
        // spaces.
        this.symbolTextBox.Text = this.symbolTextBox.Text.Trim();
        // 检查是否输入Symbol
        if (symbolTextBox.Text == string.Empty)
        {
            symbolTextBox.Focus();
            MessageBox.Show("请输入品种", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            return false;
        }
        // 检查是否选择分析周期
        if (periodicityCombo.Text == string.Empty)
        {
            periodicityCombo.Focus();
            MessageBox.Show("请选择分析周期", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            return false;
        }
        // 检查推算长度是否输入
        uint calcLength;
        // uint.TryParse rejects negative or non-numeric text, and a count above int.MaxValue is
        // refused too; the same text is converted to int when the request is built.
        if (!uint.TryParse(barCountTextBox.Text, out calcLength) || calcLength > int.MaxValue)
        {
            // The text is selected before focusing, so the user can retype the count at once.
            barCountTextBox.SelectAll();
            barCountTextBox.Focus();
            MessageBox.Show("推算长度有错误", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            return false;
        }

        return true;
    }
    #endregion

    #region private bool CheckFormulaOK()
    private bool CheckFormulaOK()
    {
        string result;

        // One validator checks the four scripts in turn; the first script with an error stops the
        // check, selects its tab and reports it.
        TradeScriptLib.ValidateClass objValidate = new TradeScriptLib.ValidateClass();
        objValidate.License = "YOUR_TRADESCRIPT_LICENSE_KEY";

        // A null or empty result means the script is valid; otherwise the result is the error
        // text, shown without its 错误: prefix.
        result = objValidate.Validate(scriptTextBox.Text);
        if (!string.IsNullOrEmpty(result))
        {
            #region
            // Tab indices 0 to 3 follow the order in which InitializeComponent adds the tabs:
            // script, entry, exit, risk.
            ruleTabs.SelectedIndex = 0;

            if (objValidate.ScriptHelp != string.Empty)
            {
                if (MessageBox.Show("公式中有错误" + result.Replace("错误:", string.Empty) + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                    == DialogResult.Yes)
                {
                    MessageBox.Show(objValidate.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("公式中有错误" + result.Replace("错误:", string.Empty), "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return false;
            #endregion
        }
        // Same check for the entry rules, on tab 1.
        result = objValidate.Validate(entryRuleTextBox.Text);
        if (!string.IsNullOrEmpty(result))
        {
            #region
            ruleTabs.SelectedIndex = 1;

            if (objValidate.ScriptHelp != string.Empty)
            {
                if (MessageBox.Show("副图1公式中有错误" + result.Replace("错误:", string.Empty) + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                    == DialogResult.Yes)
                {
                    MessageBox.Show(objValidate.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("副图1公式中有错误" + result.Replace("错误:", string.Empty), "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return false;
            #endregion
        }
        // Same check for the exit rules, on tab 2.
        result = objValidate.Validate(exitRuleTextBox.Text);
        if (!string.IsNullOrEmpty(result))
        {
            #region
            ruleTabs.SelectedIndex = 2;

            if (objValidate.ScriptHelp != string.Empty)
            {
                if (MessageBox.Show("副图2公式中有错误" + result.Replace("错误:", string.Empty) + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                    == DialogResult.Yes)
                {
                    MessageBox.Show(objValidate.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("副图2公式中有错误" + result.Replace("错误:", string.Empty), "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return false;
            #endregion
        }
        // Same check for the risk rules, on tab 3.
        result = objValidate.Validate(riskRuleTextBox.Text);
        if (!string.IsNullOrEmpty(result))
        {
            #region
            ruleTabs.SelectedIndex = 3;

            if (objValidate.ScriptHelp != string.Empty)
            {
                if (MessageBox.Show("副图3公式中有错误" + result.Replace("错误:", string.Empty) + ",是否显示帮助信息?", "错误", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                    == DialogResult.Yes)
                {
                    MessageBox.Show(objValidate.ScriptHelp, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("副图3公式中有错误" + result.Replace("错误:", string.Empty), "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return false;
            #endregion
        }

        return true;
    }
    #endregion

    #region private void DoSubmit()
    private void DoSubmit()
    {
        // Records are cleared before any check, so a run that stops at validation leaves both
        // engines empty.
        this.scriptOutput.ClearRecords();
        this.TSBackTest.ClearRecords();

        // 检查界面输入是否完整
        if (!this.CheckInputOK()) return;
        // 检查各输入框公式是否正确
        if (!this.CheckFormulaOK()) return;

        // This return comes before the controls are locked, so the page stays usable.
        if (this.analysisService == null) return;

        runButton.Text = "等待加载";
        runButton.Border.BaseColor = Color.Red;
        // The controls stay locked until FinalLoadIndicator or an engine error unlocks them.
        this.EnableControls(false);
        runButton.Border.Update();

        // 计算分析周期
        BarAggregator.BarPeriod barPeriod = BarAggregator.BarPeriod.Minutely;
        int iLength = 1;
        // With no selection, or when the item's Tag is not a HistoryPeriodicity, the run uses
        // one-minute bars; a FiveMinutes tag gives Minutely with interval 5.
        if (periodicityCombo.SelectedIndex != -1)
        {
            if ((periodicityCombo.Items[periodicityCombo.SelectedIndex].Tag != null)
                && (periodicityCombo.Items[periodicityCombo.SelectedIndex].Tag is HistoryPeriodicity))
            {
                HistoryPeriodicity period = (HistoryPeriodicity)periodicityCombo.Items[periodicityCombo.SelectedIndex].Tag;
                barPeriod = EnumDescriptions.ToBarPeriod(period);
                iLength = EnumDescriptions.GetInterval(period);
            }
        }

        runButton.Enabled = false;

        AnalysisRequest request = new AnalysisRequest
        {
            Periodicity = barPeriod,
            Symbol = this.symbolTextBox.Text,
            Interval = iLength,
            BarCount = Convert.ToInt32(this.barCountTextBox.Text),
        };

        // The lambda captures request, so the symbol passed on is the one submitted, even if the
        // text box changes before the posted callback runs.
        analysisService.RequestSession(request, tradeSession => FinalLoadIndicator(tradeSession, request.Symbol));
    }
    #endregion

    #region private void FinalLoadIndicator(TradeSession tradeSession, string symbol)
    /// <summary>
    /// Runs on the UI thread after DoSubmit has returned. With at least one bar, it marks the
    /// session loaded and counts it as pending until the end. With at least three bars, it loads
    /// the engines and runs the back-test, and rebuilds the chart from the script output only when
    /// the back-test returns text. Then the session is shown, the controls are unlocked, and the
    /// back-test text is drawn.
    /// </summary>
    private void FinalLoadIndicator(TradeSession tradeSession, string symbol)
    {
        #region define
        AxSTOCKCHARTXLib.AxStockChartX tmpStockChartX;
        BarAggregator.Bar[] bars;
        int iPanelIndex;
        string[] resultStr;
        // btStr starts empty; the end of the method uses that to tell whether a back-test returned
        // text.
        string btStr = string.Empty;
        #endregion

        this.session = tradeSession;

        if (this.session != null)
        {
            bars = this.session.GetBars();
            if (bars.Length >= 1)
            {
                // Undone at the end of the method under the same condition, so PendingCount is
                // raised only while the run is in progress.
                this.session.PendingCount++;
                this.session.IsLoading = false;

                this.runButton.Enabled = true;

                if (bars.Length >= 3)
                {
                    #region
                    // Clearing again drops any records of an earlier run before the bars are
                    // appended.
                    this.scriptOutput.ClearRecords();
                    this.TSBackTest.ClearRecords();

                    #region Loading Data
                    for (int j = 1; j < bars.Length - 1; j++)
                    {
                        var dt = bars[j].Time;

                        // Milliseconds are passed as 0, so bars within the same second share a
                        // Julian date.
                        double jDate = this.scriptOutput.ToJulianDate(
                            dt.Year, dt.Month, dt.Day,
                            dt.Hour, dt.Minute, dt.Second,
                            0);
                        // Volume is truncated to int for both engines.
                        this.scriptOutput.AppendRecord(jDate, bars[j].Open,
                            bars[j].High, bars[j].Low,
                            bars[j].Close, (int)bars[j].Volume);
                        this.TSBackTest.AppendRecord(jDate, bars[j].Open,
                        bars[j].High, bars[j].Low,
                        bars[j].Close, (int)bars[j].Volume);
                    }
                    #endregion

                    #region 回测
                    // The four texts go in the order script, entry, exit, risk; an empty result
                    // skips both the chart rebuild and DrawGraph.
                    btStr = this.TSBackTest.Backtest(
                        this.scriptTextBox.Text,
                        this.entryRuleTextBox.Text,
                        this.exitRuleTextBox.Text,
                        this.riskRuleTextBox.Text,
                        0.001);
                    if (!string.IsNullOrEmpty(btStr))
                    {
                        // The four scripts are joined with newlines into one script for the output
                        // engine.
                        string result = this.scriptOutput.GetScriptOutput(
                        this.scriptTextBox.Text + "\n" + this.entryRuleTextBox.Text
                        + "\n" + this.exitRuleTextBox.Text + "\n" + this.riskRuleTextBox.Text);
                        if (!string.IsNullOrEmpty(result))
                        {
                            #region Get data from Script

                            resultStr = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            // 解析语句
                            string[] arySubCharts = SeperateCsv(resultStr[0]);

                            // 0 : nothing
                            // 1 : symbol + open
                            // 2 : symbol + high
                            // 3 : symbol + low
                            // 4 : symbol + close
                            // 5 : symbol + vol
                            // 6~10 : indicator

                            // area 0
                            tmpStockChartX = this.session.StockChart;
                            // The chart that TradeSession filled is cleared and rebuilt here; its
                            // Symbol is reset, because DrawGraph builds series names from the
                            // chart's Symbol.
                            tmpStockChartX.RemoveAllSeries();
                            tmpStockChartX.Symbol = symbol;
                            tmpStockChartX.AddChartPanel();
                            // DrawGraph reads bar prices by Symbol plus the high and low suffixes
                            // used here, so these names must stay the same as its lookups.
                            tmpStockChartX.AddSeries(symbol + "开盘价",
                                STOCKCHARTXLib.SeriesType.stStockBarChart, 0);
                            tmpStockChartX.AddSeries(symbol + "最高价",
                                STOCKCHARTXLib.SeriesType.stStockBarChart, 0);
                            tmpStockChartX.AddSeries(symbol + "最低价",
                                STOCKCHARTXLib.SeriesType.stStockBarChart, 0);
                            tmpStockChartX.AddSeries(symbol + "收盘价",
                                STOCKCHARTXLib.SeriesType.stStockBarChart, 0);
                            tmpStockChartX.set_SeriesColor(symbol + "收盘价",
                                ColorTranslator.ToOle(Color.Black));

                            // area 1
                            bool hasVolume = (bars[0].Volume != -987654321.0);

                            // Volume gets its own panel only when the first bar's volume differs
                            // from the constant that also replaces early zero indicator values
                            // below.
                            if (hasVolume)
                            {
                                tmpStockChartX.AddChartPanel();
                                tmpStockChartX.AddSeries(symbol + "成交量", STOCKCHARTXLib.SeriesType.stVolumeChart, 1);
                                tmpStockChartX.set_SeriesColor(symbol + "成交量", ColorTranslator.ToOle(Color.Blue));
                                tmpStockChartX.set_SeriesWeight(symbol + "成交量", 3);
                                tmpStockChartX.VolumePostfixLetter = "手";
                            }

                            int i;
                            // Each column from 6 on gets a new panel and a line series named by
                            // its header field; columns 6 to 10 are coloured blue, red, green,
                            // orange and purple, and any later column blue.
                            for (i = 6; i < arySubCharts.Length; i++)
                            {
                                // area i
                                iPanelIndex = tmpStockChartX.AddChartPanel();
                                tmpStockChartX.AddSeries(arySubCharts[i], STOCKCHARTXLib.SeriesType.stLineChart, iPanelIndex);
                                switch (i)
                                {
                                    case 6: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Blue)); break;
                                    case 7: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Red)); break;
                                    case 8: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Green)); break;
                                    case 9: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Orange)); break;
                                    case 10: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Purple)); break;
                                    default: tmpStockChartX.set_SeriesColor(arySubCharts[i], ColorTranslator.ToOle(Color.Blue)); break;
                                }
                            }
                            #endregion

                            #region 加载数据
                            int row;
                            // Row 0 is the header, so data starts at row 1.
                            for (row = 1; row < resultStr.Length; row++)
                            {
                                string utc_value;
                                double dataValue;
                                string[] subData;
                                #region 加载行
                                char[] charSeparators = { ',' };

                                // Data rows are split on every comma; column 0 is the time, read
                                // by ParseToJulian with the invariant culture.
                                subData = resultStr[row].Split(charSeparators);

                                utc_value = subData[0];
                                // get jdate
                                double jDate = ParseToJulian(utc_value);

                                #endregion

                                #region append value
                                tmpStockChartX.AppendValue(symbol + "开盘价", jDate, Convert.ToDouble(subData[1], ci));
                                tmpStockChartX.AppendValue(symbol + "最高价", jDate, Convert.ToDouble(subData[2], ci));
                                tmpStockChartX.AppendValue(symbol + "最低价", jDate, Convert.ToDouble(subData[3], ci));
                                tmpStockChartX.AppendValue(symbol + "收盘价", jDate, Convert.ToDouble(subData[4], ci));
                                if (hasVolume)
                                {
                                    // Volume is shown in millions: 2,500,000 becomes 2.5.
                                    tmpStockChartX.AppendValue(symbol + "成交量", jDate, Convert.ToDouble(subData[5], ci) / 1000000);
                                }
                                // indicater
                                for (i = 6; i < subData.Length; i++)
                                {
                                    dataValue = Convert.ToDouble(subData[i], ci);
                                    // A zero in the first fifth of the line count is replaced by
                                    // the constant; with a header and 100 rows the limit is 20.2,
                                    // so rows 1 to 20 qualify.
                                    if ((dataValue == 0) && (row < resultStr.Length * 0.2))
                                    {
                                        dataValue = -987654321.0;
                                    }
                                    tmpStockChartX.AppendValue(arySubCharts[i], jDate, dataValue);
                                }
                                #endregion
                            }
                            #endregion

                            #region Paint

                            // Redraws the chart once all values are appended.
                            tmpStockChartX.Update();
                            #endregion
                        }
                    }
                    #endregion
                    #endregion
                }
            }
        }

        if (this.session != null)
        {
            // The session is shown even when no chart was rebuilt; Show adds the document only
            // once.
            this.session.Show();
        }

        runButton.Text = "提交";
        runButton.Border.BaseColor = Color.Lime;
        this.EnableControls(true);
        runButton.Border.Update();

        if (this.session != null && this.session.GetBars().Length >= 1)
        {
            // Undoes the increment made at the start, under the same bar-count condition.
            this.session.PendingCount--;
        }

        if (btStr != string.Empty)
        {
            // btStr is empty unless the back-test ran and returned text, so DrawGraph is skipped
            // for sessions with fewer than three bars.
            DrawGraph(btStr);
        }
    }
    #endregion

    #region private void DrawGraph(string script)
    /// <summary>
    /// Expects the back-test text as report lines, then a ###GRAPH### marker, then signal lines.
    /// </summary>
    private void DrawGraph(string script)
    {
        if (string.IsNullOrEmpty(script))
        {
            MessageBox.Show("无绘图信息");
            return;
        }

        #region define
        int index;
        AxSTOCKCHARTXLib.AxStockChartX tmpStockChartX;
        #endregion

        // parse script
        index = script.IndexOf("###GRAPH###");
        tmpStockChartX = this.session.StockChart;
        // A marker at position 0 is handled like a missing one: nothing is listed, and only the
        // repaint below runs.
        if (index > 0)
        {
            // index + 11 skips the 11-character marker; the report part ends at index - 1, which
            // drops the character just before the marker.
            string[] signalLines = script.Substring(index + 10 + 1).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] reportLines = script.Substring(0, index - 1).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            resultsList.Items.Clear();
            // The list is cleared first, so each run replaces the last, and the first report line
            // loses its ###TITLE### marker.
            resultsList.Items.Add(reportLines[0].Replace("###TITLE###", string.Empty));
            for (int i = 1; i < reportLines.Length; i++)
            {
                resultsList.Items.Add(reportLines[i]);
            }

            // Each line after the marker is "time,action,price". Every line is listed, but only
            // the three exact action texts below place a chart symbol; other actions are listed
            // only.
            for (int i = 0; i < signalLines.Length; i++)
            {
                resultsList.Items.Add(signalLines[i]);
                // parse one line
                string subStr = signalLines[i];
                char[] charSeparators = { ',' };
                string[] subStrArray = subStr.Split(charSeparators);
                // time
                double jDate = ParseToJulian(subStrArray[0]);
                // The price is parsed with the invariant culture so a '.' decimal reads the same
                // under any user locale.
                double price = double.Parse(subStrArray[2], System.Globalization.CultureInfo.InvariantCulture);
                long record;
                switch (subStrArray[1])
                {
                    case "0 平多":
                        // GetRecordByJDate maps the signal time to the chart's record index; this
                        // sell marker sits at that bar's low, and the buy marker below sits at its
                        // high.
                        record = tmpStockChartX.GetRecordByJDate(jDate);

                        var low = tmpStockChartX.GetValue(tmpStockChartX.Symbol + "最低价", (int)record);
                        tmpStockChartX.AddSymbolObject(0, low,
                            (int)record,
                            STOCKCHARTXLib.SymbolType.soSellSymbolObject,
                            "✘平多" + Convert.ToString(record), "✘平多" + Convert.ToString(price));
                        break;
                    case "1 开多":
                        record = tmpStockChartX.GetRecordByJDate(jDate);

                        var high = tmpStockChartX.GetValue(tmpStockChartX.Symbol + "最高价", (int)record);
                        tmpStockChartX.AddSymbolObject(0, high,
                            (int)record,
                            STOCKCHARTXLib.SymbolType.soBuySymbolObject,
                            "▲开多" + Convert.ToString(record), "▲开多" + Convert.ToString(price));
                        break;
                    case "2 全平":
                        record = tmpStockChartX.GetRecordByJDate(jDate);

                        // The exit marker is drawn at the price from the line itself, not at a bar
                        // price.
                        tmpStockChartX.AddSymbolObject(0, price,
                            (int)record,
                            STOCKCHARTXLib.SymbolType.soExitSymbolObject,
                            "▼全平" + Convert.ToString(record), "▼全平" + Convert.ToString(price));
                        break;
                }
            }
        }

        // paint View
        try
        {
            // Exceptions from painting are swallowed, so a failed repaint does not end the run.
            tmpStockChartX.ForcePaint();
        }
        catch (Exception) { }
    }
    #endregion

    #region private static string[] SeperateCsv(string arg)
    /// <summary>
    /// Splits a CSV header on commas outside double quotes, using the quote count's parity to tell
    /// inside from outside, then strips every quote from each field. The first character of arg is
    /// never part of a field: the header "a","b,c" gives a and b,c, while a,b gives an empty first
    /// field and then b.
    /// </summary>
    private static string[] SeperateCsv(string arg)
    {
        int pos1, index;
        int cnt = 0;
        List<string> sl = new List<string>();
        index = 1;
        pos1 = 0;
        while (pos1 < arg.Length)
        {
            if (arg[pos1] == '\"')
                cnt++;
            if ((arg[pos1] == ',') && ((cnt & 1) == 0))
            {
                string subStr = arg.Substring(index, pos1 - index).Trim();
                index = pos1 + 1;
                sl.Add(subStr.Replace("\"", string.Empty));
            }
            pos1++;
        }

        sl.Add(arg.Substring(index, pos1 - index).Trim().Replace("\"", string.Empty));
        return sl.ToArray();
    }
    #endregion

    /// <summary>
    /// Ignored; the page takes no time updates.
    /// </summary>
    public void ReceiveTime(DateTime time)
    {
    }

    /// <summary>
    /// components holds the tab ImageList and the refresh timer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region private void InitializeComponent()
    /// <summary>
    /// Builds the page: the input group with symbol, periodicity and bar count, the four rule tabs,
    /// the results list and the two buttons. It also wires Load and Resize to their handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JulianDateConverter));
        this.aboutButton = new NButton();
        this.periodLabel = new Label();
        this.periodicityCombo = new NComboBox();
        this.scriptTab = new NTabPage();
        this.scriptTextBox = new NTextBox();
        this.entryTab = new NTabPage();
        this.entryRuleTextBox = new NTextBox();
        this.exitRuleTextBox = new NTextBox();
        this.riskTab = new NTabPage();
        this.riskRuleTextBox = new NTextBox();
        this.exitTab = new NTabPage();
        this.ruleTabs = new NTabControl();
        this.tabIcons = new ImageList(this.components);
        this.barCountTextBox = new NTextBox();
        this.resultsList = new ListView();
        this.resultColumn = new ColumnHeader();
        this.resultsGroup = new NGrouper();
        this.runButton = new NButton();
        this.barCountLabel = new Label();
        this.refreshTimer = new System.Windows.Forms.Timer(this.components);
        this.symbolLabel = new Label();
        this.inputGroup = new NGrouper();
        this.symbolTextBox = new NTextBox();
        this.scriptTab.SuspendLayout();
        this.entryTab.SuspendLayout();
        this.riskTab.SuspendLayout();
        this.exitTab.SuspendLayout();
        this.ruleTabs.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.resultsGroup).BeginInit();
        this.resultsGroup.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.inputGroup).BeginInit();
        this.inputGroup.SuspendLayout();
        this.SuspendLayout();
        //
        // aboutButton
        //
        this.aboutButton.Location = new Point(436, 366);
        this.aboutButton.Name = "aboutButton";
        this.aboutButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.aboutButton.Size = new Size(97, 23);
        this.aboutButton.TabIndex = 143;
        this.aboutButton.Text = StringTable.Get(1932576276);
        this.aboutButton.UseVisualStyleBackColor = false;
        this.aboutButton.Click += new EventHandler(this.aboutButton_Click);
        //
        // periodLabel
        //
        this.periodLabel.AutoSize = true;
        this.periodLabel.BackColor = Color.Transparent;
        this.periodLabel.Location = new Point(165, 44);
        this.periodLabel.Name = "periodLabel";
        this.periodLabel.Size = new Size(55, 13);
        this.periodLabel.TabIndex = 108;
        this.periodLabel.Text = StringTable.Get(1932575951);
        //
        // periodicityCombo
        //
        this.periodicityCombo.Items.AddRange(new object[] {
            new NListBoxItem(StringTable.Get(1932575744), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932575767), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932577373), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932575768), -1, false, 0, new Size(0, 0))});
        this.periodicityCombo.ListProperties.ColumnOnLeft = false;
        this.periodicityCombo.Location = new Point(226, 40);
        this.periodicityCombo.Name = "periodicityCombo";
        this.periodicityCombo.Palette.Scheme = ColorScheme.WindowsDefault;
        this.periodicityCombo.Size = new Size(98, 20);
        this.periodicityCombo.TabIndex = 3;
        //
        // scriptTab
        //
        this.scriptTab.Controls.Add(this.scriptTextBox);
        this.scriptTab.ImageIndex = 0;
        this.scriptTab.Location = new Point(4, 29);
        this.scriptTab.Name = "scriptTab";
        this.scriptTab.Size = new Size(623, 185);
        this.scriptTab.TabIndex = 1;
        this.scriptTab.Text = StringTable.Get(1932577687);
        //
        // scriptTextBox
        //
        this.scriptTextBox.Dock = DockStyle.Fill;
        this.scriptTextBox.Location = new Point(0, 0);
        this.scriptTextBox.Multiline = true;
        this.scriptTextBox.Name = "scriptTextBox";
        this.scriptTextBox.Palette.Scheme = ColorScheme.Custom;
        this.scriptTextBox.ScrollBars = ScrollBars.Both;
        this.scriptTextBox.Size = new Size(623, 185);
        this.scriptTextBox.TabIndex = 8;
        //
        // entryTab
        //
        this.entryTab.Controls.Add(this.entryRuleTextBox);
        this.entryTab.ImageIndex = 1;
        this.entryTab.Location = new Point(4, 29);
        this.entryTab.Name = "entryTab";
        this.entryTab.Size = new Size(623, 185);
        this.entryTab.TabIndex = 2;
        this.entryTab.Text = StringTable.Get(1932575814);
        //
        // entryRuleTextBox
        //
        this.entryRuleTextBox.Dock = DockStyle.Fill;
        this.entryRuleTextBox.Location = new Point(0, 0);
        this.entryRuleTextBox.Multiline = true;
        this.entryRuleTextBox.Name = "entryRuleTextBox";
        this.entryRuleTextBox.Palette.Scheme = ColorScheme.Custom;
        this.entryRuleTextBox.ScrollBars = ScrollBars.Both;
        this.entryRuleTextBox.Size = new Size(623, 185);
        this.entryRuleTextBox.TabIndex = 9;
        //
        // exitRuleTextBox
        //
        this.exitRuleTextBox.Dock = DockStyle.Fill;
        this.exitRuleTextBox.Location = new Point(0, 0);
        this.exitRuleTextBox.Multiline = true;
        this.exitRuleTextBox.Name = "exitRuleTextBox";
        this.exitRuleTextBox.Palette.Scheme = ColorScheme.Custom;
        this.exitRuleTextBox.ScrollBars = ScrollBars.Both;
        this.exitRuleTextBox.Size = new Size(623, 185);
        this.exitRuleTextBox.TabIndex = 10;
        //
        // riskTab
        //
        this.riskTab.Controls.Add(this.riskRuleTextBox);
        this.riskTab.ImageIndex = 3;
        this.riskTab.Location = new Point(4, 29);
        this.riskTab.Name = "riskTab";
        this.riskTab.Size = new Size(623, 185);
        this.riskTab.TabIndex = 4;
        this.riskTab.Text = StringTable.Get(1932577641);
        //
        // riskRuleTextBox
        //
        this.riskRuleTextBox.Dock = DockStyle.Fill;
        this.riskRuleTextBox.Location = new Point(0, 0);
        this.riskRuleTextBox.Multiline = true;
        this.riskRuleTextBox.Name = "riskRuleTextBox";
        this.riskRuleTextBox.Palette.Scheme = ColorScheme.Custom;
        this.riskRuleTextBox.ScrollBars = ScrollBars.Both;
        this.riskRuleTextBox.Size = new Size(623, 185);
        this.riskRuleTextBox.TabIndex = 11;
        //
        // exitTab
        //
        this.exitTab.Controls.Add(this.exitRuleTextBox);
        this.exitTab.ImageIndex = 2;
        this.exitTab.Location = new Point(4, 29);
        this.exitTab.Name = "exitTab";
        this.exitTab.Size = new Size(623, 185);
        this.exitTab.TabIndex = 3;
        this.exitTab.Text = StringTable.Get(1932577743);
        //
        // ruleTabs
        //
        this.ruleTabs.Controls.Add(this.scriptTab);
        this.ruleTabs.Controls.Add(this.entryTab);
        this.ruleTabs.Controls.Add(this.exitTab);
        this.ruleTabs.Controls.Add(this.riskTab);
        this.ruleTabs.ImageList = this.tabIcons;
        this.ruleTabs.Location = new Point(9, 134);
        this.ruleTabs.Name = "ruleTabs";
        this.ruleTabs.Padding = new Padding(4, 29, 4, 4);
        this.ruleTabs.Palette.Scheme = ColorScheme.Custom;
        this.ruleTabs.Selectable = true;
        this.ruleTabs.SelectedIndex = 0;
        this.ruleTabs.Size = new Size(631, 218);
        this.ruleTabs.TabIndex = 147;
        //
        // tabIcons
        //
        this.tabIcons.ImageStream = (ImageListStreamer)resources.GetObject(StringTable.Get(1932577560));
        this.tabIcons.TransparentColor = Color.Fuchsia;
        this.tabIcons.Images.SetKeyName(0, string.Empty);
        this.tabIcons.Images.SetKeyName(1, string.Empty);
        this.tabIcons.Images.SetKeyName(2, string.Empty);
        this.tabIcons.Images.SetKeyName(3, string.Empty);
        //
        // barCountTextBox
        //
        this.barCountTextBox.Location = new Point(75, 74);
        this.barCountTextBox.Name = "barCountTextBox";
        this.barCountTextBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.barCountTextBox.Size = new Size(79, 18);
        this.barCountTextBox.TabIndex = 4;
        //
        // resultsList
        //
        this.resultsList.BackColor = Color.FromArgb(250, 250, 251);
        this.resultsList.BorderStyle = BorderStyle.None;
        this.resultsList.Columns.AddRange(new ColumnHeader[] {
            this.resultColumn});
        this.resultsList.Dock = DockStyle.Fill;
        this.resultsList.ForeColor = SystemColors.WindowText;
        this.resultsList.FullRowSelect = true;
        this.resultsList.GridLines = true;
        this.resultsList.HeaderStyle = ColumnHeaderStyle.None;
        this.resultsList.Location = new Point(1, 22);
        this.resultsList.MultiSelect = false;
        this.resultsList.Name = "resultsList";
        this.resultsList.Size = new Size(334, 557);
        this.resultsList.TabIndex = 8;
        this.resultsList.UseCompatibleStateImageBehavior = false;
        this.resultsList.View = View.Details;
        //
        // resultsGroup
        //
        this.resultsGroup.Controls.Add(this.resultsList);
        this.resultsGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.resultsGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.resultsGroup.FooterItem.Visible = false;
        this.resultsGroup.HeaderItem.Text = StringTable.Get(1932582212);
        this.resultsGroup.Location = new Point(647, 9);
        this.resultsGroup.Name = "resultsGroup";
        this.resultsGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.resultsGroup.Size = new Size(341, 585);
        this.resultsGroup.TabIndex = 146;
        this.resultsGroup.Text = StringTable.Get(1932582212);
        //
        // runButton
        //
        this.runButton.Border.BaseColor = Color.LimeGreen;
        this.runButton.Border.Style = Nevron.UI.BorderStyle3D.Raised;
        this.runButton.Location = new Point(543, 366);
        this.runButton.Name = "runButton";
        this.runButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.runButton.Size = new Size(97, 23);
        this.runButton.TabIndex = 144;
        this.runButton.Text = "提交";
        this.runButton.UseVisualStyleBackColor = false;
        this.runButton.Click += new EventHandler(this.runButton_Click);
        //
        // barCountLabel
        //
        this.barCountLabel.AutoSize = true;
        this.barCountLabel.BackColor = Color.Transparent;
        this.barCountLabel.Location = new Point(10, 77);
        this.barCountLabel.Name = "barCountLabel";
        this.barCountLabel.Size = new Size(58, 13);
        this.barCountLabel.TabIndex = 107;
        this.barCountLabel.Text = StringTable.Get(1932575980);
        //
        // refreshTimer
        //
        this.refreshTimer.Interval = 500;
        //
        // symbolLabel
        //
        this.symbolLabel.AutoSize = true;
        this.symbolLabel.BackColor = Color.Transparent;
        this.symbolLabel.Location = new Point(26, 42);
        this.symbolLabel.Name = "symbolLabel";
        this.symbolLabel.Size = new Size(41, 13);
        this.symbolLabel.TabIndex = 106;
        this.symbolLabel.Text = StringTable.Get(1932577105);
        //
        // inputGroup
        //
        this.inputGroup.Controls.Add(this.periodLabel);
        this.inputGroup.Controls.Add(this.periodicityCombo);
        this.inputGroup.Controls.Add(this.barCountLabel);
        this.inputGroup.Controls.Add(this.barCountTextBox);
        this.inputGroup.Controls.Add(this.symbolLabel);
        this.inputGroup.Controls.Add(this.symbolTextBox);
        this.inputGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.inputGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.inputGroup.FooterItem.Visible = false;
        this.inputGroup.HeaderItem.Text = StringTable.Get(1932575840);
        this.inputGroup.Location = new Point(9, 9);
        this.inputGroup.Name = "inputGroup";
        this.inputGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.inputGroup.Size = new Size(338, 119);
        this.inputGroup.TabIndex = 145;
        this.inputGroup.Text = StringTable.Get(1932575840);
        //
        // symbolTextBox
        //
        this.symbolTextBox.Location = new Point(75, 40);
        this.symbolTextBox.Name = "symbolTextBox";
        this.symbolTextBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.symbolTextBox.Size = new Size(79, 18);
        this.symbolTextBox.TabIndex = 0;
        //
        // JulianDateConverter
        //
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.aboutButton);
        this.Controls.Add(this.ruleTabs);
        this.Controls.Add(this.resultsGroup);
        this.Controls.Add(this.runButton);
        this.Controls.Add(this.inputGroup);
        this.Name = "JulianDateConverter";
        this.Size = new Size(997, 602);
        this.Load += new EventHandler(this.JulianDateConverter_Load);
        this.Resize += new EventHandler(this.UserControl_SizeChanged);
        this.scriptTab.ResumeLayout(false);
        this.entryTab.ResumeLayout(false);
        this.riskTab.ResumeLayout(false);
        this.exitTab.ResumeLayout(false);
        this.ruleTabs.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)this.resultsGroup).EndInit();
        this.resultsGroup.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)this.inputGroup).EndInit();
        this.inputGroup.ResumeLayout(false);
        this.inputGroup.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Both Enter handlers select the box's text on focus, so typing replaces it.
    /// </summary>
    private static void scriptTextBox_Enter(object sender, EventArgs e)
    {
        SelectAllText((TextBoxBase)sender);
    }

    private static void barCountTextBox_Enter(object sender, EventArgs e)
    {
        SelectAllText((TextBoxBase)sender);
    }

    /// <summary>
    /// A holder of back-test figures that all start at zero.
    /// </summary>
    public sealed class PerformanceMetrics
    {
        public double TotalReturn = 0d;
        public double MaxDrawdown = 0d;
        public double WinRate = 0d;
        public double ProfitFactor = 0d;
        public double AverageTrade = 0d;
        public long TradeCount = 0L;
    }
}
#endregion
