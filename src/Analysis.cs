/*
 * Turns an analysis request into a TradeSession. RequestSession has the BarAggregator build the
 * bars and register the requesting host for live bar updates. It wraps the bars in a session whose
 * chart holds one series per price field, keeps the session for GetSession, and posts it back to
 * the caller's synchronization context. HistoryPeriodicity and EnumDescriptions map a display
 * choice to the aggregator's period and interval. GetPosition reads a trader's position for a
 * symbol from the order server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using MOMS.Comm.Common;
using Nevron.UI.WinForm.Controls;

/// <summary>A receiver of bar series from the BarAggregator.</summary>
public interface IAnalysisHost
{
    IntPtr GetNativeHandle();
    /// <summary>
    /// Called with the bar's position in its series and isNewBar true when the tick opened that bar
    /// rather than updating it.
    /// </summary>
    void ReceiveBarData(string symbol, BarAggregator.BarPeriod period, int index, BarAggregator.Bar bar, bool isNewBar);
    void ReceiveTickData(string symbol, DateTime time, double price, long volume);
    void ReceiveTime(DateTime time);
}

public sealed class AnalysisRequest
{
    public string Symbol;
    public BarAggregator.BarPeriod Periodicity = BarAggregator.BarPeriod.Minutely;
    /// <summary>
    /// Handed to the aggregator as the series depth, e.g. 5 for FiveMinutes.
    /// </summary>
    public int Interval = 1;
    /// <summary>
    /// Passed as the number of bars to make; zero yields a session with no bars.
    /// </summary>
    public int BarCount;
}

public enum HistoryPeriodicity
{
    /// <summary>
    /// Each Description text is the display name returned by GetDescriptions; a member without one
    /// would be shown by its name.
    /// </summary>
    [Description("日线")]
    Daily,
    [Description("5分钟")]
    FiveMinutes,
    [Description("60分钟")]
    SixtyMinutes,
    [Description("1分钟")]
    OneMinute,
}

public static class EnumDescriptions
{
    /// <summary>Each value of the enum with the text of its Description attribute.</summary>
    public static Dictionary<object, string> GetDescriptions(Type type)
    {
        Dictionary<object, string> descriptions = new Dictionary<object, string>();
        foreach (object value in Enum.GetValues(type))
        {
            // GetField by the value's name finds the member's field, whose Description attribute,
            // if present, supplies the text.
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(type.GetField(value.ToString()), typeof(DescriptionAttribute));
            // Add throws ArgumentException if two members share an underlying value, since
            // Enum.GetValues then yields equal boxed keys.
            descriptions.Add(value, attribute == null ? value.ToString() : attribute.Description);
        }
        return descriptions;
    }

    public static BarAggregator.BarPeriod ToBarPeriod(HistoryPeriodicity periodicity)
    {
        // Only Daily keeps a daily period; the three minute choices become Minutely and differ
        // only by the interval from GetInterval.
        return periodicity == HistoryPeriodicity.Daily ? BarAggregator.BarPeriod.Daily : BarAggregator.BarPeriod.Minutely;
    }

    public static int GetInterval(HistoryPeriodicity periodicity)
    {
        // Daily and OneMinute both fall to the default of 1; with ToBarPeriod, SixtyMinutes gives
        // Minutely with interval 60, not Hourly.
        switch (periodicity)
        {
            case HistoryPeriodicity.FiveMinutes:
                return 5;
            case HistoryPeriodicity.SixtyMinutes:
                return 60;
            default:
                return 1;
        }
    }
}

/// <summary>The bars of one symbol, held on a chart that the main window can show.</summary>
public sealed class TradeSession
{
    private readonly HostContext host;
    private readonly BarAggregator.Bar[] bars;
    private NUIDocument document;
    /// <summary>
    /// GetSession only returns sessions whose ReferenceCount is above zero.
    /// </summary>
    public int PendingCount;
    public bool IsLoading = true;
    public int ReferenceCount;
    public readonly AxSTOCKCHARTXLib.AxStockChartX StockChart = new AxSTOCKCHARTXLib.AxStockChartX();

    public TradeSession(HostContext host, string symbol, List<BarAggregator.Bar> bars)
    {
        this.host = host;
        // The list is copied to an array, so later changes to the caller's list do not reach
        // GetBars.
        this.bars = bars.ToArray();
        StockChart.Symbol = symbol;
        // The five series names are the symbol plus five table texts, in the order open, high,
        // low, close, volume that the appends below rely on.
        string[] names =
        {
            symbol + StringTable.Get(1932575199), symbol + StringTable.Get(1932575203), symbol + StringTable.Get(1932575223),
            symbol + StringTable.Get(1932575176), symbol + StringTable.Get(1932575224)
        };
        foreach (string name in names)
        {
            StockChart.AddSeries(name, STOCKCHARTXLib.SeriesType.stStockBarChart, 0);
        }
        foreach (BarAggregator.Bar bar in bars)
        {
            // Adding 2415018.5 moves the OLE Automation day count onto the Julian date scale; a
            // bar at OADate 40000.25 gets 2455018.75.
            double jdate = bar.Time.ToOADate() + 2415018.5;
            StockChart.AppendValue(names[0], jdate, bar.Open);
            StockChart.AppendValue(names[1], jdate, bar.High);
            StockChart.AppendValue(names[2], jdate, bar.Low);
            StockChart.AppendValue(names[3], jdate, bar.Close);
            StockChart.AppendValue(names[4], jdate, bar.Volume);
        }
    }

    public AxSTOCKCHARTXLib.AxStockChartX Data
    {
        get { return StockChart; }
    }

    public BarAggregator.Bar[] GetBars()
    {
        return bars;
    }

    /// <summary>Shows the chart as a document of the main window, once.</summary>
    public void Show()
    {
        // The document is created and added to the dock manager on the first call only; later
        // calls do nothing.
        if (document == null)
        {
            document = new NUIDocument(StockChart.Symbol, StockChart);
            host.DockManager.DocumentManager.AddDocument(document);
        }
    }
}

/// <summary>Makes trade sessions from the bar store and asks the server for positions.</summary>
public sealed class AnalysisService
{
    public sealed class Position
    {
        public double Amount;
    }

    private readonly HostContext host;
    private readonly List<TradeSession> sessions = new List<TradeSession>();
    public readonly BarAggregator Aggregator = new BarAggregator();

    public AnalysisService(HostContext host)
    {
        this.host = host;
    }

    public bool IsActive
    {
        // True until the aggregator control has been disposed.
        get { return !Aggregator.IsDisposed; }
    }

    public Position GetPosition(string symbol)
    {
        // Both the trader id and the converted symbol are escaped, so characters such as & or
        // spaces cannot break the query.
        string query = "position?trader=" + Uri.EscapeDataString(host.TraderId) + "&symbol=" + Uri.EscapeDataString(AppHelper.ToMomsSymbol(symbol));
        // The reply must be a number in invariant format, e.g. "12.5"; other text makes
        // double.Parse throw FormatException.
        return new Position { Amount = double.Parse(new RequestSender().Send(query), CultureInfo.InvariantCulture) };
    }

    /// <summary>An open session of the request's symbol, else null.</summary>
    public TradeSession GetSession(AnalysisRequest request)
    {
        // LastOrDefault picks the most recently added match; this class only ever adds to the
        // list.
        return sessions.LastOrDefault(s => s.StockChart.Symbol == request.Symbol && s.ReferenceCount > 0);
    }

    /// <summary>Makes the session's bars and hands it to the callback on this thread after the call returns.</summary>
    public void RequestSession(AnalysisRequest request, Action<TradeSession> callback)
    {
        // The host is the callback's target only when that object implements IAnalysisHost;
        // otherwise null is passed and no live series is registered.
        List<BarAggregator.Bar> bars = Aggregator.GenerateSampleBars(request.Symbol, callback.Target as IAnalysisHost, request.Periodicity, request.Interval, request.BarCount);
        TradeSession session = new TradeSession(host, request.Symbol, bars);
        sessions.Add(session);
        // Post queues the callback, so it runs after this method returns, on the context's thread;
        // SynchronizationContext.Current must be set, as on a WinForms UI thread, or this line
        // throws NullReferenceException.
        SynchronizationContext.Current.Post(state => callback(session), null);
    }

    public void Release(string symbol, IAnalysisHost host)
    {
        // Removes every series of the symbol whose host reports the same native handle as this
        // one.
        Aggregator.UnregisterSeries(symbol, host);
    }
}
