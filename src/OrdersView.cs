/*
 * Declares the orders grid's fifteen columns and two nested types that hold order fields and turn
 * order enums into the text stored in grid cells and read back from it. InitializeComponent
 * creates the columns in this order, and the positional Rows.Add calls fill them by that order.
 * Status text written by ToText is later parsed by ParseStatus, so the two must stay matched.
 */
using System;
using System.Windows.Forms;
using MOMS.SampleClient.Views;

public sealed partial class OrdersView : UserControl, IOrdersView
{
    #region Columns
    /// <summary>
    /// Column order matters: LoadOrders adds fifteen values by position, and AddOrUpdateOrder adds
    /// eight, which leaves the columns from stop loss onward empty.
    /// </summary>
    private DataGridViewTextBoxColumn orderIdCol;
    private DataGridViewTextBoxColumn ticketTypeCol;
    private DataGridViewTextBoxColumn ticketIdCol;
    private DataGridViewTextBoxColumn orderTimeCol;
    private DataGridViewTextBoxColumn symbolCol;
    private DataGridViewTextBoxColumn sideCol;
    private DataGridViewTextBoxColumn quantityCol;
    private DataGridViewTextBoxColumn priceCol;
    private DataGridViewTextBoxColumn stopLossCol;
    private DataGridViewTextBoxColumn takeProfitCol;
    private DataGridViewTextBoxColumn amountCol;
    private DataGridViewTextBoxColumn currentPriceCol;
    private DataGridViewTextBoxColumn profitCol;
    private DataGridViewTextBoxColumn pointsCol;
    private DataGridViewTextBoxColumn totalCol;
    #endregion

    public sealed partial class OrderRequest
    {
        public string Symbol;
        public OrderKind TimeInForce;
        public double Price;
        public StopKind Kind;
        public string OrderId;
        public string Reference;
        public int Quantity;
        public OrderEnums.PositionSide Side;
        public string Account;
        public string Note;
        public DateTime OpenedAt;
        public DateTime ExpiresAt;
        public OrderEnums.OrderStatus Status;

        public enum StopKind
        {
            /// <summary>
            /// AddOrUpdateOrder leaves the stop price out of the type text only for Market.
            /// </summary>
            Market,
            Limit,
            Stop,
            StopLimit,
        }

        public enum OrderKind
        {
            Day,
            GoodTillCancel,
            GoodTillDate,
            ImmediateOrCancel,
        }

        public static string ToText(StopKind kind)
        {
            return kind.ToString();
        }

        public static string ToText(OrderKind kind)
        {
            return kind.ToString();
        }
    }

    public sealed partial class OrderEnums
    {
        public enum PositionSide : int
        {
            /// <summary>
            /// No member is 0, so a default PositionSide falls to the default branch of ToText and
            /// shows as "0".
            /// </summary>
            LongSide = 1,
            ShortSide = 2,
            Unknown = 3,
        }

        public enum OrderStatus
        {
            Unknown,
            Pending,
            Filled,
            Canceled,
            Closed,
            Expired,
            Rejected,
        }

        public static string ToText(MOMS.Comm.Common.BuySell side)
        {
            // Any value other than Bid gets the second text.
            return side == MOMS.Comm.Common.BuySell.Bid ? StringTable.Get(1932584659) : StringTable.Get(1932590822);
        }

        public static string ToText(PositionSide side)
        {
            switch (side)
            {
                case PositionSide.LongSide:
                    return StringTable.Get(1932584659);
                case PositionSide.ShortSide:
                    return StringTable.Get(1932590822);
                default:
                    return side.ToString();
            }
        }

        public static string ToText(OrderStatus status)
        {
            // Writes the bare member name, for example "Filled", which ParseStatus maps back to
            // Filled.
            return status.ToString();
        }

        /// <summary>The status of that member name; Unknown for any other text, numbers included.</summary>
        public static OrderStatus ParseStatus(string text)
        {
            // Matching is case-sensitive, so "filled" gives Unknown. An empty cell is read through
            // Convert.ToString as an empty string and also gives Unknown.
            return Enum.IsDefined(typeof(OrderStatus), text) ? (OrderStatus)Enum.Parse(typeof(OrderStatus), text) : OrderStatus.Unknown;
        }
    }
}
