/*
 * Keeps the live bar series that hosts subscribe to and builds those series from ticks.
 * RegisterSeries adds a subscription. The tick path keeps the last value and tick count per symbol
 * in lastValues and tickStates, starts or extends the last bar of each matching subscription, and
 * calls back that subscription's host. RaiseDueSamples replays each symbol's last value on a
 * timer, so bars keep forming without new ticks. The time helpers truncate and offset times by
 * period.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using MOMS.Comm.Common;

public partial class BarAggregator : UserControl
{
	public sealed class Bar
	{
		public DateTime Time;
		public double Open;
		public double High;
		public double Low;
		public double Close;
		public double Volume;
		public Bar()
		{
		}
		/// <summary>
		/// Price arguments are float and are widened to the double fields, so they carry only float
		/// precision.
		/// </summary>
		public Bar(DateTime time, float open, float high, float low, float close, double volume)
		{
			Time = time;
			Open = open;
			High = high;
			Low = low;
			Close = close;
			Volume = volume;
		}
		public override string ToString()
		{
			return string.Format("DateTime:{0}, Open:{1},Close:{2},Low:{3},High:{4},Volumn:{5}", Time, Open, Close, Low, High, Volume);
		}
	}
	public sealed class BarUpdate
	{
		public string Symbol;
		public BarPeriod Period;
		public long Ticks;
		public Bar previousBar;
		public Bar Bar;
		public DateTime Time;
	}
	public enum BarPeriod
	{
		/// <summary>
		/// Numbering starts at 1, so default(BarPeriod), which is 0, names no period; TruncateTime
		/// and OffsetTime handle only Secondly to Daily.
		/// </summary>
		Secondly = 1,
		Minutely,
		Hourly,
		Daily,
		Weekly,
		Monthly,
		Yearly
	}

	internal sealed class LastValueState
	{
		internal string Symbol;
		internal double Value;
		internal long Ticks;
		internal bool IsInitialized = false;

		public LastValueState(string symbol, double value, long ticks, bool isInitialized)
		{
			this.Symbol = symbol;
			this.Value = value;
			this.Ticks = ticks;
			this.IsInitialized = isInitialized;
		}
	}
	private sealed class TickState
	{
		public string Symbol;
		public long LastTicks;
		public long Delta;
	}


	/// <summary>
	/// Set to the time of the last tick that was not dropped as unchanged.
	/// </summary>
	public DateTime LastTime;
	private IContainer components = null;


	/// <summary>
	/// One entry per symbol with its last value and tick count, found by linear search.
	/// </summary>
	private readonly List<LastValueState> lastValues = new List<LastValueState>();
	private readonly List<BarSubscription> series = new List<BarSubscription>();
	/// <summary>
	/// One entry per symbol with the last cumulative tick count and the last computed volume delta.
	/// </summary>
	private readonly List<TickState> tickStates = new List<TickState>();
	/// <summary>
	/// MinValue lets the first RaiseDueSamples call run at once.
	/// </summary>
	private DateTime lastCall = DateTime.MinValue;
	private readonly Random random = new Random();

	public BarAggregator()
	{
		this.InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	}

	internal static void AppendLog(string text, string fileName)
	{
		try
		{
			// The file sits in a debuglog folder under the startup path; if the folder is missing
			// or the file is locked, the exception is swallowed and the line is lost.
			StreamWriter streamWriter = File.AppendText(Application.StartupPath + "\\debuglog\\" + fileName + ".log");
			streamWriter.WriteLine(text);
			streamWriter.Close();
		}
		catch
		{
		}
	}

	public void RaiseDueSamples(DateTime now)
	{
		TimeSpan timeSpan = now - lastCall;
		// The host clock calls this every second, but samples run at most once per 15 seconds:
		// calls at 10:00:00 and 10:00:14 run once, and 10:00:15 runs again.
		if(timeSpan.TotalSeconds >= 15)
		{
			lastCall = now;
			for(int i = 0; i < lastValues.Count; i++)
			{
				// Only symbols whose last value was marked initialized are held to trading hours;
				// the others are sampled at any time.
				if(lastValues[i].IsInitialized)
				{
					// Together with the next check, this passes samples from 9:00:00 up to
					// 16:00:00 exactly: 16:00:00 passes, while 16:00:15 and 08:59:45 are skipped.
					if(now.Hour == 16 && (now.Minute != 0 || now.Second != 0))
					{
						continue;
					}
					if(now.Hour > 16 || now.Hour < 9)
					{
						continue;
					}
				}
				// Passing sampled as true makes UpdateBarsFromTick go on even though the value and
				// count repeat the stored ones.
				this.UpdateBarsFromTick(lastValues[i].Symbol, now, lastValues[i].Value, lastValues[i].Ticks, lastValues[i].IsInitialized, true);
			}
		}
	}

	public void AppendBarUpdate(BarUpdate update)
	{
		for(int i = 0; i < series.Count; i++)
		{
			// Only the first bar-less subscription of the symbol is seeded, with at most one bar
			// per call; series that already have bars are left alone.
			if(series[i].Symbol == update.Symbol && series[i].Bars.Count == 0)
			{
				List<Bar> list = series[i].Bars;
				// The bar is copied field by field, so later changes to update.Bar do not reach
				// the series.
				list.Add(new Bar());
				list[list.Count - 1].Time = update.Bar.Time;
				list[list.Count - 1].Open = update.Bar.Open;
				list[list.Count - 1].High = update.Bar.High;
				list[list.Count - 1].Low = update.Bar.Low;
				list[list.Count - 1].Close = update.Bar.Close;
				list[list.Count - 1].Volume = update.Bar.Volume;
				series[i].Bars = list;
				break;
			}
		}
	}

	private long ComputeDelta(string symbol, long ticks)
	{
		for(int i = 0; i < tickStates.Count; i++)
		{
			if(tickStates[i].Symbol == symbol)
			{
				// A delta is computed only when both the stored and the new count are positive:
				// 100 then 130 gives 30, and a drop to 120 gives -10, returned as 0.
				if(tickStates[i].LastTicks > 0L && ticks > 0L)
				{
					tickStates[i].Delta = ticks - tickStates[i].LastTicks;
				}
				// When either count is zero, the previous Delta is kept and returned again, while
				// LastTicks still takes the new value.
				tickStates[i].LastTicks = ticks;
				return Math.Max(tickStates[i].Delta, 0L);
			}
		}
		TickState state = new TickState();
		state.Symbol = symbol;
		state.LastTicks = ticks;
		tickStates.Add(state);
		// The first tick of a symbol only sets the baseline and adds no volume.
		return 0L;
	}

	public virtual List<Bar> GenerateSampleBars(string symbol, IAnalysisHost host, BarPeriod period, int depth, long count)
	{
		List<Bar> list = new List<Bar>();
		// Builds count bars one hour apart starting now, with random open, high, low and close in
		// [0, 1) and zero volume.
		for(int i = 0; i < count; i++)
		{
			Bar bar = new Bar();
			bar.Time = DateTime.Now.AddHours(i);
			bar.Open = this.random.NextDouble();
			bar.High = this.random.NextDouble();
			bar.Low = this.random.NextDouble();
			bar.Close = this.random.NextDouble();
			list.Add(bar);
		}
		// The subscription is registered after the bars are built and starts with an empty bar
		// list of its own.
		this.RegisterSeries(symbol, host, period, depth);
		return list;
	}

	public void RegisterSeries(string symbol, IAnalysisHost host, BarPeriod period, int depth)
	{
		// A null host registers nothing, so no series receives ticks from that call.
		if(host != null)
		{
			BarSubscription subscription = new BarSubscription();
			subscription.Symbol = symbol;
			subscription.Period = period;
			subscription.Depth = depth;
			subscription.Source = host;
			subscription.Bars = new List<Bar>();
			series.Add(subscription);
		}
	}

	public bool UnregisterSeries(string symbol, IAnalysisHost host)
	{
		bool result = false;
		for(int i = 0; i < series.Count; i++)
		{
			if(series[i].Symbol == symbol && series[i].Source != null)
			{
				// host must not be null once a series of the symbol has a host; matching is by
				// native handle, so hosts that report the same handle, such as IntPtr.Zero, are
				// treated as one.
				if(series[i].Source.GetNativeHandle() == host.GetNativeHandle())
				{
					series.RemoveAt(i);
					// Stepping back after RemoveAt keeps the next series, which now sits at the
					// same index, from being skipped.
					i--;
					result = true;
				}
			}
		}
		return result;
	}

    private sealed class SymbolFilter
    {
        public string Symbol;
        public bool IsMatch(BarSubscription subscription)
        {
            return subscription.Symbol == this.Symbol;
        }
    }

	public bool HasSeries(string symbol)
	{
        SymbolFilter filter = new SymbolFilter();
		filter.Symbol = symbol;
		// Counts any subscription of the symbol, with or without a host.
		return this.series.Any(filter.IsMatch);
	}

    private sealed class SeriesQuery
    {
        public string Symbol;
        public long Ticks;
        public BarPeriod Period;
        public bool IsMatch(BarSubscription subscription)
        {
            // The series depth is compared with the ticks argument: a series matches when its
            // depth is at least that value.
            return subscription.Symbol == this.Symbol && subscription.Depth >= this.Ticks && subscription.Period == this.Period && subscription.Source != null;
        }
    }

	public List<Bar> GetBars(string symbol, long ticks, BarPeriod period)
	{
        SeriesQuery query = new SeriesQuery();
		query.Symbol = symbol;
		query.Ticks = ticks;
		query.Period = period;
		// Returns the matching series' own bar list, not a copy, or null when no series matches.
		return this.series.Where(query.IsMatch).Select(SelectBars).FirstOrDefault();
	}

	public DateTime TruncateTime(DateTime time, BarPeriod period)
	{
		// Weekly, Monthly and Yearly leave the default DateTime; 10:37:42 with Minutely gives
		// 10:37:00.
		DateTime result = default(DateTime);
		switch(period)
		{
		case BarPeriod.Secondly:
			result = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
			break;
		case BarPeriod.Minutely:
			result = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
			break;
		case BarPeriod.Hourly:
			result = new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
			break;
		case BarPeriod.Daily:
			result = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
			break;
		}
		return result;
	}

	public DateTime OffsetTime(DateTime time, int count, BarPeriod period)
	{
		DateTime result;
		switch(period)
		{
		case BarPeriod.Secondly:
			result = time.AddSeconds(count);
			break;
		case BarPeriod.Minutely:
			result = time.AddMinutes(count);
			break;
		case BarPeriod.Hourly:
			result = time.AddHours(count);
			break;
		case BarPeriod.Daily:
			result = time.AddDays(count);
			break;
		default:
            throw new InvalidOperationException();
		}
		return result;
	}

	private bool UpdateLastValue(string symbol, double value, long ticks, bool isInitialized)
	{
		for(int i = 0; i < lastValues.Count; i++)
		{
			if(lastValues[i].Symbol == symbol)
			{
				lastValues[i].IsInitialized = isInitialized;
				// Equality on the double is exact, so any change in value or in count counts as
				// changed.
				bool unchanged = lastValues[i].Value == value && lastValues[i].Ticks == ticks;
				lastValues[i].Value = value;
				lastValues[i].Ticks = ticks;
				return unchanged;
			}
		}
		// A symbol seen for the first time is stored and reported as changed.
		lastValues.Add(new LastValueState(symbol, value, ticks, isInitialized));
		return false;
	}

    private static List<Bar> SelectBars(BarSubscription subscription)
	{
		return subscription.Bars;
	}
    /// <summary>
    /// One host's subscription: its symbol, period, depth, and the bars built for it from ticks.
    /// </summary>
    private sealed class BarSubscription
    {
        public string Symbol;
        public BarPeriod Period;
        public int Depth;
        public IAnalysisHost Source;
        public List<Bar> Bars;
        public bool IsActive;
    }
}
