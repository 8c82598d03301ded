/*
 * An order-entry dialog whose starting values come from static fields that callers fill through
 * the setters before showing it. On load, those values are copied into the controls and a
 * background thread starts, which re-reads the market price for the symbol every second and
 * marshals each update onto the UI thread. On OK, an order is built from the controls and checked,
 * then stamped with the acceptance time; the thread is stopped and the dialog closes with OK. The
 * closing handler also aborts the thread.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using MOMS.Comm.Common;
using Nevron.UI.WinForm.Controls;

public sealed partial class OrderDialog : NForm
{
    /// <summary>
    /// 刷新价格回调函数
    /// </summary>
	private delegate void RefreshHandler();

    /// <summary>
    /// 存储买卖单信息
    /// </summary>
	private readonly OrderInfo order = new OrderInfo();

	/// <summary>
	/// These fields are static, so a value set through one dialog instance is seen by every
	/// instance and stays until the next call to its setter.
	/// </summary>
	private static string currentSymbol;
	private static decimal currentPrice;
	private static decimal maxQuantity;
    /// <summary>
    /// 标记是否是bid
    /// </summary>
	private static bool isBuy = true;
	private static TradeType tradeType;
    /// <summary>
    /// 交易单号
    /// </summary>
	private static int ticketId;
    /// <summary>
    /// 刷新价格的线程
    /// </summary>
	private Thread refreshThread;

    /// <summary>
    /// 构造函数
    /// </summary>
    public OrderDialog()
	{
		InitializeComponent();
	}

	public string GetSymbol()
	{
		return currentSymbol;
	}

	public void SetSymbol(string symbol)
	{
		currentSymbol = symbol;
	}

	/// <summary>
	/// 获取交易价格
	/// </summary>
	public decimal GetPrice()
	{
		return currentPrice;
	}

	/// <summary>
	/// 设置交易价格
	/// </summary>
	public void SetPrice(decimal value)
	{
		currentPrice = value;
	}


	/// <summary>
	/// 获取最大交易数量
	/// </summary>
	public decimal GetMaxQuantity()
	{
		return maxQuantity;
	}

	
	/// <summary>
	/// 设置最大交易数量
	/// </summary>
	public void SetMaxQuantity(decimal value)
	{
		maxQuantity = value;
	}

	public bool GetIsBuy()
	{
		return isBuy;
	}

	/// <summary>
	/// 设置buy or sell,true代表BUY
	/// </summary>
	public void SetIsBuy(bool value)
	{
		isBuy = value;
	}

	public TradeType GetTradeType()
	{
		return tradeType;
	}

	public void SetTradeType(TradeType value)
	{
		tradeType = value;
	}

	public int GetTicketId()
	{
		return ticketId;
	}

	public void SetTicketId(int value)
	{
		ticketId = value;
	}

	public OrderInfo BuildOrder()
	{
		// Each call refills and returns the same order instance rather than creating a new one.
		this.order.Symbol = AppHelper.ToMomsSymbol(this.txtSymbol.Text);
		this.order.Price = this.numPrice.Value;
		this.order.Quantity = (int)this.numQty.Value;
		this.order.OrderType = this.rbBuy.Checked ? BuySell.Bid : BuySell.Ask;
		// OrderTypeReal is fixed to Fx5Trading here, and the tradeType field is not read.
		this.order.OrderTypeReal = TradeType.Fx5Trading;
		this.order.TicketId = ticketId;
		return this.order;
	}


	/// <summary>
	/// 初始化界面
	/// </summary>
	private void OrderDialog_Load(object sender, EventArgs e)
	{
		try
		{
			this.rbBuy.Checked = isBuy;
			this.txtSymbol.Text = currentSymbol;
			this.numPrice.Value = currentPrice;
			// Maximum is set before Value, so the starting quantity, which is the full maximum,
			// stays within the control's range.
			this.numQty.Maximum = maxQuantity;
			this.numQty.Value = maxQuantity;
			// When isBuy is false, rbSell is checked explicitly, because leaving rbBuy unchecked
			// does not by itself select sell.
			if (!this.rbBuy.Checked)
			{
				this.rbSell.Checked = true;
			}
			this.txtSymbolCaption.ReadOnly = true;
			this.txtSymbol.ReadOnly = true;
			this.numPrice.ReadOnly = true;
			//通过线程实现重复刷新
			refreshThread = new Thread(new ThreadStart(RefreshPriceLoop));
			refreshThread.Start();
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			// A failed load shows the error and sets the result to Cancel.
			base.DialogResult = DialogResult.Cancel;
		}
	}

    /// <summary>
    /// 确定按钮事件
    /// </summary>
	private void btnOK_Click(object sender, EventArgs e)
	{
		try
		{
            //校验传递的订单是否合法
			string text = this.BuildOrder().Validate();
			if (!string.IsNullOrEmpty(text))
			{
				MessageBox.Show(text, "Message", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// Setting the result to None keeps the dialog open so the user can correct the
				// order.
				base.DialogResult = DialogResult.None;
			}
			else
			{
                //校验订购买的量是否合法
				if (this.numQty.Value < 1M || this.numQty.Value > maxQuantity)
				{
					MessageBox.Show("Order qty range error!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
                    //通过校验之后点击OK按钮才算是交易成功
					this.order.AcceptedAd = DateTime.Now;
					
					//在这里关闭交易完成窗口
					this.refreshThread.Abort();
					base.DialogResult = DialogResult.OK;
				}
			}
		}
		catch (Exception e1)
		{
			MessageBox.Show(e1.Message, "Message", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	/// <summary>
	/// 更新价格定时器事件
	/// </summary>
	private void priceTimer_Tick(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// 刷新价格线程
	/// </summary>
	private void RefreshPriceLoop()
	{
		while (true)
		{
            //每1000毫秒查询一次价格
            Thread.Sleep(1000);
			// The thread sleeps before each refresh, so the first price update arrives about one
			// second after load.
			RefreshPrice();
		}
	}

	/// <summary>
	/// 刷新价格
	/// </summary>
	private void RefreshPrice()
	{
		try
		{
			if (this.numPrice.InvokeRequired)
			{
				// Invoke runs this same method again on the UI thread, where InvokeRequired is
				// false, so the else branch does the update.
				base.Invoke(new RefreshHandler(this.RefreshPrice));
			}
			else
			{
                // The quote side is the opposite of the order side: a buy reads the Ask price and
                // a sell reads the Bid price.
                var buySell = !isBuy ? BuySell.Bid : BuySell.Ask;
                this.numPrice.Value = Convert.ToDecimal(AppHelper.GetPrice(this.txtSymbol.Text.Trim(), buySell));
			}
		}
		catch (Exception ee)
		{
		}
	}

    /// <summary>
    /// 关闭交易界面
    /// </summary>
	private void FormOnFormClosing(object sender, FormClosingEventArgs e)
	{
		try
		{
			// Aborting here ends the endless refresh loop so it cannot keep invoking onto a
			// closing form.
			this.refreshThread.Abort();
		}
		catch (Exception ee)
		{
		}
	}
}
