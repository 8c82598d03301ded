/*
 * Keeps the scan settings in fields with getters and setters and shows the scan symbols in a list
 * box that fills the control. Only SetScanSymbols refills the list box. It keeps the caller's list
 * object itself, so later changes to that list show in GetScanSymbols but not on screen.
 */
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>Lists the scan symbols and holds the scan settings that SettingsForm edits.</summary>
public sealed class UserDataListControl : UserControl
{
    private readonly ListBox symbolList = new ListBox();
    private List<string> scanSymbols = new List<string>();
    private int bars;
    private BarAggregator.BarPeriod periodicity = BarAggregator.BarPeriod.Minutely;
    private int interval = 1;
    private string script = string.Empty;

    public UserDataListControl()
    {
        symbolList.Dock = DockStyle.Fill;
        Controls.Add(symbolList);
    }

    public List<string> GetScanSymbols()
    {
        return scanSymbols;
    }

    public void SetScanSymbols(List<string> symbols)
    {
        scanSymbols = symbols;
        symbolList.Items.Clear();
        // Clearing first keeps entries from piling up across calls; a null list throws here.
        symbolList.Items.AddRange(symbols.ToArray());
    }

    public int GetBars()
    {
        return bars;
    }

    public void SetBars(int value)
    {
        bars = value;
    }

    public void SetPeriodicity(BarAggregator.BarPeriod value)
    {
        periodicity = value;
    }

    public int GetInterval()
    {
        return interval;
    }

    public void SetInterval(int value)
    {
        interval = value;
    }

    public string GetScript()
    {
        return script;
    }

    public void SetScript(string value)
    {
        script = value;
    }
}
