/*
 * Checks how BarAggregator turns ticks into bars for the hosts registered on a symbol. A recording
 * host keeps every bar call, index, new-bar flag and tick volume it is given, so each test can
 * trace the sequence. The tests cover minute bars built from ticks, timed samples that need 15
 * seconds after the minute and keep to market hours, tick volume taken as a counter difference,
 * removing one host's series, and time truncation and offsets per period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Bar = BarAggregator.Bar;
using Period = BarAggregator.BarPeriod;

public class BarAggregatorTests
{
    /// <summary>An analysis host that records what the aggregator tells it.</summary>
    private sealed class Recorder : IAnalysisHost
    {
        private readonly IntPtr handle;
        public readonly List<Bar> Bars = new List<Bar>();
        public readonly List<Bar> Snapshots = new List<Bar>();
        public readonly List<int> Indexes = new List<int>();
        public readonly List<bool> NewBars = new List<bool>();
        public readonly List<long> TickVolumes = new List<long>();

        public Recorder(int handle)
        {
            // Each recorder gets its own handle number, which GetNativeHandle returns.
            this.handle = new IntPtr(handle);
        }

        public IntPtr GetNativeHandle()
        {
            return handle;
        }

        public void ReceiveBarData(string symbol, Period period, int index, Bar bar, bool isNewBar)
        {
            Bars.Add(bar);
            Snapshots.Add(new Bar { Time = bar.Time, Open = bar.Open, High = bar.High, Low = bar.Low, Close = bar.Close, Volume = bar.Volume });
            Indexes.Add(index);
            NewBars.Add(isNewBar);
        }

        /// <summary>
        /// Only the tick volume is kept; the tests check nothing else of a tick.
        /// </summary>
        public void ReceiveTickData(string symbol, DateTime time, double price, long volume)
        {
            TickVolumes.Add(volume);
        }

        public void ReceiveTime(DateTime time)
        {
        }

        public void OnSession(TradeSession session)
        {
        }
    }

    /// <summary>
    /// Midnight of the test day, so that offsets in seconds read as clock times.
    /// </summary>
    private static readonly DateTime Day = new DateTime(2024, 1, 2);

    /// <summary>
    /// All six values are compared in one array, so a failure shows every field at once.
    /// </summary>
    private static void AssertBar(Bar bar, DateTime time, double open, double high, double low, double close, double volume)
    {
        Assert.Equal(new object[] { time, open, high, low, close, volume }, new object[] { bar.Time, bar.Open, bar.High, bar.Low, bar.Close, bar.Volume });
    }

    /// <summary>
    /// Each test gets a new aggregator, which is disposed when the action ends.
    /// </summary>
    private static void WithAggregator(Action<BarAggregator> action)
    {
        Ui.Run(() =>
        {
            using (BarAggregator aggregator = new BarAggregator())
            {
                action(aggregator);
            }
        });
    }

    [Fact]
    public void TicksBecomeMinuteBarsOfTheSessionHost()
    {
        Ui.Run(() =>
        {
            using (HostContext host = Ui.NewHost())
            {
                // The host's private analysis service is read by reflection to reach the same
                // aggregator that the host uses.
                AnalysisService service = (AnalysisService)typeof(HostContext).GetField("analysisService", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
                BarAggregator aggregator = service.Aggregator;
                Recorder recorder = new Recorder(1);
                // Requesting a session registers EURUSD only, as the two HasSeries checks show.
                service.RequestSession(new AnalysisRequest { Symbol = "EURUSD" }, recorder.OnSession);
                Assert.True(aggregator.HasSeries("EURUSD"));
                Assert.False(aggregator.HasSeries("GBPUSD"));

                // 36005 s is 10:00:05, 36040 s is 10:00:40 and 36070 s is 10:01:10. The first two
                // fall in the 10:00 bar and the third starts the 10:01 bar.
                aggregator.UpdateBarsFromTick("EURUSD", Day.AddSeconds(36005), 1.10, 100, true, false);
                aggregator.UpdateBarsFromTick("EURUSD", Day.AddSeconds(36040), 1.12, 105, true, false);
                aggregator.UpdateBarsFromTick("EURUSD", Day.AddSeconds(36070), 1.09, 112, true, false);

                Assert.Equal(new[] { true, false, true }, recorder.NewBars);
                // The second tick updates bar 0, and the third opens bar 1.
                Assert.Equal(new[] { 0, 0, 1 }, recorder.Indexes);
                AssertBar(recorder.Snapshots[0], Day.AddHours(10), 1.10, 1.10, 1.10, 1.10, 0);
                // The second tick raises the high and close to 1.12 and adds the count difference
                // 105−100 = 5.
                AssertBar(recorder.Bars[1], Day.AddHours(10), 1.10, 1.12, 1.10, 1.12, 5);
                AssertBar(recorder.Bars[2], Day.AddMinutes(601), 1.09, 1.09, 1.09, 1.09, 7);
                // Both calls got the same bar object, which is why the first values are checked on
                // the snapshot.
                Assert.Same(recorder.Bars[0], recorder.Bars[1]);
                Assert.Equal(new long[] { 0, 5, 7 }, recorder.TickVolumes);
                // Distinct folds the repeated object, leaving the two bars the aggregator holds.
                Assert.Equal(recorder.Bars.Distinct(), aggregator.GetBars("EURUSD", 1, Period.Minutely));
                Assert.Equal(Day.AddSeconds(36070), aggregator.LastTime);
            }
        });
    }

    [Fact]
    public void RaiseDueSamplesWaits15SecondsAndKeepsMarketHoursForInitializedValues()
    {
        WithAggregator(aggregator =>
        {
            Recorder eur = new Recorder(1), gbp = new Recorder(2);
            aggregator.RegisterSeries("EURUSD", eur, Period.Minutely, 1);
            aggregator.RegisterSeries("GBPUSD", gbp, Period.Minutely, 1);
            // The fifth argument is true for EURUSD and false for GBPUSD; the two series differ
            // only in it.
            aggregator.UpdateBarsFromTick("EURUSD", Day.AddSeconds(36005), 1.10, 100, true, false);
            aggregator.UpdateBarsFromTick("GBPUSD", Day.AddSeconds(36005), 1.30, 50, false, false);

            // At 10:01 a new bar is due, giving 2 bars. At 10:01:14.9 nothing is raised, and at
            // 10:01:15 the same bar is updated.
            aggregator.RaiseDueSamples(Day.AddMinutes(601));
            aggregator.RaiseDueSamples(Day.AddMinutes(601).AddSeconds(14.9));
            Assert.Equal(2, eur.Bars.Count);
            aggregator.RaiseDueSamples(Day.AddMinutes(601).AddSeconds(15));
            // A new bar comes at 16:00. At 16:00:30, at 17:00 and at 08:59:45 the next day nothing
            // comes, and at 09:00 the next bar comes.
            aggregator.RaiseDueSamples(Day.AddHours(16));
            aggregator.RaiseDueSamples(Day.AddHours(16).AddSeconds(30));
            aggregator.RaiseDueSamples(Day.AddHours(17));
            aggregator.RaiseDueSamples(Day.AddDays(1).AddHours(9).AddSeconds(-15));
            aggregator.RaiseDueSamples(Day.AddDays(1).AddHours(9));

            Assert.Equal(new[] { Day.AddHours(10), Day.AddMinutes(601), Day.AddMinutes(601), Day.AddHours(16), Day.AddDays(1).AddHours(9) },
                eur.Snapshots.Select(b => b.Time));
            Assert.Equal(new[] { true, true, false, true, true }, eur.NewBars);
            // The 09:00 bar carries the last price 1.10 forward with zero volume.
            AssertBar(eur.Bars[4], Day.AddDays(1).AddHours(9), 1.10, 1.10, 1.10, 1.10, 0);
            // A value not initialized is sampled at any hour.
            Assert.Equal(8, gbp.Bars.Count);
        });
    }

    [Fact]
    public void TickVolumeIsTheCountDifferenceAndZeroOnACounterReset()
    {
        WithAggregator(aggregator =>
        {
            Recorder recorder = new Recorder(1);
            aggregator.RegisterSeries("EURUSD", recorder, Period.Minutely, 1);
            // Counts 100, 105 and 112 give 0, 5 and 7. The fall to 3 counts as a reset and gives
            // 0, then 10 gives 7.
            foreach (long ticks in new long[] { 100, 105, 112, 3, 10, 10 })
                aggregator.UpdateBarsFromTick("EURUSD", Day.AddHours(10), 1.10, ticks, true, false);

            // The repeated last tick (same value and count) is dropped.
            Assert.Equal(new long[] { 0, 5, 7, 0, 7 }, recorder.TickVolumes);
            // 0 + 5 + 7 + 0 + 7 = 19, all in the one 10:00 bar.
            Assert.Equal(19, recorder.Bars.Last().Volume);
        });
    }

    [Fact]
    public void UnregisterSeriesRemovesOnlyThatHostsSeries()
    {
        WithAggregator(aggregator =>
        {
            Recorder first = new Recorder(1), second = new Recorder(2);
            aggregator.RegisterSeries("EURUSD", first, Period.Minutely, 1);
            aggregator.RegisterSeries("GBPUSD", first, Period.Minutely, 1);
            aggregator.RegisterSeries("EURUSD", second, Period.Minutely, 1);

            // A second call finds nothing left for that symbol and host, so it returns false.
            Assert.True(aggregator.UnregisterSeries("EURUSD", first));
            Assert.False(aggregator.UnregisterSeries("EURUSD", first));
            aggregator.UpdateBarsFromTick("EURUSD", Day.AddHours(10), 1.10, 1, true, false);
            aggregator.UpdateBarsFromTick("GBPUSD", Day.AddHours(10), 1.30, 1, true, false);
            // The first host still gets its GBPUSD bar but no longer its EURUSD one.
            Assert.Single(first.Bars);
            Assert.Equal(1.30, first.Bars[0].Close);
            Assert.Single(second.Bars);

            // Once the last host is removed, the symbol has no series left.
            Assert.True(aggregator.UnregisterSeries("EURUSD", second));
            Assert.False(aggregator.HasSeries("EURUSD"));
            Assert.True(aggregator.HasSeries("GBPUSD"));
        });
    }

    [Fact]
    public void TruncateAndOffsetTimeFollowThePeriod()
    {
        WithAggregator(aggregator =>
        {
            // 10:31:07.5. Secondly truncation drops the half second, hourly keeps 10:00 and daily
            // keeps midnight.
            DateTime time = Day.AddHours(10).AddMinutes(31).AddSeconds(7.5);
            Assert.Equal(Day.AddHours(10).AddMinutes(31).AddSeconds(7), aggregator.TruncateTime(time, Period.Secondly));
            Assert.Equal(Day.AddHours(10), aggregator.TruncateTime(time, Period.Hourly));
            Assert.Equal(Day, aggregator.TruncateTime(time, Period.Daily));
            Assert.Equal(Day.AddDays(3), aggregator.OffsetTime(Day, 3, Period.Daily));
            Assert.Equal(Day.AddMinutes(-5), aggregator.OffsetTime(Day, -5, Period.Minutely));
            // Weekly has no fixed length, so the offset throws.
            Assert.Throws<InvalidOperationException>(() => aggregator.OffsetTime(Day, 1, Period.Weekly));
        });
    }

    [Fact]
    public void BarToStringNamesEachPrice()
    {
        Bar bar = new Bar(Day, 2, 4, 1, 3, 7);
        // The order of the text is Open, Close, Low, High, then the volume under the label
        // "Volumn".
        Assert.Equal("DateTime:" + Day + ", Open:2,Close:3,Low:1,High:4,Volumn:7", bar.ToString());
    }
}
