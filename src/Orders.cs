/*
 * Turns orders into query strings for the order server, sends them over HTTP and acts on the text
 * reply. OrdersPresenter.PlaceOrder formats an OrderInfo into a place query. RequestSender appends
 * that query to ServerUrl from the user settings and reads the reply as UTF-8. The presenter then
 * logs the outcome and, on success, has the view reload its orders. AppHelper converts symbols
 * between the slashed and unslashed forms and fetches prices.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using MOMS.Comm.Common;
using MOMS.SampleClient.Views;

namespace MOMS.Comm.Common
{
    public enum BuySell
    {
        Bid = 0,
        Ask = 1
    }

    public enum TradeType
    {
        Fx5Trading = 3,
        /// <summary>Changes the stop-loss and take-profit of a ticket.</summary>
        ChangeStopLossTakeProfit = 4
    }

    public sealed class OrderInfo
    {
        public string Symbol;
        public decimal Price;
        public int Quantity;
        public BuySell OrderType;
        public TradeType OrderTypeReal;
        public int TicketId;
        public DateTime AcceptedAd;
        public decimal TP;
        public decimal SL;

        /// <summary>Returns "" for a valid order, else what is wrong with it.</summary>
        public string Validate()
        {
            // Checks run in this order, so a blank symbol with a price of 0 reports only the
            // symbol; no other field is checked.
            if (string.IsNullOrEmpty(Symbol))
                return "Symbol is empty!";
            if (Price <= 0M)
                return "Price must be above 0!";
            return string.Empty;
        }
    }

    /// <summary>Sends a query to the order server (Settings.ServerUrl) and returns its reply.</summary>
    public sealed class RequestSender
    {
        public string Send(string query)
        {
            // The query is appended to ServerUrl with nothing between them, so the setting must
            // end in a slash; a new WebClient is made and disposed for each call.
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(M4.Properties.Settings.Default.ServerUrl + query);
            }
        }
    }

    public sealed class ResultValue
    {
        private readonly string text;

        public ResultValue(string text)
        {
            this.text = text;
        }

        public string GetValue()
        {
            return text.Trim();
        }
    }

    /// <summary>Constructed at the start of each orders load; it holds nothing.</summary>
    public sealed class SessionGuard
    {
    }

    public static class NumberParser
    {
        public static decimal ToDecimal(object value)
        {
            decimal result;
            // Null or unparsable input gives 0; parsing uses a dot as the decimal separator and
            // allows exponents, so "1.5e2" gives 150 while "1,5" gives 0.
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0M;
        }

        public static double ToNumber(object value)
        {
            return (double)ToDecimal(value);
        }
    }

    public static class AppHelper
    {
        public const string OrdersQuery = "orders?trader={0}&from={1}&to={2}";
        public const string AccountQuery = "account?trader={0}";

        /// <summary>The server's bid (BuySell.Bid) or ask price of a symbol in either form.</summary>
        public static double GetPrice(string symbol, BuySell side)
        {
            // The symbol may come in either form, so ("EUR/USD", Ask) sends symbol=EURUSD&side=1;
            // a reply that is not a bare invariant number makes double.Parse throw.
            string query = "price?symbol=" + Uri.EscapeDataString(ToMomsSymbol(symbol)) + "&side=" + (int)side;
            return double.Parse(new RequestSender().Send(query), CultureInfo.InvariantCulture);
        }

        /// <summary>Server form to shown form: EURUSD becomes EUR/USD.</summary>
        public static string FormatSymbol(string symbol)
        {
            // Only a six-character symbol gets a slash, so an already slashed "EUR/USD", seven
            // characters long, is returned unchanged.
            return symbol.Length == 6 ? symbol.Substring(0, 3) + "/" + symbol.Substring(3) : symbol;
        }

        /// <summary>Shown form to server form: EUR/USD becomes EURUSD.</summary>
        public static string ToMomsSymbol(string symbol)
        {
            return symbol.Replace("/", string.Empty);
        }

        public static ResultValue ParseResult(string text)
        {
            return new ResultValue(text);
        }
    }
}

namespace MOMS.SampleClient.Views
{
    public interface IOrdersView
    {
        void LogInfo(string format, object[] args);
        void LogError(string format, object[] args);
        void LoadOrders(string from, string to);
    }
}

namespace MOMS.OMS.Presenters
{
    public sealed class OrdersPresenter
    {
        private readonly IOrdersView view;

        public OrdersPresenter(IOrdersView view)
        {
            this.view = view;
        }

        /// <summary>Sends the order; the view reloads its orders when the server accepts it.</summary>
        public void PlaceOrder(OrderInfo order)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            // Only the trader id and the symbol are escaped; numbers use the invariant culture, so
            // a price of 1.2345M is sent as 1.2345 in any locale, and a stop-loss change goes out
            // as type=4.
            string query = string.Format(ci, "place?trader={0}&symbol={1}&side={2}&qty={3}&price={4}&ticket={5}&type={6}&sl={7}&tp={8}",
                Uri.EscapeDataString(M4.Properties.Settings.Default.TraderId), Uri.EscapeDataString(AppHelper.ToMomsSymbol(order.Symbol)),
                (int)order.OrderType, order.Quantity, order.Price, order.TicketId, (int)order.OrderTypeReal, order.SL, order.TP);
            string[] lines;
            try
            {
                // Empty lines are dropped, so "OK\n7\n" gives two lines; a carriage return before
                // a newline stays on its line, so "OK\r" would not match OK.
                lines = new RequestSender().Send(query).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception e)
            {
                view.LogError("{0}", new object[] { e.Message });
                return;
            }

            // Success needs at least two lines with the first exactly OK; only then is the view
            // told to reload, with empty from and to values.
            if (lines.Length > 1 && lines[0] == "OK")
            {
                view.LogInfo("{0} {1}", new object[] { lines[0], lines[1] });
                view.LoadOrders(string.Empty, string.Empty);
            }
            else
            {
                // A reply of OK alone also lands here and is logged as an error; an empty reply
                // logs an empty text.
                view.LogError("{0}", new object[] { lines.Length > 0 ? lines[0] : string.Empty });
            }
        }
    }
}
