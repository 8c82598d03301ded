using MOMS.Comm.Common;
using MOMS.OMS.Presenters;
using MOMS.SampleClient.Views;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

public sealed partial class OrdersView : UserControl, IOrdersView
{
    #region Class Data Members Declaration
    internal NUIPanel MainPanel;
    internal NGrouper HeaderGrouper;
    internal ContextMenuStrip GridContextMenu;
    internal ToolStripMenuItem selectSymbolMenuItem;
    internal NContextMenu CommandMenu;
    internal NCommand ContextCommand;
    public System.Windows.Forms.Timer RefreshTimer;
    internal OrdersGrid2 OrdersGrid;
    private ToolStripMenuItem updateOrderToolStripMenuItem;
    private ToolStripMenuItem soldOrderToolStripMenuItem;
    internal NButton FirstActionButton;
    internal NButton SecondActionButton;
    internal NButton ThirdActionButton;
    internal NButton FourthActionButton;
    private ToolStripMenuItem segregrateToolStripMenuItem;
    private ToolStripMenuItem changeOrderToolStripMenuItem;
    private readonly OrdersPresenter _ordersPresenter;
    private readonly AsyncOperation _asyncOperation;
    private readonly HostContext _frmMain;
    private readonly AnalysisService _analysisService;
    int rowIndex_toolstrip;
    string responseStatus;
    double totalprofit;
    string singleOrder_PLColor;
    private IContainer components = null;
    readonly M4.modulusfe.platform.Service context = new M4.modulusfe.platform.Service();
    private readonly CultureInfo _usCultureInfo = new CultureInfo("en-US");
    private readonly Random rd = new Random();
    private int SelectedIndex = 0;
    #endregion Class Data Members Declaration

    #region Class Constructor
    public OrdersView(HostContext frmMain, AnalysisService analysisService)
    {
        InitializeComponent();
        OrdersGrid.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml("#919298");
        OrdersGrid.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml("#000000");

        OrdersGrid.DefaultCellStyle.SelectionBackColor = ColorTranslator.FromHtml("#919298");
        OrdersGrid.DefaultCellStyle.SelectionForeColor = Color.White;

        _ordersPresenter = new OrdersPresenter(this);
        _asyncOperation = AsyncOperationManager.CreateOperation(null);

        _frmMain = frmMain;
        _analysisService = analysisService;

        LoadOrders(string.Empty, string.Empty);
        function_AutoPopulate_Everything_onTimer();

        OrdersGrid.AllowUserToResizeColumns = true;

        foreach (DataGridViewColumn column in OrdersGrid.Columns)
        {
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        if (OrdersGrid.Rows.Count == 0)
        {
            selectSymbolMenuItem.Enabled = false;
            soldOrderToolStripMenuItem.Enabled = false;
            updateOrderToolStripMenuItem.Enabled = false;
            segregrateToolStripMenuItem.Enabled = false;
            changeOrderToolStripMenuItem.Enabled = false;
        }

        // The refresh runs on this view's thread, one at a time, and the timer is disposed with the view.
        System.Timers.Timer aTimer = new System.Timers.Timer(3 * (1000));
        aTimer.SynchronizingObject = this;
        aTimer.Elapsed += new ElapsedEventHandler(updateTable_Method);
        aTimer.Enabled = true;
        components.Add(aTimer);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion Class Constructor

    #region Methods

    private void updateTable_Method(object sender, ElapsedEventArgs e)
    {
        RefreshOrderValues();
    }

    private void RefreshOrderValues()
    {
        try
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            DataTable table = FetchOrdersTable(string.Empty, string.Empty);

            for (int i = 0; i <= OrdersGrid.Rows.Count - 1; i++)
            {
                string rowKey = Convert.ToString(OrdersGrid.Rows[i].Cells[StringTable.Get(1932583768)].Value);
                for (int j = 0; j < table.Rows.Count; j++)
                {
                    string tableKey = Convert.ToString(table.Rows[j][StringTable.Get(1932583768)]);
                    if (rowKey == tableKey)
                    {
                        OrdersGrid.Rows[i].Cells[StringTable.Get(1932583208)].Value = table.Rows[j][StringTable.Get(1932583790)];
                        OrdersGrid.Rows[i].Cells[StringTable.Get(1932583374)].Value = table.Rows[j][StringTable.Get(1932583806)];
                    }
                }
            }

            watch.Stop();
            BarAggregator.AppendLog(DateTime.Now.ToString() + StringTable.Get(1932583692) + watch.ElapsedMilliseconds + StringTable.Get(1932583719), StringTable.Get(1932585330));

            watch.Reset();
            watch.Start();
            function_AutoPopulate_Everything_onTimer();
            watch.Stop();
            BarAggregator.AppendLog(DateTime.Now.ToString() + StringTable.Get(1932583727) + watch.ElapsedMilliseconds + StringTable.Get(1932583719), StringTable.Get(1932585330));
        }
        catch (Exception ex)
        {
            _frmMain.ShowStatus(ex.Message);
        }
    }

    public void ResetView()
    {
    }

    public void LoadOrders(string from, string to)
    {
        try
        {
            new SessionGuard();

            string result;
            try
            {
                string query = string.Format(AppHelper.OrdersQuery, _frmMain.TraderId, from, to);
                result = new RequestSender().Send(query);
            }
            catch (Exception)
            {
                MessageBox.Show(StringTable.Get(1932583928), StringTable.Get(1932576754), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string[] lines = result.Split(new string[] { StringTable.Get(1932575665) }, StringSplitOptions.RemoveEmptyEntries);
            responseStatus = lines[0];

            if (responseStatus != StringTable.Get(1932583833))
                return;

            if (lines.Length > 2)
            {
                OrdersGrid.Rows.Clear();

                for (int i = 2; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split('|');

                    string orderNo = fields[0];
                    string ticketType = fields[1];
                    string ticketId = fields[2];
                    DateTime orderTime = DateTime.Parse(fields[4], _usCultureInfo);
                    string symbol = fields[5];
                    string side = OrderEnums.ToText((BuySell)int.Parse(fields[6]));
                    double quantity = double.Parse(fields[7], _usCultureInfo);
                    double price = double.Parse(fields[8], _usCultureInfo);
                    double stopLoss = double.Parse(fields[9], _usCultureInfo);
                    double takeProfit = double.Parse(fields[10], _usCultureInfo);
                    double amount = double.Parse(fields[11], _usCultureInfo);
                    double currentPrice = double.Parse(fields[12], _usCultureInfo);
                    double profit = double.Parse(fields[13], _usCultureInfo);
                    double points = double.Parse(fields[14], _usCultureInfo);
                    double total = double.Parse(fields[15], _usCultureInfo);

                    OrdersGrid.Rows.Add(new object[]
                    {
                        orderNo, ticketType, ticketId, orderTime, AppHelper.FormatSymbol(symbol), side,
                        quantity, price, stopLoss, takeProfit, amount, currentPrice, profit, points, total
                    });

                    if (profit >= 0d)
                        OrdersGrid.Rows[i - 2].DefaultCellStyle.ForeColor = ColorTranslator.FromHtml(StringTable.Get(1932583840));
                    else
                        OrdersGrid.Rows[i - 2].DefaultCellStyle.ForeColor = ColorTranslator.FromHtml(StringTable.Get(1932583862));

                    if ((i & 1) == 0)
                        OrdersGrid.Rows[i - 2].DefaultCellStyle.BackColor = ColorTranslator.FromHtml(StringTable.Get(1932590148));
                    else
                        OrdersGrid.Rows[i - 2].DefaultCellStyle.BackColor = ColorTranslator.FromHtml(StringTable.Get(1932590154));
                }

                function_toggle_elements(true);
            }
            else if (OrdersGrid.Rows.Count > 0)
            {
                OrdersGrid.Rows.Clear();
            }

            if (SelectedIndex >= 0 && SelectedIndex < OrdersGrid.Rows.Count)
            {
                OrdersGrid.Rows[SelectedIndex].Selected = true;
            }
        }
        catch (Exception)
        {
        }
    }

    public DataTable FetchOrdersTable(string from, string to)
    {
        DataTable table = new DataTable(StringTable.Get(1932590168));
        table.Columns.Add(new DataColumn(StringTable.Get(1932590189)));
        table.Columns.Add(new DataColumn(StringTable.Get(1932590195)));
        table.Columns.Add(new DataColumn(StringTable.Get(1932590202)));
        table.Columns.Add(new DataColumn(StringTable.Get(1932590093)));
        table.Columns.Add(new DataColumn(StringTable.Get(1932583790)));
        table.Columns.Add(new DataColumn(StringTable.Get(1932583806)));

        try
        {
            string result = string.Empty;
            try
            {
                string query = string.Format(AppHelper.OrdersQuery, _frmMain.TraderId, from, to);
                result = new RequestSender().Send(query);
            }
            catch (Exception)
            {
            }

            string[] lines = result.Split(new string[] { StringTable.Get(1932575665) }, StringSplitOptions.RemoveEmptyEntries);
            responseStatus = lines[0];

            if (responseStatus == StringTable.Get(1932583833) && lines.Length > 2)
            {
                for (int i = 2; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split('|');

                    string orderNo = fields[0];
                    DateTime.Parse(fields[4], _usCultureInfo);
                    OrderEnums.ToText((BuySell)int.Parse(fields[6]));
                    double.Parse(fields[7], _usCultureInfo);
                    double.Parse(fields[8], _usCultureInfo);
                    double stopLoss = double.Parse(fields[9], _usCultureInfo);
                    double takeProfit = double.Parse(fields[10], _usCultureInfo);
                    double amount = double.Parse(fields[11], _usCultureInfo);
                    double currentPrice = double.Parse(fields[12], _usCultureInfo);
                    double profit = double.Parse(fields[13], _usCultureInfo);
                    double.Parse(fields[14], _usCultureInfo);
                    double.Parse(fields[15], _usCultureInfo);

                    DataRow row = table.NewRow();
                    row[StringTable.Get(1932590189)] = orderNo;
                    row[StringTable.Get(1932590195)] = stopLoss;
                    row[StringTable.Get(1932590202)] = takeProfit;
                    row[StringTable.Get(1932590093)] = amount;
                    row[StringTable.Get(1932583790)] = currentPrice;
                    row[StringTable.Get(1932583806)] = profit;
                    table.Rows.Add(row);
                }
            }
        }
        catch (Exception)
        {
        }

        return table;
    }

    private void RecalculateOrders()
    {
        UpdateCurrentPrices();
        UpdateProfitColors();
        function_AutoPopulate_Everything_onTimer();
    }

    private void UpdateProfitColors()
    {
        foreach (DataGridViewRow row in OrdersGrid.Rows)
        {
            OrderEnums.OrderStatus status = OrderEnums.ParseStatus(Convert.ToString(row.Cells[StringTable.Get(1932590109)].Value));

            if (status == OrderEnums.OrderStatus.Closed || status == OrderEnums.OrderStatus.Expired || status == OrderEnums.OrderStatus.Rejected)
                continue;

            decimal currentPrice = NumberParser.ToDecimal(row.Cells[StringTable.Get(1932583208)].Value);
            decimal price = NumberParser.ToDecimal(row.Cells[StringTable.Get(1932583246)].Value);
            int quantity = (int)Math.Round(NumberParser.ToNumber(row.Cells[StringTable.Get(1932583089)].Value));
            double profit = (double)(currentPrice - price) * quantity;
            if (Convert.ToString(row.Cells[StringTable.Get(1932583071)].Value) != StringTable.Get(1932584477))
                profit = -profit;

            if (profit > 0d)
            {
                row.Cells[StringTable.Get(1932590112)].Style.ForeColor = Color.Green;
                row.Cells[StringTable.Get(1932590131)].Style.ForeColor = Color.Green;
            }
            else if (profit < 0d)
            {
                row.Cells[StringTable.Get(1932590112)].Style.ForeColor = Color.Red;
                row.Cells[StringTable.Get(1932590131)].Style.ForeColor = Color.Red;
            }
            else
            {
                row.Cells[StringTable.Get(1932590112)].Style.ForeColor = Color.DarkBlue;
                row.Cells[StringTable.Get(1932590131)].Style.ForeColor = Color.DarkBlue;
            }
        }
    }

    private void function_AutoPopulate_Everything_onTimer()
    {
        try
        {
            string query = string.Format(AppHelper.AccountQuery, _frmMain.TraderId);
            string result = new RequestSender().Send(query);

            if (result != string.Empty)
            {
                string[] fields = result.Split('|');
                if (fields.Length == 8)
                {
                    HostContext.AccountSummary = string.Format(StringTable.Get(1932590285), new object[]
                    {
                        fields[0], fields[1], fields[2], fields[3], fields[4], fields[5], fields[6], fields[7]
                    });
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private void UpdateCurrentPrices()
    {
        foreach (DataGridViewRow row in OrdersGrid.Rows)
        {
            string symbol = Convert.ToString(row.Cells["Symbol"].Value);
            BuySell side = row.Cells[StringTable.Get(1932583071)].Value.ToString() == StringTable.Get(1932584477) ? BuySell.Bid : BuySell.Ask;
            OrderEnums.OrderStatus status = OrderEnums.ParseStatus(Convert.ToString(row.Cells[StringTable.Get(1932590109)].Value));

            if (status != OrderEnums.OrderStatus.Canceled && status != OrderEnums.OrderStatus.Closed)
            {
                row.Cells[StringTable.Get(1932583208)].Value = NumberParser.ToDecimal(AppHelper.GetPrice(symbol, side));
            }
        }
    }

    public double GetPositionValue(string symbol)
    {
        return _analysisService.GetPosition(symbol).Amount;
    }

    public double GetQuoteValue(string symbol)
    {
        string value = string.Empty;
        try
        {
            string query = string.Format(StringTable.Get(1932590418), symbol);
            string response = new RequestSender().Send(query).Replace('[', ' ').Replace(']', ' ');
            ResultValue result = AppHelper.ParseResult(response);
            value = result.GetValue();
        }
        catch (Exception)
        {
        }

        return Microsoft.VisualBasic.Information.IsNumeric(value) ? Convert.ToDouble(value) : 0d;
    }

    private void RefreshTimer_Tick(object sender, EventArgs e)
    {
        try
        {
            DataTable table = FetchOrdersTable(string.Empty, string.Empty);

            for (int i = 0; i <= OrdersGrid.Rows.Count - 1; i++)
            {
                string rowKey = Convert.ToString(OrdersGrid.Rows[i].Cells[StringTable.Get(1932583768)].Value);
                for (int j = 0; j < table.Rows.Count; j++)
                {
                    string tableKey = Convert.ToString(table.Rows[j][StringTable.Get(1932583768)]);
                    if (rowKey == tableKey)
                    {
                        OrdersGrid.Rows[i].Cells[StringTable.Get(1932583208)].Value = table.Rows[j][StringTable.Get(1932583790)];
                        OrdersGrid.Rows[i].Cells[StringTable.Get(1932583374)].Value = table.Rows[j][StringTable.Get(1932583806)];
                    }
                }
            }

            function_AutoPopulate_Everything_onTimer();
        }
        catch (Exception)
        {
        }
    }

    public string GenerateRandomId()
    {
        string id = string.Empty;

        for (int i = 1; i <= 15; i++)
        {
            string ch;
            if (rd.NextDouble() > 0.5)
            {
                do
                {
                    ch = Convert.ToString((char)(int)Math.Round(rd.NextDouble() * 25d + 65d));
                }
                while (StringTable.Get(1932590383).IndexOf(ch) > -1);
            }
            else
            {
                do
                {
                    ch = Convert.ToString((char)(int)Math.Round(rd.NextDouble() * 9d + 48d));
                }
                while (StringTable.Get(1932590383).IndexOf(ch) > -1);
            }
            id += ch;
        }

        return id;
    }

    public void AddOrUpdateOrder(string orderId, OrderEnums.OrderStatus status, string symbol, DateTime orderTime, OrderEnums.PositionSide side, int quantity, double price, OrderRequest.StopKind stopKind, OrderRequest.OrderKind orderKind, double stopPrice)
    {
        string typeText;
        if (stopKind != OrderRequest.StopKind.Market)
            typeText = OrderRequest.ToText(stopKind) + StringTable.Get(1932590399) + Convert.ToString(stopPrice) + StringTable.Get(1932590534) + OrderRequest.ToText(orderKind);
        else
            typeText = OrderRequest.ToText(stopKind) + StringTable.Get(1932582629) + OrderRequest.ToText(orderKind);

        if (DateTime.Compare(orderTime, DateTime.MinValue) == 0 | DateTime.Compare(orderTime, Convert.ToDateTime(StringTable.Get(1932590537))) == 0)
            orderTime = DateTime.Now;

        for (int i = 0; i <= OrdersGrid.Rows.Count - 1; i++)
        {
            if (OrdersGrid.Rows[i].Cells[StringTable.Get(1932590555)].Value.ToString().ToLower() != orderId.ToLower())
                continue;

            if (status != OrderEnums.OrderStatus.Unknown)
                OrdersGrid.Rows[i].Cells[StringTable.Get(1932590109)].Value = OrderEnums.ToText(status);
            if (symbol != string.Empty)
                OrdersGrid.Rows[i].Cells[StringTable.Get(1932581782)].Value = symbol;
            if (side != OrderEnums.PositionSide.Unknown)
                OrdersGrid.Rows[i].Cells[StringTable.Get(1932583071)].Value = OrderEnums.ToText(side);
            if (quantity != 0)
                OrdersGrid.Rows[i].Cells[StringTable.Get(1932583089)].Value = quantity;
            if (price != 0d)
                OrdersGrid.Rows[i].Cells[StringTable.Get(1932583246)].Value = price;

            string statusText = OrderEnums.ToText(status);
            _frmMain.ShowStatus(StringTable.Get(1932590569) + statusText + StringTable.Get(1932590485) + symbol + StringTable.Get(1932575093));
            return;
        }

        try
        {
            OrdersGrid.Rows.Add(new object[]
            {
                orderId, OrderEnums.ToText(status), typeText, orderTime, symbol, OrderEnums.ToText(side), quantity, price
            });

            switch (side)
            {
                case OrderEnums.PositionSide.LongSide:
                    _frmMain.ShowStatus(StringTable.Get(1932590497) + Convert.ToString(quantity) + StringTable.Get(1932590670) + symbol + StringTable.Get(1932575093));
                    break;
                case OrderEnums.PositionSide.ShortSide:
                    _frmMain.ShowStatus(StringTable.Get(1932590691) + Convert.ToString(quantity) + StringTable.Get(1932590603) + symbol + StringTable.Get(1932575093));
                    break;
            }
        }
        catch (Exception)
        {
        }

        RecalculateOrders();

        if (HostContext.Notifier.IsEnabled)
        {
            string announcement = side.ToString().Replace(StringTable.Get(1932590634), string.Empty) + StringTable.Get(1932582629) + symbol + StringTable.Get(1932590655) + price;
            HostContext.Notifier.Announce(announcement);
        }
    }

    public void NotifyStatus(string status)
    {
    }

    private void WriteError(string format, object[] args)
    {
        MessageBox.Show(string.Format(format, args), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    void IOrdersView.LogInfo(string format, object[] args)
    {
        ShowMessage(format, args);
    }

    void IOrdersView.LogError(string format, object[] args)
    {
        WriteError(format, args);
    }

    private void ShowMessage(string format, object[] args)
    {
        MessageBox.Show(string.Format(format, args));
    }

    #endregion Methods

    #region upper toolstrip buttons

    private void bt_toolstripPlaceOrder_Click(object sender, EventArgs e)
    {

    }

    private void FirstActionButton_Click(object sender, EventArgs e)
    {
    }

    private void SecondActionButton_Click(object sender, EventArgs e)
    {
    }

    private void ThirdActionButton_Click(object sender, EventArgs e)
    {
    }

    private void FourthActionButton_Click(object sender, EventArgs e)
    {
    }

    private void cb_orderDetails_CheckedChanged(object sender, EventArgs e)
    {
    }
    #endregion

    #region Custom Method

    private void function_toggle_elements(bool checker)
    {

        if (OrdersGrid.Rows.Count > 0)
        {
            OrdersGrid.Rows[0].Selected = false;
        }

        foreach (Control control in this.MainPanel.Controls)
        {
            if (control.Name != "nGrouper1" && control.Name != "dGridOrders")
            {
                control.Enabled = checker;
            }
        }

        selectSymbolMenuItem.Enabled = true;
        soldOrderToolStripMenuItem.Enabled = true;
        updateOrderToolStripMenuItem.Enabled = true;
        segregrateToolStripMenuItem.Enabled = true;
        changeOrderToolStripMenuItem.Enabled = true;

        Application.DoEvents();
    }
    #endregion

    #region Grid Cont. Events

    private void dGridOrders_MouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Right && OrdersGrid.RowCount > 0)
        {
            DataGridView.HitTestInfo dgvHitTest;
            dgvHitTest = OrdersGrid.HitTest(e.X, e.Y);

            //Check if it a valid Cell or not
            if (dgvHitTest.Type == DataGridViewHitTestType.Cell)
            {
                OrdersGrid.Rows[dgvHitTest.RowIndex].Cells["Symbol"].Value.ToString();
                rowIndex_toolstrip = dgvHitTest.RowIndex;

            } // if (dgvHitTest.Type == DataGridViewHitTestType.Cell)
            else
            {
                //No row under the pointer: keep the row recorded before, while it is still there
                if (rowIndex_toolstrip >= OrdersGrid.RowCount)
                    return;
                OrdersGrid.Rows[rowIndex_toolstrip].Cells["Symbol"].Value.ToString();
            }

            //Perform other checks and enable disable the Toolstrip Menu Items
            selectSymbolMenuItem.Enabled = true;

            if (Convert.ToInt32(OrdersGrid.Rows[rowIndex_toolstrip].Cells[StringTable.Get(1932583265)].Value) == 0)
                segregrateToolStripMenuItem.Enabled = false;
            else
                segregrateToolStripMenuItem.Enabled = true;

            if (Convert.ToInt32(OrdersGrid.Rows[rowIndex_toolstrip].Cells[StringTable.Get(1932583295)].Value) == 0)
            {
                changeOrderToolStripMenuItem.Enabled = false;
            }
            else
            {
                changeOrderToolStripMenuItem.Enabled = true;
            }

        } //if (e.Button == MouseButtons.Right)
    }

    private void dGridOrders_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
    {
        //The menu opens before MouseUp: record the row here
        if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
            rowIndex_toolstrip = e.RowIndex;
    }

    private void contextMenuStripOrders_Opening(object sender, EventArgs e)
    {
        string selectedOrder, selectedScrip;

        //If the Index Value is less then the No. of Rows then proceed
        if (rowIndex_toolstrip >= OrdersGrid.Rows.Count)
            return;

        //Autoselect the row using the rowIndex value obtained in the CellMouseDown Event
        OrdersGrid.Rows[rowIndex_toolstrip].Selected = true;

        //After row has been manually selected get the required values
        selectedOrder = OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();
        selectedScrip = Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value);

        //If the Confirm with Messagebox is true then proceed
        if (MessageBox.Show("Do you want to Edit the Order \"" + selectedOrder + "\" for Order ID " + selectedScrip + "?", "Order Management", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

    } //private void contextMenuStripOrders_Opening(object sender, EventArgs e)

    private void selectSymbolMenuItem_Click(object sender, EventArgs e)
    {
        OrdersGrid.Rows[rowIndex_toolstrip].Selected = true;

        if (!selectSymbolMenuItem.Enabled)
            return;

        string selectedScrip = Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value);

        M4.Properties.Settings.Default.Symbol = selectedScrip;
        _frmMain.OnWatchListChanged();
    }

    private void dGridOrders_CellClick(object sender, DataGridViewCellEventArgs e)
    {
        try
        {
            if (OrdersGrid.SelectedRows.Count > 0)
            {
                SelectedIndex = OrdersGrid.SelectedRows[0].Index;
            }
        }
        catch (Exception)
        {
        }
    }

    private void dGridOrders_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
    }

    private void dGridOrders_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
    }

    private void dGridOrders_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        try
        {
            if (_frmMain == null || _analysisService == null)
                return;

            if (!_frmMain.IsConnected || !_analysisService.IsActive || !_frmMain.IsSessionValid)
            {
                MessageBox.Show(StringTable.Get(1932590807), StringTable.Get(1932580942), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();

            using (OrderDialog dialog = new OrderDialog())
            {
                dialog.SetSymbol(Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value));
                dialog.SetMaxQuantity(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583089)].Value));
                dialog.SetPrice(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583246)].Value));
                dialog.SetIsBuy(Convert.ToString(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583071)].Value) == StringTable.Get(1932584659));
                dialog.SetTicketId(Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583122)].Value));
                dialog.SetTradeType(TradeType.Fx5Trading);

                if (dialog.ShowDialog() == DialogResult.Cancel)
                    return;

                _ordersPresenter.PlaceOrder(dialog.BuildOrder());
            }
        }
        catch (Exception ex)
        {
            WriteError("{0}", new object[] { ex.Message });
        }
    }

    private void dGridOrders_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
    {
    }
    #endregion

    private void nuiPanel1_Resize(object sender, EventArgs e)
    {
        try
        {
            HeaderGrouper.Width = this.Width - 9 - HeaderGrouper.Left;
        }
        catch (Exception)
        {
        }
    }

    private void updateOrderToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            if (_frmMain == null || _analysisService == null)
                return;

            if (!_frmMain.IsConnected || !_analysisService.IsActive || !_frmMain.IsSessionValid)
            {
                MessageBox.Show(StringTable.Get(1932590807), StringTable.Get(1932580942), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();

            using (OrderDialog dialog = new OrderDialog())
            {
                dialog.SetSymbol(Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value));
                dialog.SetMaxQuantity(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583089)].Value));
                dialog.SetPrice(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583246)].Value));
                dialog.SetIsBuy(Convert.ToString(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583071)].Value) == StringTable.Get(1932584659));
                dialog.SetTicketId(Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583122)].Value));
                dialog.SetTradeType(TradeType.Fx5Trading);

                if (dialog.ShowDialog() == DialogResult.Cancel)
                    return;

                _ordersPresenter.PlaceOrder(dialog.BuildOrder());
            }
        }
        catch (Exception ex)
        {
            WriteError("{0}", new object[] { ex.Message });
        }
    }

    private void soldOrderToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            if (_frmMain == null || _analysisService == null)
                return;

            if (!_frmMain.IsConnected || !_analysisService.IsActive || !_frmMain.IsSessionValid)
            {
                MessageBox.Show(StringTable.Get(1932590807), StringTable.Get(1932580942), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();

            using (OrderDialog form = new OrderDialog())
            {
                form.SetSymbol(Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value));
                form.SetMaxQuantity(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583089)].Value));
                form.SetPrice(Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583246)].Value));
                form.SetIsBuy(Convert.ToString(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583071)].Value).ToLower() == StringTable.Get(1932590822));
                form.SetTicketId(Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583122)].Value));
                form.SetTradeType(TradeType.ChangeStopLossTakeProfit);

                if (form.ShowDialog() == DialogResult.Cancel)
                    return;

                _ordersPresenter.PlaceOrder(form.BuildOrder());
            }
        }
        catch (Exception ex)
        {
            WriteError("{0}", new object[] { ex.Message });
        }
    }

    private void segregrateToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            if (_frmMain == null || _analysisService == null)
                return;

            if (!_frmMain.IsConnected || !_analysisService.IsActive || !_frmMain.IsSessionValid)
            {
                MessageBox.Show(StringTable.Get(1932590807), StringTable.Get(1932580942), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (MessageBox.Show(StringTable.Get(1932590827), StringTable.Get(1932577980), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;

            OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();

            OrderInfo orderInfo = new OrderInfo();
            orderInfo.Symbol = AppHelper.ToMomsSymbol(Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value));
            orderInfo.Quantity = Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583089)].Value);
            orderInfo.Price = Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583246)].Value);
            orderInfo.OrderType = Convert.ToString(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583071)].Value).ToLower() == StringTable.Get(1932590722) ? BuySell.Ask : BuySell.Bid;
            orderInfo.TicketId = Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583122)].Value);
            orderInfo.OrderTypeReal = TradeType.ChangeStopLossTakeProfit;
            orderInfo.AcceptedAd = DateTime.Now;
            orderInfo.TP = Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583295)].Value);
            orderInfo.SL = 0M;
            _ordersPresenter.PlaceOrder(orderInfo);
        }
        catch (Exception ex)
        {
            WriteError("{0}", new object[] { ex.Message });
        }
    }

    private void changeOrderToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            if (_frmMain == null || _analysisService == null)
                return;

            if (!_frmMain.IsConnected || !_analysisService.IsActive || !_frmMain.IsSessionValid)
            {
                MessageBox.Show(StringTable.Get(1932590807), StringTable.Get(1932580942), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (MessageBox.Show(StringTable.Get(1932590740), StringTable.Get(1932577980), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;

            OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932582974)].Value.ToString();

            OrderInfo orderInfo = new OrderInfo();
            orderInfo.Symbol = AppHelper.ToMomsSymbol(Convert.ToString(OrdersGrid.SelectedRows[0].Cells["Symbol"].Value));
            orderInfo.Quantity = Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583089)].Value);
            orderInfo.Price = Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583246)].Value);
            orderInfo.OrderType = Convert.ToString(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583071)].Value).ToLower() == StringTable.Get(1932590722) ? BuySell.Ask : BuySell.Bid;
            orderInfo.TicketId = Convert.ToInt32(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583122)].Value);
            orderInfo.OrderTypeReal = TradeType.ChangeStopLossTakeProfit;
            orderInfo.SL = Convert.ToDecimal(OrdersGrid.SelectedRows[0].Cells[StringTable.Get(1932583265)].Value);
            orderInfo.TP = 0M;
            orderInfo.AcceptedAd = DateTime.Now;
            _ordersPresenter.PlaceOrder(orderInfo);
        }
        catch (Exception ex)
        {
            WriteError("{0}", new object[] { ex.Message });
        }
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
        this.MainPanel = new Nevron.UI.WinForm.Controls.NUIPanel();
        this.HeaderGrouper = new Nevron.UI.WinForm.Controls.NGrouper();
        this.OrdersGrid = new OrdersGrid2();
        this.orderIdCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.ticketTypeCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.ticketIdCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.orderTimeCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.symbolCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.sideCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.quantityCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.priceCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.stopLossCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.takeProfitCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.amountCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.currentPriceCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.profitCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.pointsCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.totalCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.GridContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.selectSymbolMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.updateOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.soldOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.segregrateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.changeOrderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.ThirdActionButton = new Nevron.UI.WinForm.Controls.NButton();
        this.SecondActionButton = new Nevron.UI.WinForm.Controls.NButton();
        this.FourthActionButton = new Nevron.UI.WinForm.Controls.NButton();
        this.FirstActionButton = new Nevron.UI.WinForm.Controls.NButton();
        this.CommandMenu = new Nevron.UI.WinForm.Controls.NContextMenu();
        this.ContextCommand = new Nevron.UI.WinForm.Controls.NCommand();
        this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
        this.MainPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.HeaderGrouper)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.OrdersGrid)).BeginInit();
        this.GridContextMenu.SuspendLayout();
        this.SuspendLayout();
        // 
        // MainPanel
        // 
        this.MainPanel.Controls.Add(this.HeaderGrouper);
        this.MainPanel.Controls.Add(this.OrdersGrid);
        this.MainPanel.Controls.Add(this.ThirdActionButton);
        this.MainPanel.Controls.Add(this.SecondActionButton);
        this.MainPanel.Controls.Add(this.FourthActionButton);
        this.MainPanel.Controls.Add(this.FirstActionButton);
        this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.MainPanel.FillInfo.FillStyle = (Nevron.UI.WinForm.Controls.FillStyle)1;
        this.MainPanel.Location = new System.Drawing.Point(0, 0);
        this.MainPanel.Name = StringTable.Get(1932584878);
        this.MainPanel.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.MainPanel.Size = new System.Drawing.Size(1157, 392);
        this.MainPanel.TabIndex = 2;
        this.MainPanel.Text = StringTable.Get(1932584891);
        // 
        // HeaderGrouper
        // 
        this.HeaderGrouper.FooterItem.ContentAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.HeaderGrouper.FooterItem.Text = "";
        this.HeaderGrouper.HeaderItem.Text = StringTable.Get(1932582987);
        this.HeaderGrouper.Location = new System.Drawing.Point(514, 80);
        this.HeaderGrouper.Name = StringTable.Get(1932583009);
        this.HeaderGrouper.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.HeaderGrouper.Size = new System.Drawing.Size(615, 46);
        this.HeaderGrouper.TabIndex = 63;
        this.HeaderGrouper.Text = StringTable.Get(1932582987);
        this.HeaderGrouper.Visible = false;
        // 
        // OrdersGrid
        // 
        this.OrdersGrid.AllowUserToAddRows = false;
        this.OrdersGrid.AllowUserToDeleteRows = false;
        this.OrdersGrid.AllowUserToResizeColumns = false;
        this.OrdersGrid.AllowUserToResizeRows = false;
        this.OrdersGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        this.OrdersGrid.BackgroundColor = System.Drawing.Color.Black;
        this.OrdersGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        dataGridViewCellStyle1.BackColor = System.Drawing.ColorTranslator.FromHtml(StringTable.Get(1932583033));
        dataGridViewCellStyle1.Font = new System.Drawing.Font(StringTable.Get(1932576030), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
        this.OrdersGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
        this.OrdersGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.orderIdCol,
            this.ticketTypeCol,
            this.ticketIdCol,
            this.orderTimeCol,
            this.symbolCol,
            this.sideCol,
            this.quantityCol,
            this.priceCol,
            this.stopLossCol,
            this.takeProfitCol,
            this.amountCol,
            this.currentPriceCol,
            this.profitCol,
            this.pointsCol,
            this.totalCol});
        this.OrdersGrid.ContextMenuStrip = this.GridContextMenu;
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
        dataGridViewCellStyle2.Font = new System.Drawing.Font(StringTable.Get(1932576030), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Gray;
        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.OrdersGrid.DefaultCellStyle = dataGridViewCellStyle2;
        this.OrdersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.OrdersGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.OrdersGrid.EnableHeadersVisualStyles = false;
        this.OrdersGrid.GridColor = System.Drawing.SystemColors.ControlDarkDark;
        this.OrdersGrid.Location = new System.Drawing.Point(0, 0);
        this.OrdersGrid.MultiSelect = false;
        this.OrdersGrid.Name = StringTable.Get(1932582927);
        this.OrdersGrid.ReadOnly = true;
        dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
        dataGridViewCellStyle3.Font = new System.Drawing.Font(StringTable.Get(1932582949), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.ButtonShadow;
        dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.OrdersGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
        this.OrdersGrid.RowHeadersVisible = false;
        this.OrdersGrid.RowHeadersWidth = 4;
        this.OrdersGrid.RowTemplate.Height = 23;
        this.OrdersGrid.RowTemplate.ReadOnly = true;
        this.OrdersGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.OrdersGrid.Size = new System.Drawing.Size(1155, 390);
        this.OrdersGrid.TabIndex = 30;
        this.OrdersGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dGridOrders_CellClick);
        this.OrdersGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dGridOrders_CellContentClick);
        this.OrdersGrid.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dGridOrders_CellContentDoubleClick);
        this.OrdersGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dGridOrders_CellDoubleClick);
        this.OrdersGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dGridOrders_RowStateChanged);
        this.OrdersGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dGridOrders_MouseUp);
        this.OrdersGrid.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dGridOrders_CellMouseDown);
        // 
        // orderIdCol
        // 
        dataGridViewCellStyle4.ForeColor = System.Drawing.Color.White;
        this.orderIdCol.DefaultCellStyle = dataGridViewCellStyle4;
        this.orderIdCol.HeaderText = StringTable.Get(1932582953);
        this.orderIdCol.Name = StringTable.Get(1932582974);
        this.orderIdCol.ReadOnly = true;
        // 
        // ticketTypeCol
        // 
        this.ticketTypeCol.HeaderText = StringTable.Get(1932583116);
        this.ticketTypeCol.Name = StringTable.Get(1932583116);
        this.ticketTypeCol.ReadOnly = true;
        this.ticketTypeCol.Visible = false;
        // 
        // ticketIdCol
        // 
        this.ticketIdCol.HeaderText = StringTable.Get(1932583122);
        this.ticketIdCol.Name = StringTable.Get(1932583122);
        this.ticketIdCol.ReadOnly = true;
        this.ticketIdCol.Visible = false;
        // 
        // orderTimeCol
        // 
        dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.orderTimeCol.DefaultCellStyle = dataGridViewCellStyle5;
        this.orderTimeCol.HeaderText = StringTable.Get(1932583137);
        this.orderTimeCol.Name = StringTable.Get(1932583158);
        this.orderTimeCol.ReadOnly = true;
        // 
        // symbolCol
        // 
        dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.symbolCol.DefaultCellStyle = dataGridViewCellStyle6;
        this.symbolCol.HeaderText = StringTable.Get(1932583163);
        this.symbolCol.Name = "Symbol";
        this.symbolCol.ReadOnly = true;
        this.symbolCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
        // 
        // sideCol
        // 
        dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.sideCol.DefaultCellStyle = dataGridViewCellStyle7;
        this.sideCol.HeaderText = StringTable.Get(1932583048);
        this.sideCol.Name = StringTable.Get(1932583071);
        this.sideCol.ReadOnly = true;
        // 
        // quantityCol
        // 
        dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.quantityCol.DefaultCellStyle = dataGridViewCellStyle8;
        this.quantityCol.HeaderText = StringTable.Get(1932583072);
        this.quantityCol.Name = StringTable.Get(1932583089);
        this.quantityCol.ReadOnly = true;
        // 
        // priceCol
        // 
        dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.priceCol.DefaultCellStyle = dataGridViewCellStyle9;
        this.priceCol.HeaderText = StringTable.Get(1932583099);
        this.priceCol.Name = StringTable.Get(1932583246);
        this.priceCol.ReadOnly = true;
        // 
        // stopLossCol
        // 
        dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.stopLossCol.DefaultCellStyle = dataGridViewCellStyle10;
        this.stopLossCol.HeaderText = StringTable.Get(1932583250);
        this.stopLossCol.Name = StringTable.Get(1932583265);
        this.stopLossCol.ReadOnly = true;
        // 
        // takeProfitCol
        // 
        dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.takeProfitCol.DefaultCellStyle = dataGridViewCellStyle11;
        this.takeProfitCol.HeaderText = StringTable.Get(1932583272);
        this.takeProfitCol.Name = StringTable.Get(1932583295);
        this.takeProfitCol.ReadOnly = true;
        // 
        // amountCol
        // 
        dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.amountCol.DefaultCellStyle = dataGridViewCellStyle12;
        this.amountCol.HeaderText = StringTable.Get(1932583174);
        this.amountCol.Name = StringTable.Get(1932583189);
        this.amountCol.ReadOnly = true;
        // 
        // currentPriceCol
        // 
        dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.currentPriceCol.DefaultCellStyle = dataGridViewCellStyle13;
        this.currentPriceCol.HeaderText = StringTable.Get(1932583205);
        this.currentPriceCol.Name = StringTable.Get(1932583208);
        this.currentPriceCol.ReadOnly = true;
        // 
        // profitCol
        // 
        dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.profitCol.DefaultCellStyle = dataGridViewCellStyle14;
        this.profitCol.HeaderText = StringTable.Get(1932583229);
        this.profitCol.Name = StringTable.Get(1932583374);
        this.profitCol.ReadOnly = true;
        // 
        // pointsCol
        // 
        dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.pointsCol.DefaultCellStyle = dataGridViewCellStyle15;
        this.pointsCol.HeaderText = StringTable.Get(1932583388);
        this.pointsCol.Name = StringTable.Get(1932583403);
        this.pointsCol.ReadOnly = true;
        // 
        // totalCol
        // 
        dataGridViewCellStyle16.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.totalCol.DefaultCellStyle = dataGridViewCellStyle16;
        this.totalCol.HeaderText = StringTable.Get(1932583301);
        this.totalCol.Name = StringTable.Get(1932583316);
        this.totalCol.ReadOnly = true;
        // 
        // GridContextMenu
        // 
        this.GridContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectSymbolMenuItem,
            this.updateOrderToolStripMenuItem,
            this.soldOrderToolStripMenuItem,
            this.segregrateToolStripMenuItem,
            this.changeOrderToolStripMenuItem});
        this.GridContextMenu.Name = StringTable.Get(1932583335);
        this.GridContextMenu.Size = new System.Drawing.Size(123, 114);
        this.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripOrders_Opening);
        // 
        // selectSymbolMenuItem
        // 
        this.selectSymbolMenuItem.Name = StringTable.Get(1932583358);
        this.selectSymbolMenuItem.Size = new System.Drawing.Size(122, 22);
        this.selectSymbolMenuItem.Text = StringTable.Get(1932583498);
        this.selectSymbolMenuItem.Click += new System.EventHandler(this.selectSymbolMenuItem_Click);
        // 
        // updateOrderToolStripMenuItem
        // 
        this.updateOrderToolStripMenuItem.Name = StringTable.Get(1932583515);
        this.updateOrderToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        this.updateOrderToolStripMenuItem.Text = StringTable.Get(1932583543);
        this.updateOrderToolStripMenuItem.Click += new System.EventHandler(this.updateOrderToolStripMenuItem_Click);
        // 
        // soldOrderToolStripMenuItem
        // 
        this.soldOrderToolStripMenuItem.Name = StringTable.Get(1932583428);
        this.soldOrderToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        this.soldOrderToolStripMenuItem.Text = StringTable.Get(1932583441);
        this.soldOrderToolStripMenuItem.Click += new System.EventHandler(this.soldOrderToolStripMenuItem_Click);
        // 
        // segregrateToolStripMenuItem
        // 
        this.segregrateToolStripMenuItem.Name = StringTable.Get(1932583462);
        this.segregrateToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        this.segregrateToolStripMenuItem.Text = StringTable.Get(1932583473);
        this.segregrateToolStripMenuItem.Click += new System.EventHandler(this.segregrateToolStripMenuItem_Click);
        // 
        // changeOrderToolStripMenuItem
        // 
        this.changeOrderToolStripMenuItem.Name = StringTable.Get(1932583622);
        this.changeOrderToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
        this.changeOrderToolStripMenuItem.Text = StringTable.Get(1932583633);
        this.changeOrderToolStripMenuItem.Click += new System.EventHandler(this.changeOrderToolStripMenuItem_Click);
        // 
        // ThirdActionButton
        // 
        this.ThirdActionButton.Location = new System.Drawing.Point(-1, 112);
        this.ThirdActionButton.Name = StringTable.Get(1932583654);
        this.ThirdActionButton.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.ThirdActionButton.Size = new System.Drawing.Size(80, 25);
        this.ThirdActionButton.TabIndex = 65;
        this.ThirdActionButton.Text = StringTable.Get(1932583668);
        this.ThirdActionButton.UseVisualStyleBackColor = false;
        this.ThirdActionButton.Visible = false;
        this.ThirdActionButton.Click += new System.EventHandler(this.ThirdActionButton_Click);
        // 
        // SecondActionButton
        // 
        this.SecondActionButton.Location = new System.Drawing.Point(115, 139);
        this.SecondActionButton.Name = StringTable.Get(1932583674);
        this.SecondActionButton.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.SecondActionButton.Size = new System.Drawing.Size(80, 25);
        this.SecondActionButton.TabIndex = 66;
        this.SecondActionButton.Text = StringTable.Get(1932578964);
        this.SecondActionButton.UseVisualStyleBackColor = false;
        this.SecondActionButton.Visible = false;
        this.SecondActionButton.Click += new System.EventHandler(this.SecondActionButton_Click);
        // 
        // FourthActionButton
        // 
        this.FourthActionButton.Location = new System.Drawing.Point(345, 149);
        this.FourthActionButton.Name = StringTable.Get(1932583563);
        this.FourthActionButton.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.FourthActionButton.Size = new System.Drawing.Size(80, 25);
        this.FourthActionButton.TabIndex = 69;
        this.FourthActionButton.Text = StringTable.Get(1932580251);
        this.FourthActionButton.UseVisualStyleBackColor = false;
        this.FourthActionButton.Visible = false;
        this.FourthActionButton.Click += new System.EventHandler(this.FourthActionButton_Click);
        // 
        // FirstActionButton
        // 
        this.FirstActionButton.Location = new System.Drawing.Point(235, 139);
        this.FirstActionButton.Name = StringTable.Get(1932583577);
        this.FirstActionButton.Palette.Scheme = (Nevron.UI.WinForm.Controls.ColorScheme)1;
        this.FirstActionButton.Size = new System.Drawing.Size(80, 25);
        this.FirstActionButton.TabIndex = 67;
        this.FirstActionButton.Text = StringTable.Get(1932583596);
        this.FirstActionButton.UseVisualStyleBackColor = false;
        this.FirstActionButton.Visible = false;
        this.FirstActionButton.Click += new System.EventHandler(this.FirstActionButton_Click);
        // 
        // CommandMenu
        // 
        this.CommandMenu.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.ContextCommand});
        this.CommandMenu.MenuOptions.ColumnOnLeft = false;
        // 
        // ContextCommand
        // 
        this.ContextCommand.Properties.Text = StringTable.Get(1932583602);
        // 
        // RefreshTimer
        // 
        this.RefreshTimer.Interval = 3000;
        this.RefreshTimer.Tick += new System.EventHandler(this.RefreshTimer_Tick);
        // 
        // OrdersView
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.MainPanel);
        this.Name = StringTable.Get(1932583759);
        this.Size = new System.Drawing.Size(1157, 392);
        this.Resize += new System.EventHandler(this.nuiPanel1_Resize);
        this.MainPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.HeaderGrouper)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.OrdersGrid)).EndInit();
        this.GridContextMenu.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}
