// Stand-in for the order and platform server (not available here): a small HTTP server on 127.0.0.1 for the client's own requests; not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class StubServer
{
    private const string TicketType = "Fx5";
    private const double Leverage = 100.0;
    private const string OrdersHeader =
        "OrderNo|TicketType|TicketId|Trader|Time|Symbol|Side|Quantity|Price|StopLoss|TakeProfit|Amount|CurrentPrice|Profit|Points|Total";

    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private static readonly CultureInfo EnUs = CultureInfo.GetCultureInfo("en-US");
    private static readonly Encoding Utf8 = new UTF8Encoding(false);

    private class Order
    {
        public int No;
        public string Trader;
        public DateTime Time;
        public string Symbol;
        public int Side;
        public int Quantity;
        public double Price;
        public double StopLoss;
        public double TakeProfit;
    }

    private class SymbolInfo
    {
        public double Bid;
        public double Spread;
        public double Ask { get { return Bid + Spread; } }
    }

    private class UserEntry
    {
        public string Ns;
        public string Section;
        public string Group;
        public string Key;
        public string Value;
    }

    private readonly string dataFile;
    private readonly string userDataFile;
    private readonly object sync = new object();

    private readonly List<Order> orders = new List<Order>();
    private Dictionary<string, SymbolInfo> symbols = new Dictionary<string, SymbolInfo>();
    private Dictionary<string, double> balances = new Dictionary<string, double>();
    private DateTime dataFileTime;
    private int nextOrderNo = 1;
    private readonly List<UserEntry> userData = new List<UserEntry>();

    private HttpListener listener;
    private Thread thread;

    public StubServer(string dataFile, string userDataFile)
    {
        this.dataFile = dataFile;
        this.userDataFile = userDataFile;
        LoadDataFile(true);
        LoadUserData();
    }

    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(Inv) + "/");
        listener.Start();
        thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        thread.Join(5000);
        listener = null;
        thread = null;
    }

    private void Run()
    {
        HttpListener l = listener;
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception)
            {
                return; // listener stopped
            }
            Handle(context);
        }
    }

    // ---- request handling ----

    private void Handle(HttpListenerContext context)
    {
        int status = 200;
        string reply;
        try
        {
            string raw = context.Request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)).Trim('/');
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
            lock (sync)
            {
                LoadDataFile(false);
                reply = Dispatch(path, query, context.Request, out status);
            }
        }
        catch (Exception ex)
        {
            status = 500;
            reply = "error: " + ex.Message.Replace("\r", " ").Replace("\n", " ");
        }

        try
        {
            byte[] bytes = Utf8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
        catch (Exception)
        {
            // client went away
        }
    }

    private string Dispatch(string path, Dictionary<string, string> query, HttpListenerRequest request, out int status)
    {
        status = 200;
        switch (path)
        {
            case "orders": return GetOrders(Arg(query, "trader"));
            case "account": return GetAccount(Arg(query, "trader"));
            case "quote": return GetQuote(Arg(query, "symbol"));
            case "price": return GetPrice(Arg(query, "symbol"), Arg(query, "side"));
            case "position": return GetPosition(Arg(query, "trader"), Arg(query, "symbol"));
            case "place": return Place(query);
            case "userdata/list": return UserDataList(query);
            case "userdata/get": return UserDataGet(query);
            case "userdata/set":
                string value;
                using (var reader = new StreamReader(request.InputStream, Utf8))
                    value = reader.ReadToEnd();
                return UserDataSet(query, value);
            default:
                status = 404;
                return "unknown path /" + path;
        }
    }

    private string GetOrders(string trader)
    {
        var sb = new StringBuilder();
        sb.Append("OK\n").Append(OrdersHeader);
        foreach (Order o in orders)
        {
            if (o.Trader != trader)
                continue;
            SymbolInfo s = Symbol(o.Symbol);
            double current = CurrentPrice(o, s);
            double diff = o.Side == 0 ? current - o.Price : o.Price - current;
            double amount = o.Price * o.Quantity;
            double profit = diff * o.Quantity;
            sb.Append('\n');
            sb.Append(string.Join("|", new[]
            {
                o.No.ToString(Inv),
                TicketType,
                o.No.ToString(Inv),
                o.Trader,
                o.Time.ToString(EnUs),
                o.Symbol,
                o.Side.ToString(Inv),
                o.Quantity.ToString(Inv),
                PriceText(o.Price),
                PriceText(o.StopLoss),
                PriceText(o.TakeProfit),
                MoneyText(amount),
                PriceText(current),
                MoneyText(profit),
                (diff / Pip(o.Symbol)).ToString("F1", Inv),
                MoneyText(amount + profit)
            }));
        }
        return sb.ToString();
    }

    private string GetAccount(string trader)
    {
        double balance;
        balances.TryGetValue(trader, out balance);
        double profit = 0, amounts = 0;
        int count = 0, buys = 0, sells = 0;
        foreach (Order o in orders)
        {
            if (o.Trader != trader)
                continue;
            double current = CurrentPrice(o, Symbol(o.Symbol));
            profit += (o.Side == 0 ? current - o.Price : o.Price - current) * o.Quantity;
            amounts += o.Price * o.Quantity;
            count++;
            if (o.Side == 0) buys++; else sells++;
        }
        double equity = balance + profit;
        double margin = amounts / Leverage;
        return string.Join("|", new[]
        {
            MoneyText(balance),
            MoneyText(equity),
            MoneyText(margin),
            MoneyText(equity - margin),
            MoneyText(profit),
            count.ToString(Inv),
            buys.ToString(Inv),
            sells.ToString(Inv)
        });
    }

    private string GetQuote(string symbol)
    {
        SymbolInfo s;
        if (!symbols.TryGetValue(symbol, out s))
            return "unknown symbol " + symbol;
        return "[" + PriceText(s.Bid) + "]";
    }

    private string GetPrice(string symbol, string sideText)
    {
        SymbolInfo s;
        if (!symbols.TryGetValue(symbol, out s))
            return "unknown symbol " + symbol;
        int side;
        if (!TryParseSide(sideText, out side))
            return "unknown side " + sideText;
        return PriceText(side == 0 ? s.Bid : s.Ask);
    }

    private string GetPosition(string trader, string symbol)
    {
        if (!symbols.ContainsKey(symbol))
            return "unknown symbol " + symbol;
        int net = 0;
        foreach (Order o in orders)
        {
            if (o.Trader == trader && o.Symbol == symbol)
                net += o.Side == 0 ? o.Quantity : -o.Quantity;
        }
        return net.ToString(Inv);
    }

    private string Place(Dictionary<string, string> query)
    {
        string trader = Arg(query, "trader");
        string symbol = Arg(query, "symbol");
        string typeText = Arg(query, "type");

        int type;
        if (!int.TryParse(typeText, NumberStyles.Integer, Inv, out type) || (type != 3 && type != 4))
            return "unknown type " + typeText;
        if (!symbols.ContainsKey(symbol))
            return "unknown symbol " + symbol;

        int ticket;
        if (!TryParseInt(Arg(query, "ticket"), 0, out ticket))
            return "bad ticket " + Arg(query, "ticket");
        double sl, tp;
        if (!TryParseDouble(Arg(query, "sl"), out sl))
            return "bad sl " + Arg(query, "sl");
        if (!TryParseDouble(Arg(query, "tp"), out tp))
            return "bad tp " + Arg(query, "tp");

        Order order = null;
        if (ticket != 0)
        {
            order = orders.Find(o => o.No == ticket && o.Trader == trader);
            if (order == null)
                return "unknown ticket " + ticket.ToString(Inv);
        }

        if (type == 4)
        {
            if (order == null)
                return "unknown ticket " + ticket.ToString(Inv);
            order.StopLoss = sl;
            order.TakeProfit = tp;
            return "OK\n" + order.No.ToString(Inv);
        }

        int side;
        if (!TryParseSide(Arg(query, "side"), out side))
            return "unknown side " + Arg(query, "side");
        int qty;
        if (!TryParseInt(Arg(query, "qty"), 0, out qty))
            return "bad qty " + Arg(query, "qty");
        if (qty < 1)
            return "quantity below 1";

        if (order == null)
        {
            SymbolInfo s = symbols[symbol];
            order = new Order
            {
                No = nextOrderNo++,
                Trader = trader,
                Time = DateTime.Now,
                Symbol = symbol,
                Side = side,
                Quantity = qty,
                Price = side == 0 ? s.Ask : s.Bid,
                StopLoss = sl,
                TakeProfit = tp
            };
            orders.Add(order);
        }
        else if (side == order.Side)
        {
            SymbolInfo s = Symbol(order.Symbol);
            double openPrice = side == 0 ? s.Ask : s.Bid;
            order.Price = (order.Price * order.Quantity + openPrice * qty) / (order.Quantity + qty);
            order.Quantity += qty;
        }
        else
        {
            order.Quantity -= qty;
            if (order.Quantity <= 0)
                orders.Remove(order);
        }
        return "OK\n" + order.No.ToString(Inv);
    }

    // ---- user data ----

    private string UserDataList(Dictionary<string, string> query)
    {
        string ns = Arg(query, "ns"), section = Arg(query, "section"), group = Arg(query, "group");
        var keys = new List<string>();
        foreach (UserEntry e in userData)
        {
            if (e.Ns == ns && e.Section == section && e.Group == group)
                keys.Add(e.Key);
        }
        return string.Join("\n", keys);
    }

    private string UserDataGet(Dictionary<string, string> query)
    {
        UserEntry e = FindUserEntry(Arg(query, "ns"), Arg(query, "section"), Arg(query, "group"), Arg(query, "key"));
        return e == null ? "" : e.Value;
    }

    private string UserDataSet(Dictionary<string, string> query, string value)
    {
        string ns = Arg(query, "ns"), section = Arg(query, "section"), group = Arg(query, "group"), key = Arg(query, "key");
        UserEntry e = FindUserEntry(ns, section, group, key);
        if (value.Length == 0)
        {
            if (e != null)
                userData.Remove(e);
        }
        else if (e != null)
        {
            e.Value = value;
        }
        else
        {
            userData.Add(new UserEntry { Ns = ns, Section = section, Group = group, Key = key, Value = value });
        }
        SaveUserData();
        return "OK";
    }

    private UserEntry FindUserEntry(string ns, string section, string group, string key)
    {
        return userData.Find(e => e.Ns == ns && e.Section == section && e.Group == group && e.Key == key);
    }

    // One entry a line: ns, section, group, key, value separated by tabs;
    // backslash, tab, CR and LF inside a field are written as \\, \t, \r, \n.
    private void LoadUserData()
    {
        userData.Clear();
        if (!File.Exists(userDataFile))
            return;
        foreach (string line in File.ReadAllLines(userDataFile, Utf8))
        {
            if (line.Length == 0)
                continue;
            string[] f = line.Split('\t');
            if (f.Length != 5)
                continue;
            userData.Add(new UserEntry
            {
                Ns = Unescape(f[0]),
                Section = Unescape(f[1]),
                Group = Unescape(f[2]),
                Key = Unescape(f[3]),
                Value = Unescape(f[4])
            });
        }
    }

    private void SaveUserData()
    {
        var sb = new StringBuilder();
        foreach (UserEntry e in userData)
        {
            sb.Append(Escape(e.Ns)).Append('\t')
              .Append(Escape(e.Section)).Append('\t')
              .Append(Escape(e.Group)).Append('\t')
              .Append(Escape(e.Key)).Append('\t')
              .Append(Escape(e.Value)).Append('\n');
        }
        File.WriteAllText(userDataFile, sb.ToString(), Utf8);
    }

    private static string Escape(string s)
    {
        return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
    }

    private static string Unescape(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                char n = s[++i];
                if (n == 't') sb.Append('\t');
                else if (n == 'r') sb.Append('\r');
                else if (n == 'n') sb.Append('\n');
                else sb.Append(n);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    // ---- data file ----

    // Reads trader and symbol lines whenever the file's last-write time changes;
    // order lines only at start.
    private void LoadDataFile(bool withOrders)
    {
        DateTime time = File.GetLastWriteTimeUtc(dataFile);
        if (!withOrders && time == dataFileTime)
            return;

        var newSymbols = new Dictionary<string, SymbolInfo>();
        var newBalances = new Dictionary<string, double>();
        var newOrders = new List<Order>();
        string[] lines = File.ReadAllLines(dataFile, Utf8);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            string[] f = line.Split('|');
            string where = Path.GetFileName(dataFile) + " line " + (i + 1).ToString(Inv);
            if (f[0] == "trader" && f.Length == 3)
            {
                newBalances[f[1]] = ParseDouble(f[2], where);
            }
            else if (f[0] == "symbol" && f.Length == 4)
            {
                newSymbols[f[1]] = new SymbolInfo { Bid = ParseDouble(f[2], where), Spread = ParseDouble(f[3], where) };
            }
            else if (f[0] == "order" && f.Length == 10)
            {
                newOrders.Add(new Order
                {
                    No = (int)ParseDouble(f[1], where),
                    Trader = f[2],
                    Time = DateTime.ParseExact(f[3], "yyyy-MM-dd HH:mm:ss", Inv),
                    Symbol = f[4],
                    Side = (int)ParseDouble(f[5], where),
                    Quantity = (int)ParseDouble(f[6], where),
                    Price = ParseDouble(f[7], where),
                    StopLoss = ParseDouble(f[8], where),
                    TakeProfit = ParseDouble(f[9], where)
                });
            }
            else
            {
                throw new FormatException(where + ": cannot read \"" + line + "\"");
            }
        }

        symbols = newSymbols;
        balances = newBalances;
        if (withOrders)
        {
            orders.Clear();
            orders.AddRange(newOrders);
            foreach (Order o in orders)
                nextOrderNo = Math.Max(nextOrderNo, o.No + 1);
        }
        dataFileTime = time;
    }

    // ---- helpers ----

    private SymbolInfo Symbol(string symbol)
    {
        SymbolInfo s;
        if (!symbols.TryGetValue(symbol, out s))
            throw new InvalidOperationException("no price for symbol " + symbol);
        return s;
    }

    private static double CurrentPrice(Order o, SymbolInfo s)
    {
        return o.Side == 0 ? s.Bid : s.Ask;
    }

    private static double Pip(string symbol)
    {
        return symbol.EndsWith("JPY") || symbol.StartsWith("XAU") ? 0.01 : 0.0001;
    }

    private static string PriceText(double value)
    {
        return (Math.Round(value, 5) + 0.0).ToString("F5", Inv);
    }

    private static string MoneyText(double value)
    {
        return (Math.Round(value, 2) + 0.0).ToString("F2", Inv);
    }

    private static double ParseDouble(string text, string where)
    {
        double value;
        if (!double.TryParse(text, NumberStyles.Float, Inv, out value))
            throw new FormatException(where + ": bad number \"" + text + "\"");
        return value;
    }

    private static bool TryParseDouble(string text, out double value)
    {
        if (text.Length == 0)
        {
            value = 0;
            return true;
        }
        return double.TryParse(text, NumberStyles.Float, Inv, out value);
    }

    private static bool TryParseInt(string text, int emptyValue, out int value)
    {
        if (text.Length == 0)
        {
            value = emptyValue;
            return true;
        }
        return int.TryParse(text, NumberStyles.Integer, Inv, out value);
    }

    private static bool TryParseSide(string text, out int side)
    {
        return int.TryParse(text, NumberStyles.Integer, Inv, out side) && (side == 0 || side == 1);
    }

    private static string Arg(Dictionary<string, string> query, string name)
    {
        string value;
        return query.TryGetValue(name, out value) ? value : "";
    }

    private static Dictionary<string, string> ParseQuery(string text)
    {
        var result = new Dictionary<string, string>();
        foreach (string part in text.Split('&'))
        {
            if (part.Length == 0)
                continue;
            int eq = part.IndexOf('=');
            string name = eq < 0 ? part : part.Substring(0, eq);
            string value = eq < 0 ? "" : part.Substring(eq + 1);
            result[Decode(name)] = Decode(value);
        }
        return result;
    }

    private static string Decode(string s)
    {
        return Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0], Inv) : 8765;
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        var server = new StubServer(Path.Combine(dir, "server-data.txt"), Path.Combine(dir, "userdata.txt"));
        server.Start(port);
        Console.WriteLine("listening on http://127.0.0.1:" + port.ToString(Inv) + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
