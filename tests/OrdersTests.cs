/*
 * Tests the orders view against a running order server. The tests send text queries with
 * RequestSender and move prices by rewriting the server's data file of quotes. Each test opens its
 * own orders, drives the grid, its context menu and its order dialog, and compares what the grid
 * shows with what the server reports. Every order opened is closed again in finally, so the tests
 * leave no positions behind; quotes and settings changed by a test are restored the same way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MOMS.Comm.Common;
using MOMS.OMS.Presenters;
using M4.Properties;
using Xunit;
using static Ui;
using E = OrdersView.OrderEnums;
using R = OrdersView.OrderRequest;

public class OrdersTests
{
    /// <summary>
    /// Flags for the private instance members that the tests read or call by reflection.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static OrdersTests() { Ui.Run(() => { }); } // starts the server stand-in

    static string Send(string q) => new RequestSender().Send(q);
    /// <summary>
    /// Side 0 buys and 1 sells. Ticket 0 opens a new order, and any other ticket trades on that
    /// order. "more" appends extra query fields such as sl and tp.
    /// </summary>
    static string Place(string sym, int side, int qty, int ticket, string more = "") =>
        Send("place?trader=demo1&symbol=" + sym + "&side=" + side + "&qty=" + qty + "&ticket=" + ticket + "&type=3" + more);
    /// <summary>
    /// The first two reply lines are skipped, and field 0 of each line is the order number. It
    /// returns null once the server no longer lists the order.
    /// </summary>
    static string[] ServerOrder(int no) => Send("orders?trader=demo1").Split('\n').Skip(2).Select(l => l.Split('|')).FirstOrDefault(f => f[0] == no.ToString());
    // field 2 (bid) or 3 (spread) of the symbol's line in the server's data file
    static double Quote(string sym, int field) => double.Parse(File.ReadAllLines(Ui.DataFile).First(l => l.StartsWith("symbol|" + sym + "|")).Split('|')[field], Inv);

    /// <summary>
    /// Writes the new bid with five decimals and keeps field 3, the spread, so the ask moves with
    /// the bid.
    /// </summary>
    static void SetBid(string sym, double bid)
    {
        File.WriteAllLines(Ui.DataFile + ".tmp", File.ReadAllLines(Ui.DataFile).Select(l => l.StartsWith("symbol|" + sym + "|") ? "symbol|" + sym + "|" + bid.ToString("F5", Inv) + "|" + l.Split('|')[3] : l));
        File.Replace(Ui.DataFile + ".tmp", Ui.DataFile, null); // the server never sees half a file
    }

    static double Num(object v) => Convert.ToDouble(v);
    static object[] Cells(DataGridViewRow r, params int[] i) => i.Select(c => r.Cells[c].Value).ToArray();
    /// <summary>
    /// Rows are matched on the text of cell 0, so an order number and a string id both work. It
    /// returns null when no row matches.
    /// </summary>
    static DataGridViewRow Row(DataGridView g, object no) => g.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => Convert.ToString(r.Cells[0].Value) == no.ToString());
    static void Click(OrdersView view, string item) => Field<ToolStripMenuItem>(view, item).PerformClick();

    /// <summary>
    /// The menu handlers read the row from the private rowIndex_toolstrip field and not from the
    /// selection, so both are set.
    /// </summary>
    static DataGridViewRow Select(OrdersView view, DataGridView grid, int no)
    {
        grid.ClearSelection();
        Row(grid, no).Selected = true;
        typeof(OrdersView).GetField("rowIndex_toolstrip", Private).SetValue(view, Row(grid, no).Index);
        return Row(grid, no);
    }

    static void InView(Action<HostContext, OrdersView, DataGridView> body) => Ui.Run(() =>
    {
        using (HostContext host = Ui.NewHost())
        {
            Ui.ShowDocument(host.GetOrdersView());
            body(host, host.GetOrdersView(), Field<DataGridView>(host.GetOrdersView(), "OrdersGrid"));
        }
    });

    // opens an order of demo1 for the body, then closes what is left of it
    static void WithOrder(string sym, int side, int qty, Action<HostContext, OrdersView, DataGridView, int> body, string more = "")
    {
        int no = int.Parse(Place(sym, side, qty, 0, more).Split('\n')[1]);
        try { InView((host, view, grid) => body(host, view, grid, no)); }
        finally { Place(sym, 1 - side, 100000, no); }
    }

    [Fact]
    public void LoadingShowsTheServersOrdersByProfitOrItsMessage()
    {
        WithOrder("XAUUSD", 0, 1, (host, view, grid, no) => // bought at the ask, valued at the bid: a loss
        {
            // The same query the view loads from, so every server line must have exactly one grid
            // row.
            string[][] lines = Send("orders?trader=demo1").Split('\n').Skip(2).Select(l => l.Split('|')).ToArray();
            Assert.Equal(lines.Length, grid.Rows.Count);
            foreach (string[] f in lines)
            {
                // Cell 3 is the time from field 4, read as US text, cell 4 is the symbol with a
                // slash after three letters, and cell 5 is the side text for field 6.
                Assert.Equal(new object[] { f[0], f[1], f[2], DateTime.Parse(f[4], new CultureInfo("en-US")), f[5].Insert(3, "/"), f[6] == "0" ? "1932584659" : "1932590822" },
                    Cells(Row(grid, f[0]), 0, 1, 2, 3, 4, 5));
                // Cells 6 to 14 are fields 7 to 15 as numbers.
                Assert.Equal(f.Skip(7).Select(v => double.Parse(v, Inv)), Cells(Row(grid, f[0]), 6, 7, 8, 9, 10, 11, 12, 13, 14).Select(Num));
            }
            // Rows are grouped by the sign of field 13. Rows of each group must share one colour,
            // and the two colours must differ.
            var colours = lines.ToLookup(f => double.Parse(f[13], Inv) >= 0, f => Row(grid, f[0]).DefaultCellStyle.ForeColor);
            Assert.NotEqual(Assert.Single(colours[true].Distinct()), Assert.Single(colours[false].Distinct()));
        });
        // With the server stopped, a new host shows its load message instead of rows.
        Ui.StopServer();
        try { Ui.Run(() => { using (Ui.NewHost()) Assert.Contains("1932583928", Ui.Messages); }); }
        finally { Ui.RestartServer(); }
    }

    [Fact]
    public void RefreshFollowsPricesAndTheAccountReachesTheStatusBar()
    {
        double bid = Quote("EURUSD", 2);
        try { WithOrder("EURUSD", 0, 10, (host, view, grid, no) =>
        {
            SetBid("EURUSD", bid + 0.01);
            // Waits up to 8 s for the view's refresh to show the new bid in cell 11.
            Assert.True(Ui.Pump(() => Math.Abs(Num(Row(grid, no).Cells[11].Value) - (bid + 0.01)) < 1e-9, 8000));
            // Cell 12 is (new bid − cell 7 price) × the quantity of 10, checked to one decimal.
            Assert.Equal((bid + 0.01 - Num(Row(grid, no).Cells[7].Value)) * 10, Num(Row(grid, no).Cells[12].Value), 1);
            string account = Send("account?trader=demo1").Replace('|', ' ');
            // The account reply, with its "|" separators turned into spaces, must reach the second
            // item of the status strip.
            ToolStripItem label = host.Controls.OfType<StatusStrip>().Single().Items[1];
            Assert.True(Ui.Pump(() => label.Text == account, 8000));
        }); }
        finally { SetBid("EURUSD", bid); }
    }

    [Fact]
    public void MenuOpeningAsksAndSelectSymbolReachesTheMainWindow()
    {
        // The symbol setting is saved here because selectSymbol overwrites it.
        string old = Settings.Default.Symbol;
        try { WithOrder("USDJPY", 1, 1, (host, view, grid, no) =>
        {
            Select(view, grid, no);
            // Opening the menu asks once whether to edit the selected order.
            Field<ContextMenuStrip>(view, "GridContextMenu").Show(grid, new Point(5, 5));
            Field<ContextMenuStrip>(view, "GridContextMenu").Close();
            Assert.Equal(new[] { "Do you want to Edit the Order \"" + no + "\" for Order ID USD/JPY?" }, Ui.Messages);
            Click(view, "selectSymbolMenuItem");
            Assert.Equal(new[] { "USD/JPY", "USD/JPY" }, new[] { Settings.Default.Symbol, Ui.Status(host) });
        }); }
        finally { Settings.Default.Symbol = old; }
    }

    // a right-click as the toolkit handles it: the button's messages go through the grid's WndProc
    static void RightClick(OrdersView view, DataGridView grid, int no)
    {
        // A point 5 px inside the symbol cell of the order's row.
        Rectangle cell = grid.GetCellDisplayRectangle(4, Row(grid, no).Index, false);
        RightClick(view, grid, new Point(cell.X + 5, cell.Y + 5));
    }

    static void RightClick(OrdersView view, DataGridView grid, Point at)
    {
        // A wParam of 2 is MK_RBUTTON, and lParam packs y into the high word and x into the low
        // word.
        foreach (int message in new[] { 0x204, 0x205 }) // WM_RBUTTONDOWN, WM_RBUTTONUP
            typeof(Control).GetMethod("WndProc", Private).Invoke(grid, new object[] { Message.Create(grid.Handle, message, (IntPtr)2, (IntPtr)(at.Y << 16 | at.X)) });
        Field<ContextMenuStrip>(view, "GridContextMenu").Close();
    }

    [Fact]
    public void TheMenuActsOnTheRowRightClicked()
    {
        WithOrder("EURUSD", 0, 1, (host, view, grid, first) =>
        {
            // A second order with the same stop loss and take profit, so the menu's effect shows
            // on one order only.
            int second = int.Parse(Place("EURUSD", 0, 1, 0, "&sl=1.07&tp=1.1").Split('\n')[1]);
            try
            {
                // Reloads so that the grid also lists the second order.
                view.LoadOrders("", "");
                RightClick(view, grid, first);
                RightClick(view, grid, second);
                // Segregate acts on the order right-clicked last, the second, whose edit question
                // is message 1.
                Click(view, "segregrateToolStripMenuItem");
                Assert.Equal("Do you want to Edit the Order \"" + second + "\" for Order ID EUR/USD?", Ui.Messages[1]);
                // Field 9 is the stop loss: only the second order loses it.
                Assert.Equal(new[] { 1.07, 0 }, new[] { first, second }.Select(no => double.Parse(ServerOrder(no)[9], Inv)));

                // The last row, clicked and right-clicked, is closed: the reload selects no row, and a right-click below the rows asks nothing.
                typeof(OrdersView).GetField("SelectedIndex", Private).SetValue(view, Row(grid, second).Index);
                Place("EURUSD", 1, 100000, second);
                view.LoadOrders("", "");
                Assert.Equal(0, grid.SelectedRows.Count);
                int asked = Ui.Messages.Count;
                // A point near the bottom of the grid, below the remaining rows.
                RightClick(view, grid, new Point(5, grid.Height - 5));
                Assert.Equal(asked, Ui.Messages.Count);
            }
            finally { Place("EURUSD", 1, 100000, second); }
        }, "&sl=1.07&tp=1.1");
    }

    [Fact]
    public void UpdateOrderDialogTradesAndKeepsBadInputOpen()
    {
        WithOrder("GBPUSD", 0, 3, (host, view, grid, no) =>
        {
            DataGridViewRow row = Select(view, grid, no);
            decimal ask = Convert.ToDecimal(AppHelper.GetPrice("GBPUSD", BuySell.Ask));
            var seen = new List<object>();
            // The handler walks the dialog through two bad inputs and then a good one, recording
            // what it sees.
            Ui.OnDialog = f =>
            {
                NumericUpDown price = Field<NumericUpDown>(f, "numPrice"), qty = Field<NumericUpDown>(f, "numQty");
                Action ok = Field<Button>(f, "btnOK").PerformClick;
                seen.AddRange(new object[] { Field<TextBox>(f, "txtSymbol").Text, Field<RadioButton>(f, "rbBuy").Checked, price.Value, qty.Value });
                // Quantity 0 is refused with a range error, and the dialog stays open with
                // DialogResult None.
                qty.Value = 0; ok(); seen.Add(f.DialogResult);
                // A price of 0 fails OrderInfo validation, and the dialog again stays open.
                qty.Value = 2; price.Value = 0; ok(); seen.Add(f.DialogResult);
                // The dialog refreshes its price to the current ask within 3 s.
                seen.Add(Ui.Pump(() => price.Value == ask, 3000)); // the dialog's own refresh
                ok();
            };
            // Double-clicking the symbol cell opens the update dialog for the row.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", Private).Invoke(grid, new object[] { new DataGridViewCellEventArgs(4, row.Index) });
            Assert.Equal(new object[] { "GBP/USD", true, Convert.ToDecimal(Num(row.Cells[7].Value)), 3m, DialogResult.None, DialogResult.None, true }, seen);
            Assert.Equal(new[] { "Order qty range error!", new OrderInfo { Symbol = "GBPUSD" }.Validate(), "OK " + no }, Ui.Messages);
            // A buy of 2 on the 3 held leaves 5.
            Assert.Equal(5, Num(Row(grid, no).Cells[6].Value));
            Ui.Messages.Clear();
            // With the server stopped, the menu shows a message and opens no dialog.
            Ui.StopServer();
            Ui.OnDialog = f => Ui.Messages.Add("a dialog");
            try { Click(view, "updateOrderToolStripMenuItem"); }
            finally { Ui.RestartServer(); }
            Assert.Equal(new[] { "1932590807" }, Ui.Messages);
        });
    }

    [Fact]
    public void SoldOrderClosesPartOfTheOrder()
    {
        // a quantity above 100 and prices above 10000
        double old = Quote("XAUUSD", 2);
        // The price is set above 10000 before the order opens, so prices of that size go through
        // the dialog.
        SetBid("XAUUSD", 12000.5);
        try { WithOrder("XAUUSD", 0, 150, (host, view, grid, no) =>
        {
            Select(view, grid, no);
            decimal bid = 12000.5m;
            var seen = new List<object>();
            Ui.OnDialog = f =>
            {
                // Sell is preset, the quantity starts at the whole 150, and the price must reach
                // the bid.
                seen.AddRange(new object[] { Field<RadioButton>(f, "rbSell").Checked, Field<NumericUpDown>(f, "numQty").Value, Ui.Pump(() => Field<NumericUpDown>(f, "numPrice").Value == bid, 3000) });
                Field<NumericUpDown>(f, "numQty").Value = 2;
                Field<Button>(f, "btnOK").PerformClick();
            };
            Click(view, "soldOrderToolStripMenuItem");
            Assert.Equal(new object[] { true, 150m, true }, seen);
            // 150 − 2 = 148 remain.
            Assert.Equal(148, Num(Row(grid, no).Cells[6].Value));
        }); }
        finally { SetBid("XAUUSD", old); }
    }

    [Fact]
    public void TheRefreshRunsOnTheViewsThreadAndStopsWithIt()
    {
        System.Timers.Timer timer = null;
        InView((host, view, grid) =>
        {
            // The single System.Timers.Timer among the view's components drives the refresh.
            timer = Field<System.ComponentModel.IContainer>(view, "components").Components.OfType<System.Timers.Timer>().Single();
            // With the view as its SynchronizingObject, the timer's Elapsed handler is marshalled
            // to the view's thread.
            Assert.Same(view, timer.SynchronizingObject);
            Assert.True(timer.Enabled);
        });
        // Disposing the host stops the timer.
        Assert.False(timer.Enabled);
    }

    [Fact]
    public void SegregateKeepsTakeProfitAndChangeKeepsStopLoss()
    {
        WithOrder("GBPUSD", 0, 2, (host, view, grid, no) =>
        {
            Select(view, grid, no);
            Click(view, "segregrateToolStripMenuItem");
            // Segregate shows its message and then the server's reply for the order.
            Assert.Equal(new[] { "1932590827", "OK " + no }, Ui.Messages);
            // Cell 8 is the stop loss and cell 9 the take profit: segregate clears the stop loss
            // and keeps the take profit.
            Assert.Equal(new[] { 0, 1.28 }, Cells(Row(grid, no), 8, 9).Select(Num));
            // Type 4 sets both stops back on the server, so that change starts from the same
            // state.
            Send("place?trader=demo1&symbol=GBPUSD&ticket=" + no + "&type=4&sl=1.26&tp=1.28");
            view.LoadOrders("", "");
            Select(view, grid, no);
            Click(view, "changeOrderToolStripMenuItem");
            // Change does the opposite: it keeps the stop loss and clears the take profit.
            Assert.Equal(new[] { 1.26, 0 }, Cells(Row(grid, no), 8, 9).Select(Num));
        }, "&sl=1.26&tp=1.28");
    }

    [Fact]
    public void QuoteAndPositionAreTheServersFigures()
    {
        double before = 0;
        // The position is read before the order exists, so the check works whatever the account
        // already holds.
        InView((host, view, grid) => before = view.GetPositionValue("EUR/USD"));
        WithOrder("EURUSD", 1, 4, (host, view, grid, no) =>
        {
            Assert.Equal(Quote("EURUSD", 2), view.GetQuoteValue("EURUSD"));
            // Selling 4 lowers the position by 4.
            Assert.Equal(before - 4, view.GetPositionValue("EUR/USD"));
        });
    }

    [Fact]
    public void AddOrUpdateOrderAddsAndUpdatesRowsAndAnnounces()
    {
        bool old = Settings.Default.Announce;
        try { InView((host, view, grid) =>
        {
            // Every row gets the same time, kinds and last argument; only the fields the test
            // varies are parameters.
            Action<string, E.OrderStatus, string, E.PositionSide, int, double> add = (id, status, sym, side, qty, price) =>
                view.AddOrUpdateOrder(id, status, sym, DateTime.MinValue, side, qty, price, R.StopKind.Market, R.OrderKind.Day, 0);
            Settings.Default.Announce = false;
            add("T-1", E.OrderStatus.Pending, "EUR/USD", E.PositionSide.LongSide, 5, 1.5);
            // Cells 1, 4, 5, 6 and 7 are the status, symbol, side text, quantity and price.
            Assert.Equal(new object[] { "Pending", "EUR/USD", "1932584659", 5, 1.5 }, Cells(Row(grid, "T-1"), 1, 4, 5, 6, 7));
            Assert.Equal("193259049751932590670EUR/USD1932575093", Ui.Status(host));
            // a row that the server does not hold has no ticket number to update: the double-click says so
            grid.ClearSelection();
            Row(grid, "T-1").Selected = true;
            Ui.OnDialog = f => Ui.Messages.Add("a dialog");
            // The row comes from AddOrUpdateOrder, not the server, so the double-click gives one
            // message and opens no dialog.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", Private).Invoke(grid, new object[] { new DataGridViewCellEventArgs(4, Row(grid, "T-1").Index) });
            Assert.Single(Ui.Messages);
            Settings.Default.Announce = true;
            add("T-2", E.OrderStatus.Pending, "GBP/USD", E.PositionSide.ShortSide, 1, 2);
            Assert.Equal("ShortSide1932582629GBP/USD19325906552", Ui.Status(host));
            // the current prices: a buy is valued at the bid, a sell at the ask
            Assert.Equal(new[] { Quote("EURUSD", 2), Quote("GBPUSD", 2) + Quote("GBPUSD", 3) }, new[] { "T-1", "T-2" }.Select(t => Num(Row(grid, t).Cells[11].Value)));
            // "t-1" finds the T-1 row, so the id match ignores case. An Unknown side and a zero
            // quantity and price leave the old values, while the status and symbol change.
            add("t-1", E.OrderStatus.Filled, "EUR/GBP", E.PositionSide.Unknown, 0, 0);
            Assert.Equal(new object[] { "Filled", "EUR/GBP", "1932584659", 5, 1.5 }, Cells(Row(grid, "T-1"), 1, 4, 5, 6, 7));
            Assert.Equal("1932590569Filled1932590485EUR/GBP1932575093", Ui.Status(host));
        }); }
        finally { Settings.Default.Announce = old; }
    }

    [Fact]
    public void ARefusedOrderIsShownAsAnError()
    {
        InView((host, view, grid) =>
        {
            // The ticket is not on the server, so the server's refusal text is shown as a message.
            Field<OrdersPresenter>(view, "_ordersPresenter").PlaceOrder(new OrderInfo { Symbol = "EURUSD", Price = 1, Quantity = 1, OrderTypeReal = TradeType.Fx5Trading, TicketId = 987654 });
            Assert.Equal(new[] { "unknown ticket 987654" }, Ui.Messages);
        });
    }

    [Fact]
    public void ValidationSideTextsStatusNamesAndSymbolForms()
    {
        // Validation passes only with a symbol and a positive price; a missing or empty symbol, a
        // zero price and a negative price all fail.
        Assert.Equal(new[] { true, false, false, false, false }, new[] { new OrderInfo { Symbol = "EURUSD", Price = 0.0001m }, new OrderInfo { Price = 1 },
            new OrderInfo { Symbol = "", Price = 1 }, new OrderInfo { Symbol = "EURUSD" }, new OrderInfo { Symbol = "EURUSD", Price = -1 } }.Select(o => o.Validate() == ""));
        // Bid and LongSide give one text, Ask and ShortSide another; the sell pair is compared in
        // lower case.
        Assert.Equal(new[] { "1932584659", "1932584659", "1932590822", "1932590822", "Unknown" }, new[] { E.ToText(BuySell.Bid), E.ToText(E.PositionSide.LongSide),
            E.ToText(BuySell.Ask).ToLower(), E.ToText(E.PositionSide.ShortSide).ToLower(), E.ToText(E.PositionSide.Unknown) });
        // Every status survives a round trip through its text.
        foreach (E.OrderStatus s in Enum.GetValues(typeof(E.OrderStatus)))
            Assert.Equal(s, E.ParseStatus(E.ToText(s)));
        // Texts that name no status, including a number and an empty string, give Unknown.
        Assert.All(new[] { "4", "closed", "", "Fx5" }, t => Assert.Equal(E.OrderStatus.Unknown, E.ParseStatus(t)));
        // FormatSymbol adds the slash and ToMomsSymbol removes it; both leave a symbol already in
        // their form as it is.
        Assert.Equal(new[] { "EUR/USD", "EUR/USD", "EURUSD", "EURUSD" }, new[] { AppHelper.FormatSymbol("EURUSD"), AppHelper.FormatSymbol("EUR/USD"),
            AppHelper.ToMomsSymbol("EUR/USD"), AppHelper.ToMomsSymbol("EURUSD") });
    }

    [Fact]
    public void TheServerAddsAveragesAndClosesOnATicket()
    {
        double bid = Quote("GBPUSD", 2), ask = bid + Quote("GBPUSD", 3);
        int no = int.Parse(Place("GBPUSD", 0, 2, 0).Split('\n')[1]);
        try
        {
            SetBid("GBPUSD", bid + 0.01);
            Place("GBPUSD", 0, 3, no);
            // The second buy is at the raised ask. If ask is 1.2700, the average is (2×1.2700 +
            // 3×1.2800)/5 = 1.2760. Field 13 is the difference times 5, and field 14 is the
            // difference in units of 0.0001.
            double avg = (ask * 2 + (ask + 0.01) * 3) / 5, diff = bid + 0.01 - avg;
            Assert.Equal(new[] { "5", avg.ToString("F5", Inv), (bid + 0.01).ToString("F5", Inv), (diff * 5).ToString("F2", Inv), (diff / 0.0001).ToString("F1", Inv) },
                new[] { 7, 8, 12, 13, 14 }.Select(i => ServerOrder(no)[i]));
            // A partial sell lowers the quantity and leaves the average price alone.
            Place("GBPUSD", 1, 2, no);
            Assert.Equal(new[] { "3", avg.ToString("F5", Inv) }, ServerOrder(no).Skip(7).Take(2));
            Place("GBPUSD", 1, 3, no);
            // Selling the last 3 closes the order, so the server no longer lists it.
            Assert.Null(ServerOrder(no));
            int sell = int.Parse(Place("GBPUSD", 1, 100, 0).Split('\n')[1]); // a sell opens at the bid and is valued at the ask
            string[] f = ServerOrder(sell);
            Place("GBPUSD", 0, 100, sell);
            // A sell opens at the bid and is valued at the ask, so its profit is (bid − ask) ×
            // 100.
            Assert.Equal(new[] { (bid + 0.01).ToString("F5", Inv), (ask + 0.01).ToString("F5", Inv), "-0.03" }, new[] { f[8], f[12], f[13] });
        }
        finally { SetBid("GBPUSD", bid); Place("GBPUSD", 1, 100000, no); }
    }
}
