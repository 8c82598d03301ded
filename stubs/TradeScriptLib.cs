// Stand-in for the TradeScriptLib trading-script engine (not available here): a plain engine
// written from its callers that computes from what it is given; it is not the real engine.
//
// Script language: one condition "A op B" per line (blank lines allowed), where A and B are
// OPEN, HIGH, LOW, CLOSE, VOLUME (case-insensitive) or an invariant-culture number, and op is
// one of > < >= <= =. A script holds on a record when it has at least one condition and all of
// its conditions hold.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TradeScriptLib
{
    public delegate void ErrorMsgEventHandler(string msg);

    public delegate void AlertEventHandler(string alertName);

    public interface IValidate
    {
        string Validate(string script);
        string ScriptHelp { get; }
    }

    internal sealed class Record
    {
        public readonly double JDate, Open, High, Low, Close;
        public readonly int Volume;

        public Record(double jdate, double open, double high, double low, double close, int volume)
        {
            JDate = jdate; Open = open; High = high; Low = low; Close = close; Volume = volume;
        }
    }

    internal sealed class Condition
    {
        public string Text, Op;
        public string LeftField, RightField;   // null when the side is a number
        public double LeftValue, RightValue;

        public bool Holds(Record r)
        {
            double a = Value(LeftField, LeftValue, r);
            double b = Value(RightField, RightValue, r);
            switch (Op)
            {
                case ">": return a > b;
                case "<": return a < b;
                case ">=": return a >= b;
                case "<=": return a <= b;
                default: return a == b;
            }
        }

        private static double Value(string field, double number, Record r)
        {
            switch (field)
            {
                case "OPEN": return r.Open;
                case "HIGH": return r.High;
                case "LOW": return r.Low;
                case "CLOSE": return r.Close;
                case "VOLUME": return r.Volume;
                default: return number;
            }
        }
    }

    /// <summary>A parsed script: its condition lines in order.</summary>
    internal sealed class Script
    {
        public const string Help =
            "每行为空或一个条件: A 运算符 B\r\n" +
            "A、B 为 OPEN、HIGH、LOW、CLOSE、VOLUME 或数字(小数点用 '.')\r\n" +
            "运算符为 >  <  >=  <=  =\r\n" +
            "例如: CLOSE > OPEN";

        public readonly List<Condition> Conditions = new List<Condition>();

        public bool Holds(Record r)
        {
            if (Conditions.Count == 0)
                return false;
            foreach (Condition c in Conditions)
                if (!c.Holds(r))
                    return false;
            return true;
        }

        /// <summary>Returns null and sets error (the reason, naming the line) when invalid.</summary>
        public static Script Parse(string text, out string error)
        {
            Script script = new Script();
            error = "";
            string[] lines = (text ?? "").Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0)
                    continue;
                Condition c = ParseLine(line);
                if (c == null)
                {
                    error = "第" + (i + 1) + "行无法识别: " + line;
                    return null;
                }
                script.Conditions.Add(c);
            }
            return script;
        }

        private static Condition ParseLine(string line)
        {
            int at = line.IndexOfAny(new[] { '>', '<', '=' });
            if (at < 0)
                return null;
            int len = (line[at] != '=' && at + 1 < line.Length && line[at + 1] == '=') ? 2 : 1;
            Condition c = new Condition { Text = line, Op = line.Substring(at, len) };
            bool ok = ParseOperand(line.Substring(0, at), out c.LeftField, out c.LeftValue)
                && ParseOperand(line.Substring(at + len), out c.RightField, out c.RightValue);
            return ok ? c : null;
        }

        private static bool ParseOperand(string token, out string field, out double number)
        {
            token = token.Trim();
            field = token.ToUpperInvariant();
            number = 0;
            if (field == "OPEN" || field == "HIGH" || field == "LOW" || field == "CLOSE" || field == "VOLUME")
                return true;
            field = null;
            return double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && !double.IsNaN(number) && !double.IsInfinity(number);
        }
    }

    public class ValidateClass : IValidate
    {
        public string License { get; set; }

        public string ScriptHelp { get; private set; } = "";

        public string Validate(string script)
        {
            string error;
            bool ok = Script.Parse(script, out error) != null;
            ScriptHelp = ok ? "" : Script.Help;
            return ok ? "" : "错误:" + error;
        }
    }

    /// <summary>Record list, Julian dates and formatting shared by all engines.</summary>
    public abstract class RecordEngine
    {
        internal readonly List<Record> Records = new List<Record>();

        public void ClearRecords()
        {
            Records.Clear();
        }

        public virtual void AppendRecord(double jdate, double open, double high, double low, double close, int volume)
        {
            Records.Add(new Record(jdate, open, high, low, close, volume));
        }

        public double ToJulianDate(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            return new DateTime(year, month, day, hour, minute, second, millisecond).ToOADate() + 2415018.5;
        }

        internal static string FormatTime(double jdate)
        {
            long ticks = DateTime.FromOADate(jdate - 2415018.5).Ticks;
            ticks = (ticks + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond;
            return new DateTime(ticks).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        internal static string Format(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Adds error reporting for engines that run scripts on demand.</summary>
    public abstract class ScriptEngine : RecordEngine
    {
        public event ErrorMsgEventHandler ErrorMsg;

        public string ScriptHelp { get; private set; } = "";

        /// <summary>Parses a script and sets ScriptHelp; on failure raises ErrorMsg and returns null.</summary>
        internal Script Load(string text)
        {
            string error;
            Script script = Script.Parse(text, out error);
            ScriptHelp = script == null ? Script.Help : "";
            if (script == null)
                ErrorMsg?.Invoke(error);
            return script;
        }
    }

    public class ScriptOutput : ScriptEngine
    {
        public string GetScriptOutput(string script)
        {
            Script parsed = Load(script);
            if (parsed == null)
                return "";
            List<string> rows = new List<string>();
            StringBuilder header = new StringBuilder("\"Date\",\"Open\",\"High\",\"Low\",\"Close\",\"Volume\"");
            foreach (Condition c in parsed.Conditions)
                header.Append(",\"").Append(c.Text).Append('"');
            rows.Add(header.ToString());
            foreach (Record r in Records)
            {
                StringBuilder row = new StringBuilder(FormatTime(r.JDate));
                row.Append(',').Append(Format(r.Open)).Append(',').Append(Format(r.High))
                    .Append(',').Append(Format(r.Low)).Append(',').Append(Format(r.Close))
                    .Append(',').Append(r.Volume.ToString(CultureInfo.InvariantCulture));
                foreach (Condition c in parsed.Conditions)
                    row.Append(c.Holds(r) ? ",1" : ",0");
                rows.Add(row.ToString());
            }
            return string.Join("\r\n", rows);
        }
    }

    /// <summary>Holds the Backtest members; C# does not allow them on a class named Backtest.</summary>
    public class BacktestEngine : ScriptEngine
    {
        /// <summary>s1 opens a long, s3 closes it; s2 and s4 are validated only.</summary>
        public string Backtest(string s1, string s2, string s3, string s4, double slippage)
        {
            Script entry = Load(s1);
            if (entry == null || Load(s2) == null)
                return "";
            Script exit = Load(s3);
            if (exit == null || Load(s4) == null)
                return "";

            List<string> signals = new List<string>();
            bool isLong = false;
            double entryPrice = 0, net = 0;
            int trades = 0;
            foreach (Record r in Records)
            {
                if (!isLong && entry.Holds(r))
                {
                    isLong = true;
                    entryPrice = r.Close;
                    signals.Add(FormatTime(r.JDate) + ",1 开多," + Format(r.Close));
                }
                else if (isLong && exit.Holds(r))
                {
                    isLong = false;
                    trades++;
                    net += r.Close - entryPrice - 2 * slippage;
                    signals.Add(FormatTime(r.JDate) + ",0 平多," + Format(r.Close));
                }
            }
            if (isLong)
            {
                Record last = Records[Records.Count - 1];
                trades++;
                net += last.Close - entryPrice - 2 * slippage;
                signals.Add(FormatTime(last.JDate) + ",2 全平," + Format(last.Close));
            }

            List<string> lines = new List<string>();
            lines.Add("###TITLE###回测报告");
            lines.Add("交易次数: " + trades.ToString(CultureInfo.InvariantCulture));
            lines.Add("净收益: " + Format(Math.Round(net, 10)));
            lines.Add("###GRAPH###");
            lines.AddRange(signals);
            return string.Join("\r\n", lines);
        }
    }

    public class Backtest : BacktestEngine
    {
    }

    public class Alert : RecordEngine
    {
        private string alertScript = "";
        private Script parsed;

        public event AlertEventHandler AlertRaised;

        public string AlertName { get; set; }

        /// <summary>Setting re-parses the script; an invalid script never holds.</summary>
        public string AlertScript
        {
            get { return alertScript; }
            set
            {
                string error;
                alertScript = value ?? "";
                parsed = Script.Parse(alertScript, out error);
            }
        }

        public int RecordCount
        {
            get { return Records.Count; }
        }

        /// <summary>Records count from 1; 0 when out of range.</summary>
        public double GetJDate(int record)
        {
            return record >= 1 && record <= Records.Count ? Records[record - 1].JDate : 0;
        }

        public void AppendHistoryRecord(double jdate, double open, double high, double low, double close, int volume)
        {
            base.AppendRecord(jdate, open, high, low, close, volume);
        }

        public override void AppendRecord(double jdate, double open, double high, double low, double close, int volume)
        {
            base.AppendRecord(jdate, open, high, low, close, volume);
            CheckNewest();
        }

        /// <summary>Replaces the newest record's values; does nothing when there are no records.</summary>
        public void EditRecord(double jdate, double open, double high, double low, double close, int volume)
        {
            if (Records.Count == 0)
                return;
            Records[Records.Count - 1] = new Record(jdate, open, high, low, close, volume);
            CheckNewest();
        }

        private void CheckNewest()
        {
            if (parsed != null && parsed.Holds(Records[Records.Count - 1]))
                AlertRaised?.Invoke(AlertName);
        }
    }
}
