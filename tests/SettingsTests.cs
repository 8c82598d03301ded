/*
 * Tests of the scan settings dialog, driven on the Ui helper's UI thread. Each test writes a
 * temporary symbol file, points the persisted settings at it and opens the form. An OnDialog
 * handler reads and edits the form's private controls and clicks its buttons. The tests then check
 * the list control, the saved settings and the message box texts collected in Ui.Messages.
 * WithSettings puts the scan settings back and saves them, so one test's values do not reach the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using M4.Properties;
using Xunit;
using static Ui;

public class SettingsTests
{
    /// <summary>
    /// Writes the lines to a new temporary file, one line each, and returns its path; the caller
    /// deletes it.
    /// </summary>
    private static string SymbolFile(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, string.Join(Environment.NewLine, lines));
        return path;
    }

    /// <summary>Runs the action on the UI thread with the scan settings restored afterwards.</summary>
    private static void WithSettings(Action action)
    {
        Settings s = Settings.Default;
        // The order here must match the indexes and casts in the finally block below.
        object[] saved = { s.Script, s.Bars, s.Interval, s.Periodicity, s.ScanSymbols };
        try
        {
            Ui.Run(action);
        }
        finally
        {
            s.Script = (string)saved[0];
            s.Bars = (int)saved[1];
            s.Interval = (int)saved[2];
            s.Periodicity = (string)saved[3];
            s.ScanSymbols = (string)saved[4];
            // Saves the restored values, because the first test saves and reloads the settings
            // store.
            s.Save();
        }
    }

    private static void Click(Form form, string button)
    {
        // PerformClick runs the button's Click handler, so OK goes through the same checks as a
        // user's click.
        Field<Button>(form, button).PerformClick();
    }

    [Fact]
    public void SettingsMenuOpensDialogWhoseOkStoresTheScanSettings()
    {
        string file = SymbolFile("EURUSD", "GBPUSD", "USDJPY");
        WithSettings(() =>
        {
            Settings.Default.ScanSymbols = file;
            Settings.Default.Script = "CLOSE > OPEN";
            // With a stored bar count of 0 and an empty periodicity, the dialog is expected to
            // show 250 and the first periodicity item.
            Settings.Default.Bars = 0;
            Settings.Default.Periodicity = "";
            using (HostContext host = Ui.NewHost())
            {
                // The fourth document of the main window must hold the UserDataListControl, or
                // this cast throws.
                UserDataListControl list = (UserDataListControl)host.DockManager.DocumentManager.Documents[3].Client;
                DialogResult result = DialogResult.None;
                // Ui posts this handler once the settings form shows as a modal form, and closes
                // the form after it if it is still open.
                Ui.OnDialog = form =>
                {
                    ComboBox periodicity = Field<ComboBox>(form, "PeriodicityBox");
                    TextBox bars = Field<TextBox>(form, "BarsTextBox");
                    Assert.Equal(new[] { "日线", "5分钟", "60分钟", "1分钟" }, periodicity.Items.Cast<object>().Select(i => i.ToString()));
                    Assert.Equal("日线", periodicity.Text);
                    Assert.Equal("CLOSE > OPEN", Field<TextBox>(form, "ScriptTextBox").Text);
                    Assert.Equal("250", bars.Text);
                    Assert.EndsWith(Environment.NewLine + "3品种", Field<Label>(form, "ScanInfoLabel").Text);

                    // Index 1 is "5分钟", which the later asserts expect to become interval 5 and
                    // the Minutely period.
                    periodicity.SelectedIndex = 1;
                    // Changing the script recomputes the bar count from the largest number inside
                    // parentheses: 20 and 50 give 50.
                    Field<TextBox>(form, "ScriptTextBox").Text = "MA(CLOSE,20) > MA(CLOSE,(50))";
                    Assert.Equal("50", bars.Text);
                    Click(form, "OkButton");
                    // Read before the handler returns, since Ui closes the form afterwards.
                    result = form.DialogResult;
                };
                ToolStripItem item = host.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Settings...");
                // Opens the modal dialog; control returns here only after the handler has run and
                // the form has closed.
                item.PerformClick();

                Assert.Equal(DialogResult.OK, result);
                // No message box opened, so OK accepted 3 symbols, which lies within the 2 to 5000
                // range.
                Assert.Empty(Ui.Messages);
                Assert.Equal(new[] { "EURUSD", "GBPUSD", "USDJPY" }, list.GetScanSymbols());
                Assert.Equal(new object[] { "EURUSD", "GBPUSD", "USDJPY" }, Field<ListBox>(list, "symbolList").Items.Cast<object>());
                Assert.Equal(50, list.GetBars());
                Assert.Equal(5, list.GetInterval());
                Assert.Equal(BarAggregator.BarPeriod.Minutely, Field<BarAggregator.BarPeriod>(list, "periodicity"));
                Assert.Equal("MA(CLOSE,20) > MA(CLOSE,(50))", list.GetScript());
                Assert.Equal(50, Settings.Default.Bars);
                Assert.Equal(5, Settings.Default.Interval);
                Assert.Equal("MA(CLOSE,20) > MA(CLOSE,(50))", Settings.Default.Script);
                Assert.Equal("5分钟", Settings.Default.Periodicity);
                // Symbol as a first start loads it: at its default, not yet in the user's file
                Settings.Default.PropertyValues.Remove("Symbol");
                Settings.Default.PropertyValues.Add(new SettingsPropertyValue(Settings.Default.Properties["Symbol"]));
                Settings.Default.Save(); // as the main window does when it closes; the next start reads it back
                Settings.Default.Reload();
                // Symbol is expected to read back as "EURUSD", the first symbol of the file.
                Assert.Equal(new object[] { "MA(CLOSE,20) > MA(CLOSE,(50))", 50, "5分钟", file, "EURUSD" },
                    new object[] { Settings.Default.Script, Settings.Default.Bars, Settings.Default.Periodicity, Settings.Default.ScanSymbols, Settings.Default.Symbol });
            }
        });
        // Deleted only after WithSettings has restored the setting that pointed at it.
        File.Delete(file);
    }

    [Fact]
    public void BarCountIsTheLargestNumberInsideParentheses()
    {
        Ui.Run(() =>
        {
            using (SettingsForm form = new SettingsForm(new UserDataListControl()))
            {
                TextBox script = Field<TextBox>(form, "ScriptTextBox");
                TextBox bars = Field<TextBox>(form, "BarsTextBox");
                // 20 is inside parentheses and 300 is not, so the count is 20. With no
                // parenthesised number, the count is 0.
                script.Text = "MA(CLOSE,20) > 300";
                Assert.Equal("20", bars.Text);
                script.Text = "CLOSE > 300";
                Assert.Equal("0", bars.Text);
            }
        });
    }

    [Fact]
    public void SymbolFileDropsEmptyOverlongAndRepeatedLinesAndAbortCloses()
    {
        // Expected to keep 3 symbols: empty lines, the 11-character line and repeats are dropped.
        // Repeats are matched without case, so "eurusd" repeats "EURUSD". The 10-character line is
        // kept.
        string file = SymbolFile("EURUSD", "", "GBPUSD", "ABCDEFGHIJK", "eurusd", "ABCDEFGHIJ", "GBPUSD", "");
        WithSettings(() =>
        {
            Settings.Default.ScanSymbols = file;
            // The dialog preselects the periodicity from this stored value.
            Settings.Default.Periodicity = "60分钟";
            UserDataListControl list = new UserDataListControl();
            string label = null, periodicity = null;
            Ui.OnDialog = form =>
            {
                label = Field<Label>(form, "ScanInfoLabel").Text;
                periodicity = Field<ComboBox>(form, "PeriodicityBox").Text;
                Click(form, "AbortButton");
            };
            using (SettingsForm form = new SettingsForm(list))
            {
                Assert.Equal(DialogResult.Abort, form.ShowDialog());
            }
            // The symbols reach the list even though Abort closed the dialog, so loading happens
            // before any button.
            Assert.Equal(new[] { "EURUSD", "GBPUSD", "ABCDEFGHIJ" }, list.GetScanSymbols());
            // The label is the file path, a newline and the symbol count.
            Assert.Equal(file + Environment.NewLine + "3品种", label);
            Assert.Equal("60分钟", periodicity);
        });
        File.Delete(file);
    }

    [Fact]
    public void OkRefusesBadBarCountAndTooFewOrTooManySymbolsAndCancelCloses()
    {
        string one = SymbolFile("EURUSD");
        // 5001 symbols, S0 to S5000, one above the limit.
        string many = SymbolFile(Enumerable.Range(0, 5001).Select(i => "S" + i).ToArray());
        WithSettings(() =>
        {
            Settings.Default.ScanSymbols = one;
            // After Cancel, this stored value must stay 7 and the list's count 0, since no OK
            // succeeded.
            Settings.Default.Bars = 7;
            UserDataListControl list = new UserDataListControl();
            List<bool> stillOpen = new List<bool>();
            Ui.OnDialog = form =>
            {
                // A negative count and a count above int's range both get the same refusal.
                foreach (string bad in new[] { "-1", "3000000000" })
                {
                    Field<TextBox>(form, "BarsTextBox").Text = bad;
                    Click(form, "OkButton");
                    // Still visible means OK refused and kept the dialog open.
                    stillOpen.Add(form.Visible);
                }
                // A valid count now, but the file holds one symbol, fewer than 2.
                Field<TextBox>(form, "BarsTextBox").Text = "10";
                Click(form, "OkButton");
                stillOpen.Add(form.Visible);
                // OK is expected to reread the file named by the setting on each click, so the
                // next click sees 5001 symbols.
                Settings.Default.ScanSymbols = many;
                Click(form, "OkButton");
                stillOpen.Add(form.Visible);
                Click(form, "CancelButton");
            };
            using (SettingsForm form = new SettingsForm(list))
            {
                Assert.Equal(DialogResult.Cancel, form.ShowDialog());
            }
            Assert.Equal(new[] { true, true, true, true }, stillOpen);
            Assert.Equal(new[]
            {
                "BAR ID范围参数无效！",
                "BAR ID范围参数无效！",
                "扫描品种数量不能少于 2 要求！\r\n请重新指定！",
                "你指定的扫描品种数量已经超过了 5000 个上限！\r\n请重新指定！",
            }, Ui.Messages);
            Assert.Equal(0, list.GetBars());
            Assert.Equal(7, Settings.Default.Bars);
        });
        File.Delete(one);
        File.Delete(many);
    }
}
