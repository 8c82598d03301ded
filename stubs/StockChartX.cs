// Stand-in for the STOCKCHARTXLib / AxSTOCKCHARTXLib chart ActiveX control (a renderer, not
// rebuilt). AxStockChartX is a plain Control that keeps what it is given and hands it back; it
// paints nothing but its series' names and record counts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace STOCKCHARTXLib
{
    public enum SeriesType
    {
        stStockBarChart,
        stVolumeChart,
        stLineChart
    }

    public enum SymbolType
    {
        soBuySymbolObject,
        soSellSymbolObject,
        soExitSymbolObject
    }

    public enum DrawingType
    {
        Rectangle
    }

    public enum ZOrder
    {
        zorder_Above
    }
}

namespace AxSTOCKCHARTXLib
{
    public class AxStockChartX : Control
    {
        /// <summary>A symbol placed on a panel at a record.</summary>
        public sealed class ChartSymbol
        {
            public int Panel;
            public double Value;
            public int Record;
            public STOCKCHARTXLib.SymbolType Type;
            public string Key;
            public string Text;
        }

        /// <summary>The Julian date of each record; records count from 1.</summary>
        private readonly List<double> jdates = new List<double>();
        private readonly Dictionary<string, Dictionary<int, double>> values = new Dictionary<string, Dictionary<int, double>>();
        public readonly Dictionary<string, int> SeriesPanels = new Dictionary<string, int>();
        public readonly Dictionary<string, int> SeriesColors = new Dictionary<string, int>();
        public readonly List<ChartSymbol> Symbols = new List<ChartSymbol>();
        public int PanelCount;
        public string VolumePostfixLetter = string.Empty;

        public string Symbol { get; set; }

        public int RecordCount
        {
            get { return jdates.Count; }
        }

        public int AddChartPanel()
        {
            return PanelCount++;
        }

        public void AddSeries(string name, STOCKCHARTXLib.SeriesType type, int panel)
        {
            SeriesPanels[name] = panel;
            values[name] = new Dictionary<int, double>();
        }

        public void RemoveAllSeries()
        {
            SeriesPanels.Clear();
            values.Clear();
            jdates.Clear();
            Symbols.Clear();
            PanelCount = 0;
        }

        public void AppendValue(string series, double jdate, double value)
        {
            int record = GetRecordByJDate(jdate);
            if (record == 0)
            {
                jdates.Add(jdate);
                record = jdates.Count;
            }
            values[series][record] = value;
        }

        public double GetValue(string series, int record)
        {
            Dictionary<int, double> list;
            double value;
            return values.TryGetValue(series, out list) && list.TryGetValue(record, out value) ? value : 0d;
        }

        public double GetJDate(string series, int record)
        {
            return record >= 1 && record <= jdates.Count ? jdates[record - 1] : 0d;
        }

        /// <summary>The record at that Julian date, or 0 when there is none.</summary>
        public int GetRecordByJDate(double jdate)
        {
            for (int i = jdates.Count - 1; i >= 0; i--)
            {
                if (Math.Abs(jdates[i] - jdate) < 1e-7)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        public void set_SeriesColor(string series, int oleColor)
        {
            SeriesColors[series] = oleColor;
        }

        public void set_SeriesWeight(string series, int weight)
        {
        }

        public void AddSymbolObject(int panel, double value, int record, STOCKCHARTXLib.SymbolType type, string key, string text)
        {
            Symbols.Add(new ChartSymbol { Panel = panel, Value = value, Record = record, Type = type, Key = key, Text = text });
        }

        /// <summary>
        /// This hides Control.Update. Here it only marks the control for a later repaint, whereas
        /// WinForms Control.Update paints any invalidated area at once. ForcePaint's Refresh does
        /// both.
        /// </summary>
        public new void Update()
        {
            Invalidate();
        }

        public void ForcePaint()
        {
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = 4;
            foreach (KeyValuePair<string, Dictionary<int, double>> series in values)
            {
                e.Graphics.DrawString(series.Key + ": " + series.Value.Count, Font, Brushes.Black, 4, y);
                y += Font.Height + 2;
            }
        }
    }
}
