using System;
using System.Windows.Forms;
using MOMS.SampleClient.Views;

public sealed partial class OrdersView : UserControl, IOrdersView
{
    #region Columns
    /// <summary>
    /// Declared in the same order the grid receives them, and LoadOrders adds each row as a
    /// 15-value array by position, so reordering columns shifts every value into the wrong column.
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
    }

    public sealed partial class OrderEnums
    {
        public enum PositionSide : int
        {
            /// <summary>
            /// Member names reach the voice announcement through ToString, so renaming them changes
            /// the spoken text.
            /// </summary>
            LongSide = 1,
            ShortSide = 2,
            /// <summary>
            /// AddOrUpdateOrder reads Unknown as "leave the side cell unchanged", and posts no
            /// status message when adding a row.
            /// </summary>
            Unknown = 3,
        }
    }
}
