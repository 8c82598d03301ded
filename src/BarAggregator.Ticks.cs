using System;

public partial class BarAggregator
{
	/// <summary>
	/// The tick entry: records the value and the tick volume, then starts or updates the bar of
	/// each series of the symbol and tells the series' host. A tick that repeats the last value
	/// and count is dropped unless it is a sample.
	/// </summary>
	public void UpdateBarsFromTick(string symbol, DateTime time, double value, long ticks, bool isInitialized, bool sampled)
	{
		bool unchanged = UpdateLastValue(symbol, value, ticks, isInitialized);
		long volume = ComputeDelta(symbol, ticks);
		if (unchanged && !sampled)
		{
			return;
		}
		LastTime = time;
		foreach (BarSubscription subscription in series.ToArray())
		{
			if (subscription.Symbol != symbol)
			{
				continue;
			}
			DateTime barTime = TruncateTime(time, subscription.Period);
			Bar last = subscription.Bars.Count > 0 ? subscription.Bars[subscription.Bars.Count - 1] : null;
			bool isNewBar = last == null || last.Time < barTime;
			if (isNewBar)
			{
				last = new Bar();
				last.Time = barTime;
				last.Open = value;
				last.High = value;
				last.Low = value;
				subscription.Bars.Add(last);
			}
			last.High = Math.Max(last.High, value);
			last.Low = Math.Min(last.Low, value);
			last.Close = value;
			last.Volume += volume;
			if (subscription.Source != null)
			{
				subscription.Source.ReceiveTickData(symbol, time, value, volume);
				subscription.Source.ReceiveBarData(symbol, subscription.Period, subscription.Bars.Count - 1, last, isNewBar);
			}
		}
	}
}
