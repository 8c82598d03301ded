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
			string format = "DateTime:{0}, Open:{1},Close:{2},Low:{3},High:{4},Volumn:{5}";
			object[] args = new object[6];
			args[0] = Time;
			args[1] = Open;
			args[2] = Close;
			args[3] = Low;
			args[4] = High;
			args[5] = Volume;
            return string.Format(format, args);
		}
	}
	public sealed class BarUpdate
	{
		public string Symbol;
		public BarAggregator.BarPeriod Period;
		public long Ticks;
		public BarAggregator.Bar previousBar;
		public BarAggregator.Bar Bar;
		public System.DateTime Time;
		public BarUpdate()
		{
		}
	}
	public enum BarPeriod
	{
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


	public System.DateTime LastTime;
	private IContainer components = null;


	private readonly System.Collections.Generic.List<BarAggregator.LastValueState> lastValues = new System.Collections.Generic.List<BarAggregator.LastValueState>();
	private readonly System.Collections.Generic.List<BarAggregator.BarSubscription> series = new System.Collections.Generic.List<BarAggregator.BarSubscription>();
	private readonly System.Collections.Generic.List<BarAggregator.TickState> tickStates = new System.Collections.Generic.List<BarAggregator.TickState>();
	private System.DateTime lastCall = System.DateTime.MinValue;
	private readonly System.Random random = new System.Random();

	public BarAggregator()
	{
		this.InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		bool skip = !disposing || this.components == null;
		if(!skip)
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
			StreamWriter streamWriter = File.AppendText(Application.StartupPath + "\\debuglog\\" + fileName + ".log");
			streamWriter.WriteLine(text);
			streamWriter.Close();
		}
		catch
		{
		}
	}

	public void RaiseDueSamples(System.DateTime e)
	{
		System.TimeSpan timeSpan = e - lastCall;
		bool flag = timeSpan.TotalSeconds < 15;
		if(!flag)
		{
			lastCall = e;
			for(int i = 0; i < lastValues.Count; i++)
			{
				flag = !lastValues[i].IsInitialized;
				if(!flag)
				{
					flag = (e.Hour != 16 || e.Minute == 0 && e.Second == 0);
					if(!flag)
					{
						continue;
					}
					flag = (e.Hour <= 16 && e.Hour >= 9);
					if(!flag)
					{
						continue;
					}
				}
				this.UpdateBarsFromTick(lastValues[i].Symbol, e, lastValues[i].Value, lastValues[i].Ticks, lastValues[i].IsInitialized, true);
			}
		}
	}

	public void AppendBarUpdate(BarAggregator.BarUpdate e)
	{
		for(int i = 0; i < series.Count; i++)
		{
			bool flag = series[i].Symbol != e.Symbol || series[i].Bars.Count != 0;
			if(!flag)
			{
                System.Collections.Generic.List<BarAggregator.Bar> list = series[i].Bars;
				list.Add(new BarAggregator.Bar());
				list[list.Count - 1].Time = e.Bar.Time;
				list[list.Count - 1].Open = e.Bar.Open;
				list[list.Count - 1].High = e.Bar.High;
				list[list.Count - 1].Low = e.Bar.Low;
				list[list.Count - 1].Close = e.Bar.Close;
				list[list.Count - 1].Volume = e.Bar.Volume;
				series[i].Bars = list;
				break;
			}
		}
	}

	private long ComputeDelta(string symbol, long ticks)
	{
		for(int i = 0; i < tickStates.Count; i++)
		{
			bool flag = tickStates[i].Symbol != symbol;
			if(flag)
			{
			}
			else
			{
				flag = (tickStates[i].LastTicks > 0L && ticks > 0L);
				if(flag)
				{
					tickStates[i].Delta = ticks - tickStates[i].LastTicks;
				}
				tickStates[i].LastTicks = ticks;
				return System.Math.Max(tickStates[i].Delta, 0L);
			}
		}
		TickState tmp = new TickState();
		tmp.Symbol = symbol;
		tmp.LastTicks = ticks;
		tickStates.Add(tmp);
		return 0L;
	}

	public virtual System.Collections.Generic.List<BarAggregator.Bar> GenerateSampleBars(string symbol, IAnalysisHost host, BarAggregator.BarPeriod period, int depth, long count)
	{
		System.Collections.Generic.List<BarAggregator.Bar> list = new System.Collections.Generic.List<BarAggregator.Bar>();
		for(int i = 0; i < count; i++)
		{
			BarAggregator.Bar bar = new BarAggregator.Bar();
			bar.Time = System.DateTime.Now.AddHours(i);
			bar.Open = this.random.NextDouble();
			bar.High = this.random.NextDouble();
			bar.Low = this.random.NextDouble();
			bar.Close = this.random.NextDouble();
			list.Add(bar);
		}
		this.RegisterSeries(symbol, host, period, depth);
		return list;
	}

	public void RegisterSeries(string symbol, IAnalysisHost host, BarAggregator.BarPeriod period, int depth)
	{
		bool flag = (host == null);
		if(!flag)
		{
			BarAggregator.BarSubscription tmp = new BarAggregator.BarSubscription();
			tmp.Symbol = symbol;
			tmp.Period = period;
			tmp.Depth = depth;
			tmp.Source = host;
			tmp.Bars = new System.Collections.Generic.List<BarAggregator.Bar>();
			series.Add(tmp);
		}
	}

	public bool UnregisterSeries(string symbol, IAnalysisHost host)
	{
		bool result = false;
		for(int i = 0; i < series.Count; i++)
		{
			bool flag = !(series[i].Symbol == symbol) || series[i].Source == null;
			if(!flag)
			{
				flag = (!(series[i].Source.GetNativeHandle() == host.GetNativeHandle()));
				if(!flag)
				{
					series.RemoveAt(i);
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
            bool result;
            result = subscription.Symbol == this.Symbol;
            return result;
        }
    }

	public bool HasSeries(string symbol)
	{
        SymbolFilter filter = new SymbolFilter();
		filter.Symbol = symbol;
		bool result = System.Linq.Enumerable.Any<BarAggregator.BarSubscription>(this.series, new Func<BarAggregator.BarSubscription, bool>(filter.IsMatch));
		return result;
	}

    private sealed class SeriesQuery
    {
        public string Symbol;
        public long Ticks;
        public BarAggregator.BarPeriod Period;
        public bool IsMatch(BarAggregator.BarSubscription subscription)
        {
            bool result;
            result = (subscription.Symbol == this.Symbol && subscription.Depth >= this.Ticks && subscription.Period == this.Period && subscription.Source != null);
            return result;
        }
    }

	public System.Collections.Generic.List<BarAggregator.Bar> GetBars(string symbol, long ticks, BarAggregator.BarPeriod period)
	{
        SeriesQuery query = new SeriesQuery();
		query.Symbol = symbol;
		query.Ticks = ticks;
		query.Period = period;
		System.Collections.Generic.IEnumerable<BarAggregator.BarSubscription> source = System.Linq.Enumerable.Where<BarAggregator.BarSubscription>(this.series, new Func<BarAggregator.BarSubscription, bool>(query.IsMatch));
		System.Collections.Generic.List<BarAggregator.Bar> result = System.Linq.Enumerable.FirstOrDefault<System.Collections.Generic.List<BarAggregator.Bar>>(System.Linq.Enumerable.Select<BarAggregator.BarSubscription, System.Collections.Generic.List<BarAggregator.Bar>>(source, 
            new Func<BarAggregator.BarSubscription, System.Collections.Generic.List<BarAggregator.Bar>>(SelectBars)));
		return result;
	}

	public System.DateTime TruncateTime(System.DateTime e, BarAggregator.BarPeriod period)
	{
		System.DateTime result = default(System.DateTime);
		switch(period)
		{
		case BarAggregator.BarPeriod.Secondly:
			result = new System.DateTime(e.Year, e.Month, e.Day, e.Hour, e.Minute, e.Second);
			break;
		case BarAggregator.BarPeriod.Minutely:
			result = new System.DateTime(e.Year, e.Month, e.Day, e.Hour, e.Minute, 0);
			break;
		case BarAggregator.BarPeriod.Hourly:
			result = new System.DateTime(e.Year, e.Month, e.Day, e.Hour, 0, 0);
			break;
		case BarAggregator.BarPeriod.Daily:
			result = new System.DateTime(e.Year, e.Month, e.Day, 0, 0, 0);
			break;
		}
		return result;
	}

	public System.DateTime OffsetTime(System.DateTime e, int count, BarAggregator.BarPeriod period)
	{
		System.DateTime result;
		switch(period)
		{
		case BarAggregator.BarPeriod.Secondly:
			result = e.AddSeconds(count);
			break;
		case BarAggregator.BarPeriod.Minutely:
			result = e.AddMinutes(count);
			break;
		case BarAggregator.BarPeriod.Hourly:
			result = e.AddHours(count);
			break;
		case BarAggregator.BarPeriod.Daily:
			result = e.AddDays(count);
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
			bool flag = lastValues[i].Symbol != symbol;
			if(flag)
			{
			}
			else
			{
				lastValues[i].IsInitialized = isInitialized;
				bool flag2 = lastValues[i].Value == value && lastValues[i].Ticks == ticks;
				lastValues[i].Value = value;
				lastValues[i].Ticks = ticks;
				return flag2;
			}
		}
		lastValues.Add(new BarAggregator.LastValueState(symbol, value, ticks, isInitialized));
		return false;
	}

    private static System.Collections.Generic.List<BarAggregator.Bar> SelectBars(BarAggregator.BarSubscription subscription)
	{
		System.Collections.Generic.List<BarAggregator.Bar> result = subscription.Bars;
		return result;
	}
    private sealed class BarSubscription
    {
        public string Symbol;
        public BarAggregator.BarPeriod Period;
        public int Depth;
        public IAnalysisHost Source;
        public System.Collections.Generic.List<BarAggregator.Bar> Bars;
        public bool IsActive;
    }
}
