/*
 * Lets the user edit four alert scripts, a symbol, a periodicity and a bar count, plus optional
 * order settings, and then evaluates those scripts live against a trade session. Start checks the
 * inputs and the scripts, then gets a session from the analysis service or requests one. It loads
 * that session's bars into four Alert objects and turns on a 500 ms timer that appends or rewrites
 * the newest record on each tick. When an alert fires, its handler sets one-shot latches, logs a
 * line to the results list and, with advanced checked, places an order through the host's orders
 * view. Setups are stored as one separator-joined string under a prefixed key in the adapter
 * service's user data and read back by position; any edit sets the modified flag, which makes
 * choosing another setup offer a save first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using TradeScriptLib;

/// <summary>
/// Implements IAnalysisHost with empty data callbacks and a zero native handle, so this control
/// gets its bar data only by polling session.Data on the timer.
/// </summary>
public sealed class AlertSetupControl : UserControl, IAnalysisHost
{
    #region Designer Controls

    private IContainer components;
    internal Panel LowerPanel;
    internal NGrouper GeneralGroup;
    internal NComboBox PrimaryCombo;
    internal NTextBox PrimaryTextBox;
    internal Label PrimaryLabel;
    internal Label SecondaryLabel;
    internal NNumericUpDown CountUpDown;
    internal Label CountLabel;
    internal NComboBox SourceCombo;
    internal Label SourceLabel;
    internal NGrouper ModeGroup;
    internal NRadioButton GoodTillDateRadio;
    internal NRadioButton ImmediateOrCancelRadio;
    internal NRadioButton GoodTillCancelRadio;
    internal NRadioButton DayRadio;
    internal NGrouper StopGroup;
    internal NTextBox StopValueBox;
    internal Label StopValueLabel;
    internal NRadioButton StopLimitRadio;
    internal NRadioButton LimitRadio;
    internal NRadioButton StopRadio;
    internal NRadioButton MarketRadio;
    internal NTextBox ThirdScriptBox;
    internal NTabPage FourthScriptPage;
    internal NTextBox FourthScriptBox;
    internal ImageList TabImages;
    internal NTabPage ThirdScriptPage;
    internal NTextBox SecondScriptBox;
    internal NTabControl ScriptTabs;
    internal NTabPage FirstScriptPage;
    internal NTextBox FirstScriptBox;
    internal NTabPage SecondScriptPage;
    internal NComboBox SavedSetupCombo;
    internal NGrouper InputGroup;
    internal NComboBox PeriodicityCombo;
    internal Label PeriodicityLabel;
    internal Label SizeLabel;
    internal NTextBox BarCountBox;
    internal Label SymbolLabel;
    internal NTextBox SymbolBox;
    internal NGrouper ResultsGroup;
    internal ListView ResultsList;
    internal ColumnHeader TimeColumn;
    internal ColumnHeader MessageColumn;
    internal NButton DeleteProfileButton;
    internal NGrouper ProfileGroup;
    internal Label ProfileLabel;
    internal NButton SaveProfileButton;
    internal NTextBox ProfileNameBox;
    internal Label ProfileNameLabel;
    internal NCheckBox AdvancedCheck;
    internal NButton StartButton;
    internal System.Windows.Forms.Timer PollTimer;
    internal NButton ResetButton;

    #endregion

    #region Private Data

    /// <summary>
    /// Set by the input handlers and by start or stop, and cleared after load, after a successful
    /// save and after a setup loads. While it is true, choosing another saved setup asks whether to
    /// save first.
    /// </summary>
    private bool modified;
    private readonly HostContext host;
    private readonly AnalysisService analysisService;
    /// <summary>
    /// Set by StartAnalysis from GetSession and again by StartSession, and it may be null. The
    /// timer tick and PlaceOrder read it, and ReleaseSession drops one reference from it.
    /// </summary>
    private TradeSession session;

    /// <summary>
    /// All four alerts get the same bars, and each runs the script from one tab. The constructor
    /// wires their AlertRaised events to the matching signal handlers.
    /// </summary>
    private readonly Alert longAlert = new Alert();
    private readonly Alert shortAlert = new Alert();
    private readonly Alert closeLongAlert = new Alert();
    private readonly Alert closeShortAlert = new Alert();

    private readonly M4.modulusfe.platform.Service adapterService;

    /// <summary>
    /// One-shot latches: a handler returns at once while its own flag is set, and it clears the
    /// flags of the signals it overrides. ResetSignals clears all four when the name, symbol,
    /// periodicity, bar count or any script is edited.
    /// </summary>
    private bool m_bSendLong;
    private bool m_bSendShort;
    private bool m_bSendCloseLong;
    private bool m_bSendCloseShort;

    /// <summary>
    /// Static, so the 15-second status throttle in OnLongSignal and OnShortSignal is shared by
    /// every instance of this control.
    /// </summary>
    private static DateTime last_timeLongSignal_called = DateTime.MinValue;
    private static DateTime last_timeShortSignal_called = DateTime.MinValue;
    /// <summary>
    /// Record count seen on the previous tick. A tick whose count differs appends a record, and an
    /// equal count rewrites the last one.
    /// </summary>
    private int currBarCount = 0;
    /// <summary>
    /// Static record count at which the last order was placed. PlaceOrder skips while the session's
    /// count still equals it, which gives at most one order per bar across all instances.
    /// </summary>
    private static int currentAlertRecords = 0;
    /// <summary>
    /// Used to parse startTime and to format the time column of the results list.
    /// </summary>
    private static readonly CultureInfo english_culture = new CultureInfo(StringTable.Get(1932578051));
    /// <summary>
    /// Static time of the last logged signal. LogSignal drops entries that come within 5 seconds of
    /// it and then moves it to the current time.
    /// </summary>
    private static DateTime startTime = DateTime.Parse(StringTable.Get(1932576803), english_culture.DateTimeFormat);

    #endregion

    /// <summary>
    /// Each lambda reads SymbolBox.Text when the alert is raised, not at construction, so a handler
    /// gets whatever symbol is shown when the alert fires.
    /// </summary>
    public AlertSetupControl(HostContext host, AnalysisService analysisService, M4.modulusfe.platform.Service adapterService)
    {
        InitializeComponent();
        this.host = host;
        this.analysisService = analysisService;
        this.adapterService = adapterService;
        longAlert.AlertRaised += alertName => OnLongSignal(this.SymbolBox.Text, alertName);
        shortAlert.AlertRaised += alertName => OnShortSignal(this.SymbolBox.Text, alertName);
        closeLongAlert.AlertRaised += alertName => OnCloseLongSignal(this.SymbolBox.Text, alertName);
        closeShortAlert.AlertRaised += alertName => OnCloseShortSignal(this.SymbolBox.Text, alertName);
    }

    /// <summary>
    /// The designer container also owns the image list and the poll timer, because both were
    /// created with it, so disposing it disposes them too.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// LowerPanel starts disabled and only the advanced check enables it; DayRadio and MarketRadio
    /// start checked. PollTimer is built with a 500 ms interval but stays off until StartSession.
    /// Most input controls send their change events to handlers that set modified.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AlertSetupControl));
        this.LowerPanel = new Panel();
        this.GeneralGroup = new NGrouper();
        this.PrimaryCombo = new NComboBox();
        this.PrimaryTextBox = new NTextBox();
        this.PrimaryLabel = new Label();
        this.SecondaryLabel = new Label();
        this.CountUpDown = new NNumericUpDown();
        this.CountLabel = new Label();
        this.SourceCombo = new NComboBox();
        this.SourceLabel = new Label();
        this.ModeGroup = new NGrouper();
        this.GoodTillDateRadio = new NRadioButton();
        this.ImmediateOrCancelRadio = new NRadioButton();
        this.GoodTillCancelRadio = new NRadioButton();
        this.DayRadio = new NRadioButton();
        this.StopGroup = new NGrouper();
        this.StopValueBox = new NTextBox();
        this.StopValueLabel = new Label();
        this.StopLimitRadio = new NRadioButton();
        this.LimitRadio = new NRadioButton();
        this.StopRadio = new NRadioButton();
        this.MarketRadio = new NRadioButton();
        this.ThirdScriptBox = new NTextBox();
        this.FourthScriptPage = new NTabPage();
        this.FourthScriptBox = new NTextBox();
        this.TabImages = new ImageList(this.components);
        this.ThirdScriptPage = new NTabPage();
        this.SecondScriptBox = new NTextBox();
        this.ScriptTabs = new NTabControl();
        this.FirstScriptPage = new NTabPage();
        this.FirstScriptBox = new NTextBox();
        this.SecondScriptPage = new NTabPage();
        this.SavedSetupCombo = new NComboBox();
        this.InputGroup = new NGrouper();
        this.PeriodicityCombo = new NComboBox();
        this.PeriodicityLabel = new Label();
        this.SizeLabel = new Label();
        this.BarCountBox = new NTextBox();
        this.SymbolLabel = new Label();
        this.SymbolBox = new NTextBox();
        this.ResultsGroup = new NGrouper();
        this.ResultsList = new ListView();
        this.TimeColumn = new ColumnHeader();
        this.MessageColumn = new ColumnHeader();
        this.DeleteProfileButton = new NButton();
        this.ProfileGroup = new NGrouper();
        this.ProfileLabel = new Label();
        this.SaveProfileButton = new NButton();
        this.ProfileNameBox = new NTextBox();
        this.ProfileNameLabel = new Label();
        this.AdvancedCheck = new NCheckBox();
        this.StartButton = new NButton();
        this.PollTimer = new System.Windows.Forms.Timer(this.components);
        this.ResetButton = new NButton();
        this.LowerPanel.SuspendLayout();
        ((ISupportInitialize)(this.GeneralGroup)).BeginInit();
        this.GeneralGroup.SuspendLayout();
        ((ISupportInitialize)(this.CountUpDown)).BeginInit();
        ((ISupportInitialize)(this.ModeGroup)).BeginInit();
        this.ModeGroup.SuspendLayout();
        ((ISupportInitialize)(this.StopGroup)).BeginInit();
        this.StopGroup.SuspendLayout();
        this.FourthScriptPage.SuspendLayout();
        this.ThirdScriptPage.SuspendLayout();
        this.ScriptTabs.SuspendLayout();
        this.FirstScriptPage.SuspendLayout();
        this.SecondScriptPage.SuspendLayout();
        ((ISupportInitialize)(this.InputGroup)).BeginInit();
        this.InputGroup.SuspendLayout();
        ((ISupportInitialize)(this.ResultsGroup)).BeginInit();
        this.ResultsGroup.SuspendLayout();
        ((ISupportInitialize)(this.ProfileGroup)).BeginInit();
        this.ProfileGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // LowerPanel
        // 
        this.LowerPanel.Controls.Add(this.GeneralGroup);
        this.LowerPanel.Controls.Add(this.SourceCombo);
        this.LowerPanel.Controls.Add(this.SourceLabel);
        this.LowerPanel.Controls.Add(this.ModeGroup);
        this.LowerPanel.Controls.Add(this.StopGroup);
        this.LowerPanel.Enabled = false;
        this.LowerPanel.Location = new Point(13, 391);
        this.LowerPanel.Name = StringTable.Get(1932576816);
        this.LowerPanel.Size = new Size(706, 192);
        this.LowerPanel.TabIndex = 153;
        // 
        // GeneralGroup
        // 
        this.GeneralGroup.Controls.Add(this.PrimaryCombo);
        this.GeneralGroup.Controls.Add(this.PrimaryTextBox);
        this.GeneralGroup.Controls.Add(this.PrimaryLabel);
        this.GeneralGroup.Controls.Add(this.SecondaryLabel);
        this.GeneralGroup.Controls.Add(this.CountUpDown);
        this.GeneralGroup.Controls.Add(this.CountLabel);
        this.GeneralGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.GeneralGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.GeneralGroup.FooterItem.Visible = false;
        this.GeneralGroup.HeaderItem.Text = StringTable.Get(1932576980);
        this.GeneralGroup.Location = new Point(1, 66);
        this.GeneralGroup.Name = StringTable.Get(1932576992);
        this.GeneralGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.GeneralGroup.Size = new Size(245, 122);
        this.GeneralGroup.TabIndex = 13;
        this.GeneralGroup.Text = StringTable.Get(1932576980);
        // 
        // PrimaryCombo
        // 
        this.PrimaryCombo.ListProperties.ColumnOnLeft = false;
        this.PrimaryCombo.Location = new Point(103, 59);
        this.PrimaryCombo.Name = StringTable.Get(1932577022);
        this.PrimaryCombo.Palette.Scheme = ColorScheme.WindowsDefault;
        this.PrimaryCombo.Size = new Size(92, 22);
        this.PrimaryCombo.TabIndex = 17;
        this.PrimaryCombo.SelectedIndexChanged += new EventHandler(this.PrimaryCombo_SelectedIndexChanged);
        // 
        // PrimaryTextBox
        // 
        this.PrimaryTextBox.Location = new Point(103, 34);
        this.PrimaryTextBox.Name = StringTable.Get(1932576907);
        this.PrimaryTextBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.PrimaryTextBox.Size = new Size(92, 18);
        this.PrimaryTextBox.TabIndex = 16;
        this.PrimaryTextBox.TextChanged += new EventHandler(this.PrimaryTextBox_TextChanged);
        // 
        // PrimaryLabel
        // 
        this.PrimaryLabel.AutoSize = true;
        this.PrimaryLabel.BackColor = Color.Transparent;
        this.PrimaryLabel.Location = new Point(40, 63);
        this.PrimaryLabel.Name = StringTable.Get(1932576934);
        this.PrimaryLabel.Size = new Size(55, 13);
        this.PrimaryLabel.TabIndex = 54;
        this.PrimaryLabel.Text = StringTable.Get(1932576944);
        // 
        // SecondaryLabel
        // 
        this.SecondaryLabel.AutoSize = true;
        this.SecondaryLabel.BackColor = Color.Transparent;
        this.SecondaryLabel.Location = new Point(54, 37);
        this.SecondaryLabel.Name = StringTable.Get(1932577089);
        this.SecondaryLabel.Size = new Size(41, 13);
        this.SecondaryLabel.TabIndex = 52;
        this.SecondaryLabel.Text = StringTable.Get(1932577105);
        // 
        // CountUpDown
        // 
        this.CountUpDown.Location = new Point(103, 86);
        this.CountUpDown.Name = StringTable.Get(1932577124);
        this.CountUpDown.Palette.Scheme = ColorScheme.WindowsDefault;
        this.CountUpDown.Size = new Size(60, 20);
        this.CountUpDown.TabIndex = 18;
        this.CountUpDown.Value = new decimal(new int[] { 10, 0, 0, 0 });
        this.CountUpDown.ValueChanged += new EventHandler(this.CountUpDown_ValueChanged);
        // 
        // CountLabel
        // 
        this.CountLabel.AutoSize = true;
        this.CountLabel.BackColor = Color.Transparent;
        this.CountLabel.Location = new Point(49, 90);
        this.CountLabel.Name = StringTable.Get(1932577143);
        this.CountLabel.Size = new Size(46, 13);
        this.CountLabel.TabIndex = 49;
        this.CountLabel.Text = StringTable.Get(1932577025);
        // 
        // SourceCombo
        // 
        this.SourceCombo.ListProperties.ColumnOnLeft = false;
        this.SourceCombo.Location = new Point(52, 30);
        this.SourceCombo.Name = StringTable.Get(1932577046);
        this.SourceCombo.Palette.Scheme = ColorScheme.WindowsDefault;
        this.SourceCombo.Size = new Size(170, 22);
        this.SourceCombo.TabIndex = 12;
        // 
        // SourceLabel
        // 
        this.SourceLabel.AutoSize = true;
        this.SourceLabel.Location = new Point(2, 34);
        this.SourceLabel.Name = StringTable.Get(1932577059);
        this.SourceLabel.Size = new Size(45, 13);
        this.SourceLabel.TabIndex = 124;
        this.SourceLabel.Text = StringTable.Get(1932577078);
        // 
        // ModeGroup
        // 
        this.ModeGroup.Controls.Add(this.GoodTillDateRadio);
        this.ModeGroup.Controls.Add(this.ImmediateOrCancelRadio);
        this.ModeGroup.Controls.Add(this.GoodTillCancelRadio);
        this.ModeGroup.Controls.Add(this.DayRadio);
        this.ModeGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.ModeGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.ModeGroup.FooterItem.Visible = false;
        this.ModeGroup.HeaderItem.Text = StringTable.Get(1932577222);
        this.ModeGroup.Location = new Point(486, 66);
        this.ModeGroup.Name = StringTable.Get(1932577236);
        this.ModeGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ModeGroup.Size = new Size(211, 122);
        this.ModeGroup.TabIndex = 25;
        this.ModeGroup.Text = StringTable.Get(1932577222);
        // 
        // GoodTillDateRadio
        // 
        this.GoodTillDateRadio.AutoSize = true;
        this.GoodTillDateRadio.ButtonProperties.BorderOffset = 2;
        this.GoodTillDateRadio.Location = new Point(92, 58);
        this.GoodTillDateRadio.Name = StringTable.Get(1932577255);
        this.GoodTillDateRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.GoodTillDateRadio.Size = new Size(108, 17);
        this.GoodTillDateRadio.TabIndex = 29;
        this.GoodTillDateRadio.Text = StringTable.Get(1932577265);
        this.GoodTillDateRadio.TransparentBackground = true;
        this.GoodTillDateRadio.UseVisualStyleBackColor = false;
        this.GoodTillDateRadio.CheckedChanged += new EventHandler(this.GoodTillDateRadio_CheckedChanged);
        // 
        // ImmediateOrCancelRadio
        // 
        this.ImmediateOrCancelRadio.AutoSize = true;
        this.ImmediateOrCancelRadio.ButtonProperties.BorderOffset = 2;
        this.ImmediateOrCancelRadio.Location = new Point(13, 59);
        this.ImmediateOrCancelRadio.Name = StringTable.Get(1932577166);
        this.ImmediateOrCancelRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ImmediateOrCancelRadio.Size = new Size(47, 17);
        this.ImmediateOrCancelRadio.TabIndex = 28;
        this.ImmediateOrCancelRadio.Text = StringTable.Get(1932577181);
        this.ImmediateOrCancelRadio.TransparentBackground = true;
        this.ImmediateOrCancelRadio.UseVisualStyleBackColor = false;
        this.ImmediateOrCancelRadio.CheckedChanged += new EventHandler(this.ImmediateOrCancelRadio_CheckedChanged);
        // 
        // GoodTillCancelRadio
        // 
        this.GoodTillCancelRadio.AutoSize = true;
        this.GoodTillCancelRadio.ButtonProperties.BorderOffset = 2;
        this.GoodTillCancelRadio.Location = new Point(92, 31);
        this.GoodTillCancelRadio.Name = StringTable.Get(1932577191);
        this.GoodTillCancelRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.GoodTillCancelRadio.Size = new Size(105, 17);
        this.GoodTillCancelRadio.TabIndex = 27;
        this.GoodTillCancelRadio.Text = StringTable.Get(1932577201);
        this.GoodTillCancelRadio.TransparentBackground = true;
        this.GoodTillCancelRadio.UseVisualStyleBackColor = false;
        this.GoodTillCancelRadio.CheckedChanged += new EventHandler(this.GoodTillCancelRadio_CheckedChanged);
        // 
        // DayRadio
        // 
        this.DayRadio.AutoSize = true;
        this.DayRadio.ButtonProperties.BorderOffset = 2;
        this.DayRadio.Checked = true;
        this.DayRadio.Location = new Point(13, 31);
        this.DayRadio.Name = StringTable.Get(1932577358);
        this.DayRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.DayRadio.Size = new Size(44, 17);
        this.DayRadio.TabIndex = 26;
        this.DayRadio.TabStop = true;
        this.DayRadio.Text = StringTable.Get(1932577373);
        this.DayRadio.TransparentBackground = true;
        this.DayRadio.UseVisualStyleBackColor = false;
        this.DayRadio.CheckedChanged += new EventHandler(this.DayRadio_CheckedChanged);
        // 
        // StopGroup
        // 
        this.StopGroup.Controls.Add(this.StopValueBox);
        this.StopGroup.Controls.Add(this.StopValueLabel);
        this.StopGroup.Controls.Add(this.StopLimitRadio);
        this.StopGroup.Controls.Add(this.LimitRadio);
        this.StopGroup.Controls.Add(this.StopRadio);
        this.StopGroup.Controls.Add(this.MarketRadio);
        this.StopGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.StopGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.StopGroup.FooterItem.Visible = false;
        this.StopGroup.HeaderItem.Text = StringTable.Get(1932577383);
        this.StopGroup.Location = new Point(252, 66);
        this.StopGroup.Name = StringTable.Get(1932577398);
        this.StopGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.StopGroup.Size = new Size(228, 122);
        this.StopGroup.TabIndex = 19;
        this.StopGroup.Text = StringTable.Get(1932577383);
        // 
        // StopValueBox
        // 
        this.StopValueBox.Location = new Point(118, 84);
        this.StopValueBox.Name = StringTable.Get(1932577283);
        this.StopValueBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.StopValueBox.Size = new Size(79, 18);
        this.StopValueBox.TabIndex = 24;
        this.StopValueBox.TextChanged += new EventHandler(this.StopValueBox_TextChanged);
        // 
        // StopValueLabel
        // 
        this.StopValueLabel.AutoSize = true;
        this.StopValueLabel.BackColor = Color.Transparent;
        this.StopValueLabel.Location = new Point(25, 87);
        this.StopValueLabel.Name = StringTable.Get(1932577308);
        this.StopValueLabel.Size = new Size(88, 13);
        this.StopValueLabel.TabIndex = 45;
        this.StopValueLabel.Text = StringTable.Get(1932577314);
        // 
        // StopLimitRadio
        // 
        this.StopLimitRadio.AutoSize = true;
        this.StopLimitRadio.ButtonProperties.BorderOffset = 2;
        this.StopLimitRadio.Location = new Point(118, 59);
        this.StopLimitRadio.Name = StringTable.Get(1932577477);
        this.StopLimitRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.StopLimitRadio.Size = new Size(71, 17);
        this.StopLimitRadio.TabIndex = 23;
        this.StopLimitRadio.Text = StringTable.Get(1932577494);
        this.StopLimitRadio.TransparentBackground = true;
        this.StopLimitRadio.UseVisualStyleBackColor = false;
        this.StopLimitRadio.CheckedChanged += new EventHandler(this.StopLimitRadio_CheckedChanged);
        // 
        // LimitRadio
        // 
        this.LimitRadio.AutoSize = true;
        this.LimitRadio.ButtonProperties.BorderOffset = 2;
        this.LimitRadio.Location = new Point(118, 32);
        this.LimitRadio.Name = StringTable.Get(1932577505);
        this.LimitRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.LimitRadio.Size = new Size(46, 17);
        this.LimitRadio.TabIndex = 21;
        this.LimitRadio.Text = StringTable.Get(1932577526);
        this.LimitRadio.TransparentBackground = true;
        this.LimitRadio.UseVisualStyleBackColor = false;
        this.LimitRadio.CheckedChanged += new EventHandler(this.LimitRadio_CheckedChanged);
        // 
        // StopRadio
        // 
        this.StopRadio.AutoSize = true;
        this.StopRadio.ButtonProperties.BorderOffset = 2;
        this.StopRadio.Location = new Point(9, 58);
        this.StopRadio.Name = StringTable.Get(1932577530);
        this.StopRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.StopRadio.Size = new Size(83, 17);
        this.StopRadio.TabIndex = 22;
        this.StopRadio.Text = StringTable.Get(1932577430);
        this.StopRadio.TransparentBackground = true;
        this.StopRadio.UseVisualStyleBackColor = false;
        this.StopRadio.CheckedChanged += new EventHandler(this.StopRadio_CheckedChanged);
        // 
        // MarketRadio
        // 
        this.MarketRadio.AutoSize = true;
        this.MarketRadio.ButtonProperties.BorderOffset = 2;
        this.MarketRadio.Checked = true;
        this.MarketRadio.Location = new Point(9, 31);
        this.MarketRadio.Name = StringTable.Get(1932577440);
        this.MarketRadio.Palette.Scheme = ColorScheme.WindowsDefault;
        this.MarketRadio.Size = new Size(58, 17);
        this.MarketRadio.TabIndex = 20;
        this.MarketRadio.TabStop = true;
        this.MarketRadio.Text = StringTable.Get(1932577456);
        this.MarketRadio.TransparentBackground = true;
        this.MarketRadio.UseVisualStyleBackColor = false;
        this.MarketRadio.CheckedChanged += new EventHandler(this.MarketRadio_CheckedChanged);
        // 
        // ThirdScriptBox
        // 
        this.ThirdScriptBox.Dock = DockStyle.Fill;
        this.ThirdScriptBox.Location = new Point(0, 0);
        this.ThirdScriptBox.Multiline = true;
        this.ThirdScriptBox.Name = StringTable.Get(1932577607);
        this.ThirdScriptBox.Palette.Scheme = ColorScheme.Custom;
        this.ThirdScriptBox.ScrollBars = ScrollBars.Both;
        this.ThirdScriptBox.Size = new Size(692, 185);
        this.ThirdScriptBox.TabIndex = 10;
        this.ThirdScriptBox.TextChanged += new EventHandler(this.ScriptBox_TextChanged);
        // 
        // FourthScriptPage
        // 
        this.FourthScriptPage.Controls.Add(this.FourthScriptBox);
        this.FourthScriptPage.ImageIndex = 3;
        this.FourthScriptPage.Location = new Point(4, 29);
        this.FourthScriptPage.Name = StringTable.Get(1932577631);
        this.FourthScriptPage.Size = new Size(692, 185);
        this.FourthScriptPage.TabIndex = 4;
        this.FourthScriptPage.Text = StringTable.Get(1932577641);
        // 
        // FourthScriptBox
        // 
        this.FourthScriptBox.Dock = DockStyle.Fill;
        this.FourthScriptBox.Location = new Point(0, 0);
        this.FourthScriptBox.Multiline = true;
        this.FourthScriptBox.Name = StringTable.Get(1932577537);
        this.FourthScriptBox.Palette.Scheme = ColorScheme.Custom;
        this.FourthScriptBox.ScrollBars = ScrollBars.Both;
        this.FourthScriptBox.Size = new Size(692, 185);
        this.FourthScriptBox.TabIndex = 11;
        this.FourthScriptBox.TextChanged += new EventHandler(this.ScriptBox_TextChanged);
        // 
        // TabImages
        // 
        this.TabImages.ImageStream = (ImageListStreamer)resources.GetObject(StringTable.Get(1932577560));
        this.TabImages.TransparentColor = Color.Fuchsia;
        this.TabImages.Images.SetKeyName(0, "");
        this.TabImages.Images.SetKeyName(1, "");
        this.TabImages.Images.SetKeyName(2, "");
        this.TabImages.Images.SetKeyName(3, "");
        // 
        // ThirdScriptPage
        // 
        this.ThirdScriptPage.Controls.Add(this.ThirdScriptBox);
        this.ThirdScriptPage.ImageIndex = 2;
        this.ThirdScriptPage.Location = new Point(4, 29);
        this.ThirdScriptPage.Name = StringTable.Get(1932577596);
        this.ThirdScriptPage.Size = new Size(692, 185);
        this.ThirdScriptPage.TabIndex = 3;
        this.ThirdScriptPage.Text = StringTable.Get(1932577743);
        // 
        // SecondScriptBox
        // 
        this.SecondScriptBox.Dock = DockStyle.Fill;
        this.SecondScriptBox.Location = new Point(0, 0);
        this.SecondScriptBox.Multiline = true;
        this.SecondScriptBox.Name = StringTable.Get(1932577764);
        this.SecondScriptBox.Palette.Scheme = ColorScheme.Custom;
        this.SecondScriptBox.ScrollBars = ScrollBars.Both;
        this.SecondScriptBox.Size = new Size(692, 185);
        this.SecondScriptBox.TabIndex = 9;
        this.SecondScriptBox.TextChanged += new EventHandler(this.ScriptBox_TextChanged);
        // 
        // ScriptTabs
        // 
        this.ScriptTabs.Controls.Add(this.FirstScriptPage);
        this.ScriptTabs.Controls.Add(this.SecondScriptPage);
        this.ScriptTabs.Controls.Add(this.ThirdScriptPage);
        this.ScriptTabs.Controls.Add(this.FourthScriptPage);
        this.ScriptTabs.ImageList = this.TabImages;
        this.ScriptTabs.Location = new Point(9, 142);
        this.ScriptTabs.Name = StringTable.Get(1932577776);
        this.ScriptTabs.Padding = new Padding(4, 29, 4, 4);
        this.ScriptTabs.Palette.Scheme = ColorScheme.Custom;
        this.ScriptTabs.Selectable = true;
        this.ScriptTabs.SelectedIndex = 0;
        this.ScriptTabs.Size = new Size(700, 218);
        this.ScriptTabs.TabIndex = 152;
        // 
        // FirstScriptPage
        // 
        this.FirstScriptPage.Controls.Add(this.FirstScriptBox);
        this.FirstScriptPage.ImageIndex = 0;
        this.FirstScriptPage.Location = new Point(4, 29);
        this.FirstScriptPage.Name = StringTable.Get(1932577667);
        this.FirstScriptPage.Size = new Size(692, 185);
        this.FirstScriptPage.TabIndex = 1;
        this.FirstScriptPage.Text = StringTable.Get(1932577687);
        // 
        // FirstScriptBox
        // 
        this.FirstScriptBox.Dock = DockStyle.Fill;
        this.FirstScriptBox.Location = new Point(0, 0);
        this.FirstScriptBox.Multiline = true;
        this.FirstScriptBox.Name = StringTable.Get(1932577702);
        this.FirstScriptBox.Palette.Scheme = ColorScheme.Custom;
        this.FirstScriptBox.ScrollBars = ScrollBars.Both;
        this.FirstScriptBox.Size = new Size(692, 185);
        this.FirstScriptBox.TabIndex = 8;
        this.FirstScriptBox.TextChanged += new EventHandler(this.ScriptBox_TextChanged);
        // 
        // SecondScriptPage
        // 
        this.SecondScriptPage.Controls.Add(this.SecondScriptBox);
        this.SecondScriptPage.ImageIndex = 1;
        this.SecondScriptPage.Location = new Point(4, 29);
        this.SecondScriptPage.Name = StringTable.Get(1932577715);
        this.SecondScriptPage.Size = new Size(692, 185);
        this.SecondScriptPage.TabIndex = 2;
        this.SecondScriptPage.Text = StringTable.Get(1932575814);
        // 
        // SavedSetupCombo
        // 
        this.SavedSetupCombo.ListProperties.ColumnOnLeft = false;
        this.SavedSetupCombo.Location = new Point(81, 72);
        this.SavedSetupCombo.Name = StringTable.Get(1932575824);
        this.SavedSetupCombo.Palette.Scheme = ColorScheme.WindowsDefault;
        this.SavedSetupCombo.Size = new Size(179, 22);
        this.SavedSetupCombo.TabIndex = 2;
        this.SavedSetupCombo.SelectedIndexChanged += new EventHandler(this.SavedSetupCombo_SelectedIndexChanged);
        // 
        // InputGroup
        // 
        this.InputGroup.Controls.Add(this.PeriodicityCombo);
        this.InputGroup.Controls.Add(this.PeriodicityLabel);
        this.InputGroup.Controls.Add(this.SizeLabel);
        this.InputGroup.Controls.Add(this.BarCountBox);
        this.InputGroup.Controls.Add(this.SymbolLabel);
        this.InputGroup.Controls.Add(this.SymbolBox);
        this.InputGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.InputGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.InputGroup.FooterItem.Visible = false;
        this.InputGroup.HeaderItem.Text = StringTable.Get(1932575840);
        this.InputGroup.Location = new Point(374, 9);
        this.InputGroup.Name = StringTable.Get(1932575858);
        this.InputGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.InputGroup.Size = new Size(338, 119);
        this.InputGroup.TabIndex = 147;
        this.InputGroup.Text = StringTable.Get(1932575840);
        // 
        // PeriodicityCombo
        // 
        this.PeriodicityCombo.Items.AddRange(new object[] {
            new NListBoxItem(StringTable.Get(1932575744), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932575767), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932577373), -1, false, 0, new Size(0, 0)),
            new NListBoxItem(StringTable.Get(1932575768), -1, false, 0, new Size(0, 0))});
        this.PeriodicityCombo.ListProperties.ColumnOnLeft = false;
        this.PeriodicityCombo.Location = new Point(232, 39);
        this.PeriodicityCombo.Name = StringTable.Get(1932575789);
        this.PeriodicityCombo.Palette.Scheme = ColorScheme.WindowsDefault;
        this.PeriodicityCombo.Size = new Size(97, 20);
        this.PeriodicityCombo.TabIndex = 110;
        this.PeriodicityCombo.SelectedIndexChanged += new EventHandler(this.PeriodicityCombo_SelectedIndexChanged);
        // 
        // PeriodicityLabel
        // 
        this.PeriodicityLabel.AutoSize = true;
        this.PeriodicityLabel.BackColor = Color.Transparent;
        this.PeriodicityLabel.Location = new Point(171, 43);
        this.PeriodicityLabel.Name = StringTable.Get(1932575800);
        this.PeriodicityLabel.Size = new Size(55, 13);
        this.PeriodicityLabel.TabIndex = 108;
        this.PeriodicityLabel.Text = StringTable.Get(1932575951);
        // 
        // SizeLabel
        // 
        this.SizeLabel.AutoSize = true;
        this.SizeLabel.BackColor = Color.Transparent;
        this.SizeLabel.Location = new Point(8, 74);
        this.SizeLabel.Name = StringTable.Get(1932575961);
        this.SizeLabel.Size = new Size(58, 13);
        this.SizeLabel.TabIndex = 107;
        this.SizeLabel.Text = StringTable.Get(1932575980);
        // 
        // BarCountBox
        // 
        this.BarCountBox.Location = new Point(70, 71);
        this.BarCountBox.Name = StringTable.Get(1932575998);
        this.BarCountBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.BarCountBox.Size = new Size(79, 18);
        this.BarCountBox.TabIndex = 7;
        this.BarCountBox.TextChanged += new EventHandler(this.BarCountBox_TextChanged);
        // 
        // SymbolLabel
        // 
        this.SymbolLabel.AutoSize = true;
        this.SymbolLabel.BackColor = Color.Transparent;
        this.SymbolLabel.Location = new Point(23, 42);
        this.SymbolLabel.Name = StringTable.Get(1932575884);
        this.SymbolLabel.Size = new Size(41, 13);
        this.SymbolLabel.TabIndex = 106;
        this.SymbolLabel.Text = StringTable.Get(1932577105);
        // 
        // SymbolBox
        // 
        this.SymbolBox.Location = new Point(70, 40);
        this.SymbolBox.Name = StringTable.Get(1932575891);
        this.SymbolBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.SymbolBox.Size = new Size(79, 18);
        this.SymbolBox.TabIndex = 4;
        this.SymbolBox.TextChanged += new EventHandler(this.SymbolBox_TextChanged);
        // 
        // ResultsGroup
        // 
        this.ResultsGroup.Controls.Add(this.ResultsList);
        this.ResultsGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.ResultsGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.ResultsGroup.FooterItem.Visible = false;
        this.ResultsGroup.HeaderItem.Text = StringTable.Get(1932575907);
        this.ResultsGroup.Location = new Point(718, 9);
        this.ResultsGroup.Name = StringTable.Get(1932575926);
        this.ResultsGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ResultsGroup.Size = new Size(270, 585);
        this.ResultsGroup.TabIndex = 151;
        this.ResultsGroup.Text = StringTable.Get(1932575840);
        // 
        // ResultsList
        // 
        this.ResultsList.BackColor = Color.FromArgb(252, 252, 252);
        this.ResultsList.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.ResultsList.Columns.AddRange(new ColumnHeader[] {
            this.TimeColumn,
            this.MessageColumn});
        this.ResultsList.Dock = DockStyle.Fill;
        this.ResultsList.ForeColor = SystemColors.WindowText;
        this.ResultsList.FullRowSelect = true;
        this.ResultsList.GridLines = true;
        this.ResultsList.HeaderStyle = ColumnHeaderStyle.None;
        this.ResultsList.Location = new Point(1, 22);
        this.ResultsList.MultiSelect = false;
        this.ResultsList.Name = StringTable.Get(1932576070);
        this.ResultsList.Size = new Size(263, 557);
        this.ResultsList.TabIndex = 31;
        this.ResultsList.UseCompatibleStateImageBehavior = false;
        this.ResultsList.View = View.Details;
        // 
        // TimeColumn
        // 
        this.TimeColumn.Text = "";
        this.TimeColumn.Width = 135;
        // 
        // MessageColumn
        // 
        this.MessageColumn.Text = "";
        // 
        // DeleteProfileButton
        // 
        this.DeleteProfileButton.Enabled = false;
        this.DeleteProfileButton.Location = new Point(272, 72);
        this.DeleteProfileButton.Name = StringTable.Get(1932576083);
        this.DeleteProfileButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.DeleteProfileButton.Size = new Size(61, 23);
        this.DeleteProfileButton.TabIndex = 3;
        this.DeleteProfileButton.Text = StringTable.Get(1932576099);
        this.DeleteProfileButton.UseVisualStyleBackColor = false;
        this.DeleteProfileButton.Click += new EventHandler(this.DeleteProfileButton_Click);
        // 
        // ProfileGroup
        // 
        this.ProfileGroup.Controls.Add(this.DeleteProfileButton);
        this.ProfileGroup.Controls.Add(this.SavedSetupCombo);
        this.ProfileGroup.Controls.Add(this.ProfileLabel);
        this.ProfileGroup.Controls.Add(this.SaveProfileButton);
        this.ProfileGroup.Controls.Add(this.ProfileNameBox);
        this.ProfileGroup.Controls.Add(this.ProfileNameLabel);
        this.ProfileGroup.FooterItem.ContentAlign = ContentAlignment.MiddleRight;
        this.ProfileGroup.FooterItem.Text = StringTable.Get(1932576961);
        this.ProfileGroup.FooterItem.Visible = false;
        this.ProfileGroup.HeaderItem.Text = StringTable.Get(1932576113);
        this.ProfileGroup.Location = new Point(9, 9);
        this.ProfileGroup.Name = StringTable.Get(1932576012);
        this.ProfileGroup.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ProfileGroup.Size = new Size(358, 119);
        this.ProfileGroup.TabIndex = 146;
        this.ProfileGroup.Text = StringTable.Get(1932575840);
        // 
        // ProfileLabel
        // 
        this.ProfileLabel.AutoSize = true;
        this.ProfileLabel.BackColor = Color.Transparent;
        this.ProfileLabel.Font = new Font(StringTable.Get(1932576030), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.ProfileLabel.ForeColor = SystemColors.WindowText;
        this.ProfileLabel.Location = new Point(20, 76);
        this.ProfileLabel.Name = StringTable.Get(1932576051);
        this.ProfileLabel.Size = new Size(55, 13);
        this.ProfileLabel.TabIndex = 134;
        this.ProfileLabel.Text = StringTable.Get(1932576192);
        // 
        // SaveProfileButton
        // 
        this.SaveProfileButton.Location = new Point(272, 38);
        this.SaveProfileButton.Name = StringTable.Get(1932576211);
        this.SaveProfileButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.SaveProfileButton.Size = new Size(61, 23);
        this.SaveProfileButton.TabIndex = 1;
        this.SaveProfileButton.Text = StringTable.Get(1932576225);
        this.SaveProfileButton.UseVisualStyleBackColor = false;
        this.SaveProfileButton.Click += new EventHandler(this.SaveProfileButton_Click);
        // 
        // ProfileNameBox
        // 
        this.ProfileNameBox.Location = new Point(81, 40);
        this.ProfileNameBox.Name = StringTable.Get(1932576245);
        this.ProfileNameBox.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ProfileNameBox.Size = new Size(178, 18);
        this.ProfileNameBox.TabIndex = 0;
        this.ProfileNameBox.TextChanged += new EventHandler(this.ProfileNameBox_TextChanged);
        // 
        // ProfileNameLabel
        // 
        this.ProfileNameLabel.AutoSize = true;
        this.ProfileNameLabel.BackColor = Color.Transparent;
        this.ProfileNameLabel.Location = new Point(16, 42);
        this.ProfileNameLabel.Name = StringTable.Get(1932576134);
        this.ProfileNameLabel.Size = new Size(59, 13);
        this.ProfileNameLabel.TabIndex = 129;
        this.ProfileNameLabel.Text = StringTable.Get(1932576149);
        // 
        // AdvancedCheck
        // 
        this.AdvancedCheck.AutoSize = true;
        this.AdvancedCheck.ButtonProperties.BorderOffset = 2;
        this.AdvancedCheck.Location = new Point(15, 390);
        this.AdvancedCheck.Name = StringTable.Get(1932576164);
        this.AdvancedCheck.Size = new Size(152, 17);
        this.AdvancedCheck.TabIndex = 150;
        this.AdvancedCheck.Text = StringTable.Get(1932576179);
        this.AdvancedCheck.CheckedChanged += new EventHandler(this.AdvancedCheck_CheckedChanged);
        // 
        // StartButton
        // 
        this.StartButton.Border.BaseColor = Color.LimeGreen;
        this.StartButton.Border.Style = BorderStyle3D.Flat;
        this.StartButton.Location = new Point(612, 373);
        this.StartButton.Name = StringTable.Get(1932576336);
        this.StartButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.StartButton.Size = new Size(97, 23);
        this.StartButton.TabIndex = 148;
        this.StartButton.Text = StringTable.Get(1932576352);
        this.StartButton.UseVisualStyleBackColor = false;
        this.StartButton.Click += new EventHandler(this.StartButton_Click);
        // 
        // PollTimer
        // 
        this.PollTimer.Interval = 500;
        this.PollTimer.Tick += new EventHandler(this.PollTimer_Tick);
        // 
        // ResetButton
        // 
        this.ResetButton.Location = new Point(505, 373);
        this.ResetButton.Name = StringTable.Get(1932576383);
        this.ResetButton.Palette.Scheme = ColorScheme.WindowsDefault;
        this.ResetButton.Size = new Size(97, 23);
        this.ResetButton.TabIndex = 149;
        this.ResetButton.Text = StringTable.Get(1932576276);
        this.ResetButton.UseVisualStyleBackColor = false;
        this.ResetButton.Click += new EventHandler(this.ResetButton_Click);
        // 
        // AlertSetupControl
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.ScriptTabs);
        this.Controls.Add(this.InputGroup);
        this.Controls.Add(this.ResultsGroup);
        this.Controls.Add(this.ProfileGroup);
        this.Controls.Add(this.AdvancedCheck);
        this.Controls.Add(this.StartButton);
        this.Controls.Add(this.ResetButton);
        this.Controls.Add(this.LowerPanel);
        this.Name = StringTable.Get(1932576288);
        this.Size = new Size(997, 602);
        this.Load += new EventHandler(this.AlertSetupControl_Load);
        this.Resize += new EventHandler(this.AlertSetupControl_Resize);
        this.LowerPanel.ResumeLayout(false);
        this.LowerPanel.PerformLayout();
        ((ISupportInitialize)(this.GeneralGroup)).EndInit();
        this.GeneralGroup.ResumeLayout(false);
        this.GeneralGroup.PerformLayout();
        ((ISupportInitialize)(this.CountUpDown)).EndInit();
        ((ISupportInitialize)(this.ModeGroup)).EndInit();
        this.ModeGroup.ResumeLayout(false);
        this.ModeGroup.PerformLayout();
        ((ISupportInitialize)(this.StopGroup)).EndInit();
        this.StopGroup.ResumeLayout(false);
        this.StopGroup.PerformLayout();
        this.FourthScriptPage.ResumeLayout(false);
        this.ThirdScriptPage.ResumeLayout(false);
        this.ScriptTabs.ResumeLayout(false);
        this.FirstScriptPage.ResumeLayout(false);
        this.SecondScriptPage.ResumeLayout(false);
        ((ISupportInitialize)(this.InputGroup)).EndInit();
        this.InputGroup.ResumeLayout(false);
        this.InputGroup.PerformLayout();
        ((ISupportInitialize)(this.ResultsGroup)).EndInit();
        this.ResultsGroup.ResumeLayout(false);
        ((ISupportInitialize)(this.ProfileGroup)).EndInit();
        this.ProfileGroup.ResumeLayout(false);
        this.ProfileGroup.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    #region Private

    /// <summary>
    /// Order matters here. The lists are filled before any selection is made, and setting the
    /// periodicity and primary-combo indices fires handlers that set modified and clear the
    /// latches, so the flag has to be cleared last.
    /// </summary>
    private void AlertSetupControl_Load(object sender, EventArgs e)
    {
        this.ProfileNameBox.Focus();
        FillSources();
        FillSavedSetups();
        this.PeriodicityCombo.SelectedIndex = 0;
        PrimaryCombo.Items.Add(StringTable.Get(1932576305));
        PrimaryCombo.Items.Add(StringTable.Get(1932576452));
        PrimaryCombo.Items.Add(StringTable.Get(1932576457));
        this.PrimaryCombo.SelectedIndex = 0;

        modified = false;                                 // Reset the modified flag
    }

    /// <summary>
    /// Locks or unlocks every input area while analysis runs. The start and reset buttons and the
    /// results list are not affected.
    /// </summary>
    private void EnableControls(bool enable)
    {
        ProfileGroup.Enabled = enable;
        InputGroup.Enabled = enable;
        ScriptTabs.Enabled = enable;
        LowerPanel.Enabled = enable;
        AdvancedCheck.Enabled = enable;
    }

    /// <summary>
    /// The button caption doubles as the run state: the start caption means idle, and any other
    /// caption means running. A failed start returns the control to idle here, and a stop releases
    /// the alerts and the session.
    /// </summary>
    private void StartButton_Click(object sender, EventArgs e)
    {
        // to check validation
        if (!this.ValidateData())
        {
            return;
        }

        if (this.StartButton.Text == StringTable.Get(1932576352))
        {
            // Every false return from StartAnalysis happens before it changes the button, so the
            // restore below leaves the control idle, as it already was.
            if (!StartAnalysis())
            {
                EnableControls(true);
                ResetStartButton();
            }
        }
        else
        {
            this.StartButton.Text = StringTable.Get(1932576352);
            this.StartButton.Border.BaseColor = Color.LimeGreen;
            EnableControls(true);
            this.StartButton.Border.Update();
            ReleaseSession();
        }
        // Start and stop count as edits because the button caption is the last field written to a
        // saved setup.
        modified = true;
    }

    /// <summary>
    /// Restores the idle caption and the green border, and re-enables the button that StartAnalysis
    /// disables while a session is pending.
    /// </summary>
    private void ResetStartButton()
    {
        this.StartButton.Text = StringTable.Get(1932576352);
        this.StartButton.Border.BaseColor = Color.LimeGreen;
        this.StartButton.Border.Update();
        this.StartButton.Enabled = true;
    }

    /// <summary>
    /// Only asks the host to show help text; it resets no state.
    /// </summary>
    private void ResetButton_Click(object sender, EventArgs e)
    {
        host.ShowHelp(StringTable.Get(1932576488), StringTable.Get(1932576429));
    }

    /// <summary>
    /// Lays the control out from the bottom up: the script tabs take the height left after the
    /// lower panel and a 20 px margin, and the buttons, the check box and the panel sit just below
    /// the tabs. For example, a 602 px tall control with the tabs at top 142 and a 192 px panel
    /// gives tabs 602-142-192-20 = 248 px tall, buttons at 400 and the panel at 410.
    /// </summary>
    private void AlertSetupControl_Resize(object sender, EventArgs e)
    {
        ScriptTabs.Height = this.Height - ScriptTabs.Top - LowerPanel.Height - 20;
        StartButton.Top = ScriptTabs.Top + ScriptTabs.Height + 10;
        ResetButton.Top = ScriptTabs.Top + ScriptTabs.Height + 10;
        LowerPanel.Top = ScriptTabs.Top + ScriptTabs.Height + 20;
        ResultsGroup.Width = this.Width - ResultsGroup.Left - 8;
        ResultsGroup.Height = this.Height - 16;
        AdvancedCheck.Top = ScriptTabs.Top + ScriptTabs.Height + 10;
        // The message column fills the width that the 135 px time column and an 8 px margin leave
        // over.
        ResultsList.Columns[1].Width = ResultsGroup.Width - ResultsList.Columns[0].Width - 8;
    }

    /// <summary>
    /// Edits that change what the scripts see also clear the signal latches, so the next alert of
    /// any kind acts again.
    /// </summary>
    private void ProfileNameBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
        ResetSignals();
    }

    private void SymbolBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
        ResetSignals();
    }

    private void PeriodicityCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        modified = true;
        ResetSignals();
    }

    private void BarCountBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
        ResetSignals();
    }

    private void ScriptBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
        ResetSignals();
    }

    /// <summary>
    /// Only the input handlers above call this. A stop goes through ReleaseSession, which leaves
    /// the latches as they are.
    /// </summary>
    private void ResetSignals()
    {
        m_bSendLong = false;
        m_bSendShort = false;
        m_bSendCloseLong = false;
        m_bSendCloseShort = false;
    }

    /// <summary>
    /// The order panel can be used only while advanced is checked, and the signal handlers place
    /// orders only in that case.
    /// </summary>
    private void AdvancedCheck_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
        LowerPanel.Enabled = AdvancedCheck.Checked;
        if (AdvancedCheck.Checked)
        {
            host.ShowStatus(StringTable.Get(1932576442));
            host.ShowStatus(StringTable.Get(1932576602));
        }
        else
        {
            host.ShowStatus(StringTable.Get(1932576635));
        }
    }

    /// <summary>
    /// The order settings below set modified but leave the signal latches alone, because they only
    /// affect what PlaceOrder sends.
    /// </summary>
    private void PrimaryCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void CountUpDown_ValueChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void MarketRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void StopRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void LimitRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void StopLimitRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void StopValueBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void DayRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void ImmediateOrCancelRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void GoodTillCancelRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void GoodTillDateRadio_CheckedChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    private void PrimaryTextBox_TextChanged(object sender, EventArgs e)
    {
        modified = true;
    }

    /// <summary>
    /// Returns each key in the host's user-data group as a string, or null when the service returns
    /// null. Exceptions from the service pass up to the callers, which catch them.
    /// </summary>
    private string[] ListStoredKeys()
    {
        object[] data = adapterService.ListUserData(HostContext.UserDataNamespace, HostContext.UserDataSection, HostContext.UserDataGroup);
        if (data == null)
        {
            return null;
        }

        string[] keys = new string[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            keys[i] = data[i].ToString();
        }
        return keys;
    }

    /// <summary>
    /// Adds the keys that carry one prefix to the source list, with the prefix removed. A service
    /// failure or a null list leaves the list unchanged. The list is not cleared first, and Load is
    /// the only caller.
    /// </summary>
    private void FillSources()
    {
        string[] keys;
        try
        {
            keys = ListStoredKeys();
        }
        catch (Exception)
        {
            return;
        }

        if (keys == null)
        {
            return;
        }

        string prefix = StringTable.Get(1932576538);
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].StartsWith(prefix))
            {
                // Replace removes the prefix wherever it occurs in the key, not only at the start.
                SourceCombo.Items.Add(keys[i].Replace(prefix, string.Empty));
                SourceCombo.Items[SourceCombo.Items.Count - 1].Tag = string.Empty;
            }
        }
    }

    /// <summary>
    /// Rebuilds the saved-setup list from the keys that carry the setup prefix, the same prefix
    /// SaveSetupWithPrompt and LoadSetup put in front of a name. A service failure leaves the old
    /// items in place.
    /// </summary>
    private void FillSavedSetups()
    {
        string[] keys;
        try
        {
            keys = ListStoredKeys();
        }
        catch (Exception)
        {
            return;
        }

        if (keys == null)
        {
            return;
        }

        SavedSetupCombo.Items.Clear();
        string prefix = StringTable.Get(1932576564);
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].StartsWith(prefix))
            {
                SavedSetupCombo.Items.Add(keys[i].Replace(prefix, string.Empty));
            }
        }
    }

    /// <summary>
    /// Checks the fields in screen order and stops at the first failure, focusing that field and
    /// showing a modal error. To pass, a setup needs a profile name, a symbol, periodicity text, a
    /// bar count from 0 to int.MaxValue and, with advanced checked, a non-blank primary text.
    /// </summary>
    private bool ValidateData()
    {
        string caption = StringTable.Get(1932576754);

        if (this.ProfileNameBox.Text == string.Empty)
        {
            this.ProfileNameBox.Focus();
            MessageBox.Show(StringTable.Get(1932576715), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        if (this.SymbolBox.Text == string.Empty)
        {
            this.SymbolBox.Focus();
            MessageBox.Show(StringTable.Get(1932576641), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        if (this.PeriodicityCombo.Text == string.Empty)
        {
            this.PeriodicityCombo.Focus();
            MessageBox.Show(StringTable.Get(1932576677), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // The IsNumeric check and the uint parse that follows both use the same message. Only the
        // parse rejects negatives and values above int.MaxValue, and only the parse failure
        // refocuses the box.
        if (this.BarCountBox.Text == string.Empty || !Microsoft.VisualBasic.Information.IsNumeric(this.BarCountBox.Text))
        {
            MessageBox.Show(StringTable.Get(1932574791), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // With its default integer style, uint.TryParse also rejects text that IsNumeric accepts
        // with a decimal point or an exponent, such as 12.5 or 1e3.
        uint barCount;
        if (!uint.TryParse(this.BarCountBox.Text, out barCount) || barCount > int.MaxValue)
        {
            this.BarCountBox.SelectAll();
            this.BarCountBox.Focus();
            MessageBox.Show(StringTable.Get(1932574791), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        if (this.AdvancedCheck.Checked)
        {
            // Writing the trimmed text back fires the box's TextChanged handler, which sets
            // modified.
            this.PrimaryTextBox.Text = this.PrimaryTextBox.Text.Trim();
            if (this.PrimaryTextBox.TextLength == 0)
            {
                this.PrimaryTextBox.Focus();
                MessageBox.Show(StringTable.Get(1932576641), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        return true;
    }

    private void SaveProfileButton_Click(object sender, EventArgs e)
    {
        SaveSetupWithPrompt(false);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Public entry point for the host; saves without asking.
    /// </summary>
    public void SaveSetup()
    {
        SaveSetupWithPrompt(false);
    }

    /// <summary>
    /// Joins 23 values with a separator character and stores them under the setup prefix plus the
    /// name. With prompt set, a Yes/No question comes first. An empty name gets a default wording
    /// in that question, but ValidateData then rejects the empty profile name, so nothing is
    /// stored.
    /// </summary>
    public void SaveSetupWithPrompt(bool prompt)
    {
        string name = this.ProfileNameBox.Text;
        if (prompt)
        {
            if (name == string.Empty)
            {
                name = StringTable.Get(1932574829);
            }

            if (MessageBox.Show(StringTable.Get(1932574834) + name + StringTable.Get(1932574735), StringTable.Get(1932574742), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
        }

        if (!ValidateData())
        {
            return;
        }

        // The three setup controls stay disabled until the end of the save.
        // SavedSetupCombo_SelectedIndexChanged checks this to tell a rebuild during a save from a
        // choice by the user.
        this.SaveProfileButton.Enabled = false;
        this.DeleteProfileButton.Enabled = false;
        this.SavedSetupCombo.Enabled = false;

        // LoadSetup splits on this same character, so a field that contains it shifts every later
        // field when the setup loads.
        string separator = Microsoft.VisualBasic.Strings.ChrW(134).ToString();
        // The field positions are the load format. Index 0 is the symbol, 1 the periodicity, 2 a
        // fixed string, 3 the bar count and 4-7 the scripts. Index 8 is advanced, 9 the source,
        // 10-12 the primary text, primary combo and count, 13-16 the order-type radios, 17 the
        // stop value, 18-21 the time-in-force radios and 22 the button caption. LoadSetup ignores
        // indices 2 and 22, and booleans are written as True or False text.
        object[] values =
        {
            this.SymbolBox.Text, separator,
            this.PeriodicityCombo.Text, separator,
            StringTable.Get(1932574756), separator,
            this.BarCountBox.Text, separator,
            this.FirstScriptBox.Text, separator,
            this.SecondScriptBox.Text, separator,
            this.ThirdScriptBox.Text, separator,
            this.FourthScriptBox.Text, separator,
            this.AdvancedCheck.Checked, separator,
            this.SourceCombo.Text, separator,
            this.PrimaryTextBox.Text, separator,
            this.PrimaryCombo.Text, separator,
            this.CountUpDown.Text, separator,
            this.MarketRadio.Checked, separator,
            this.StopRadio.Checked, separator,
            this.LimitRadio.Checked, separator,
            this.StopLimitRadio.Checked, separator,
            this.StopValueBox.Text, separator,
            this.DayRadio.Checked, separator,
            this.ImmediateOrCancelRadio.Checked, separator,
            this.GoodTillCancelRadio.Checked, separator,
            this.GoodTillDateRadio.Checked, separator,
            this.StartButton.Text
        };
        string data = string.Concat(values);

        try
        {
            adapterService.SetUserData(HostContext.UserDataNamespace, HostContext.UserDataSection, HostContext.UserDataGroup, StringTable.Get(1932576564) + name, data);
            // modified is cleared only when the store call succeeds. After a failure the error is
            // shown, but the list refresh below still runs.
            modified = false;
        }
        catch (Exception)
        {
            MessageBox.Show(StringTable.Get(1932574764), StringTable.Get(1932576754), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        // The list is rebuilt only when the name is not listed yet, and the new entry is then
        // selected. That selection fires the combo's handler, which, with the combo disabled, only
        // reloads the setup just saved.
        bool found = false;
        for (int i = 0; i < this.SavedSetupCombo.Items.Count; i++)
        {
            if (this.SavedSetupCombo.Items[i].Text == this.ProfileNameBox.Text)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            FillSavedSetups();
            for (int i = 0; i < this.SavedSetupCombo.Items.Count; i++)
            {
                if (this.SavedSetupCombo.Items[i].Text == name)
                {
                    this.SavedSetupCombo.SelectedIndex = i;
                    break;
                }
            }
        }

        UpdateDocumentCaption(this.ProfileNameBox.Text);
        this.SaveProfileButton.Enabled = true;
        // Delete stays disabled when nothing is selected.
        if (this.SavedSetupCombo.SelectedIndex > -1)
        {
            this.DeleteProfileButton.Enabled = true;
        }
        this.SavedSetupCombo.Enabled = true;
    }

    #endregion

    #region Setups

    /// <summary>
    /// Finds the host document whose client is this control by matching the client name and then
    /// the window handle, and sets its title to a fixed prefix plus the name. Reading Handle
    /// creates the window handle if it does not exist yet.
    /// </summary>
    private void UpdateDocumentCaption(string name)
    {
        NUIDocument[] documents = host.DockManager.DocumentManager.Documents;
        for (int i = 0; i < documents.Length; i++)
        {
            NUIDocument document = documents[i];
            if (document.Client.Name == StringTable.Get(1932576288))
            {
                AlertSetupControl control = (AlertSetupControl)document.Client;
                if (control.Handle == this.Handle)
                {
                    document.Text = StringTable.Get(1932574913) + name;
                }
            }
        }
    }

    private void SavedSetupCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        string chosen = this.SavedSetupCombo.Text;
        // Saving disables SavedSetupCombo while FillSavedSetups rebuilds its items. The Enabled
        // check keeps that rebuild from prompting for another save. Saving under a new name
        // selects that name, so the setup the user chose is selected again.
        if (modified && this.SavedSetupCombo.Enabled)
        {
            SaveSetupWithPrompt(true);
            SelectItemByText(this.SavedSetupCombo, chosen);
        }
        // Runs even when the save was declined or failed, so the chosen setup replaces any unsaved
        // edits on screen.
        LoadSetup();
    }

    private void SetSetupControlsEnabled(bool enabled)
    {
        this.SaveProfileButton.Enabled = enabled;
        this.DeleteProfileButton.Enabled = enabled;
        this.SavedSetupCombo.Enabled = enabled;
    }

    /// <summary>
    /// Selects the first item whose text matches exactly. With no match, the current selection
    /// stays.
    /// </summary>
    private static void SelectItemByText(NComboBox combo, string text)
    {
        for (int i = 0; i < combo.Items.Count; i++)
        {
            if (combo.Items[i].Text == text)
            {
                combo.SelectedIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Reads the stored string for the selected name and writes it back to the controls by
    /// position. A read failure shows an error, and fewer than 23 fields leaves every control
    /// unchanged. Afterwards it puts the control in the idle state, clears the alerts and stops the
    /// timer.
    /// </summary>
    private void LoadSetup()
    {
        string name = this.SavedSetupCombo.Text;
        if (name == string.Empty)
        {
            return;
        }

        SetSetupControlsEnabled(false);

        string data;
        try
        {
            data = adapterService.GetUserData(HostContext.UserDataNamespace, HostContext.UserDataSection, HostContext.UserDataGroup, StringTable.Get(1932576564) + name);
        }
        catch (Exception)
        {
            MessageBox.Show(StringTable.Get(1932574935), StringTable.Get(1932576754), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            SetSetupControlsEnabled(true);
            return;
        }

        // For example, a setup deleted by storing an empty string splits into a single empty
        // field, so it fails the length check and nothing loads.
        string[] fields = data.Split(Microsoft.VisualBasic.Strings.ChrW(134));
        if (fields.Length < 23)
        {
            SetSetupControlsEnabled(true);
            return;
        }

        // Each assignment below fires that control's change handler, which sets modified and may
        // clear the latches; modified is cleared again once every field is written.
        this.SymbolBox.Text = fields[0];
        SelectItemByText(this.PeriodicityCombo, fields[1]);
        this.BarCountBox.Text = fields[3];
        this.FirstScriptBox.Text = fields[4];
        this.SecondScriptBox.Text = fields[5];
        this.ThirdScriptBox.Text = fields[6];
        this.FourthScriptBox.Text = fields[7];
        // Convert.ToBoolean accepts only True or False text, in any case, and throws on anything
        // else.
        this.AdvancedCheck.Checked = Convert.ToBoolean(fields[8]);
        SelectItemByText(this.SourceCombo, fields[9]);
        this.PrimaryTextBox.Text = fields[10];
        SelectItemByText(this.PrimaryCombo, fields[11]);
        this.CountUpDown.Text = fields[12];
        this.MarketRadio.Checked = Convert.ToBoolean(fields[13]);
        this.StopRadio.Checked = Convert.ToBoolean(fields[14]);
        this.LimitRadio.Checked = Convert.ToBoolean(fields[15]);
        this.StopLimitRadio.Checked = Convert.ToBoolean(fields[16]);
        this.StopValueBox.Text = fields[17];
        this.DayRadio.Checked = Convert.ToBoolean(fields[18]);
        this.ImmediateOrCancelRadio.Checked = Convert.ToBoolean(fields[19]);
        this.GoodTillCancelRadio.Checked = Convert.ToBoolean(fields[20]);
        this.GoodTillDateRadio.Checked = Convert.ToBoolean(fields[21]);
        this.ProfileNameBox.Text = this.SavedSetupCombo.Text;

        this.StartButton.Text = StringTable.Get(1932576352);
        this.StartButton.Border.BaseColor = Color.LimeGreen;
        EnableControls(true);
        ResetAlerts();
        this.StartButton.Border.Update();
        modified = false;

        UpdateDocumentCaption(this.ProfileNameBox.Text);
        SetSetupControlsEnabled(true);
        if (this.SavedSetupCombo.SelectedIndex == -1)
        {
            this.DeleteProfileButton.Enabled = false;
        }
    }

    /// <summary>
    /// Deletes a setup by storing an empty string under its key. It then rebuilds the list and
    /// selects the last item, which loads that setup through the selection handler. With an empty
    /// list, the index becomes -1.
    /// </summary>
    private void DeleteProfileButton_Click(object sender, EventArgs e)
    {
        if (this.SavedSetupCombo.Text != string.Empty &&
            MessageBox.Show(StringTable.Get(1932574952) + this.SavedSetupCombo.Text + StringTable.Get(1932574852), StringTable.Get(1932574742), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
        {
            string name = this.SavedSetupCombo.Text;
            try
            {
                adapterService.SetUserData(HostContext.UserDataNamespace, HostContext.UserDataSection, HostContext.UserDataGroup, StringTable.Get(1932576564) + name, string.Empty);
                FillSavedSetups();
                this.SavedSetupCombo.SelectedIndex = this.SavedSetupCombo.Items.Count - 1;
            }
            catch (Exception)
            {
                MessageBox.Show(StringTable.Get(1932574860), StringTable.Get(1932576754), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }

    #endregion

    #region Signals

    /// <summary>
    /// The signal handlers act only while a file exists at a fixed path under the application
    /// folder. Their latches change even when the file is missing.
    /// </summary>
    private bool SignalFileExists()
    {
        return File.Exists(Application.StartupPath + StringTable.Get(1932574883));
    }

    /// <summary>
    /// A buy signal latches itself and clears the short and close-long latches so that either of
    /// those can act next. With advanced checked it places a long order; otherwise it shows a
    /// status message at most once every 15 seconds.
    /// </summary>
    private void OnLongSignal(string symbol, string alertName)
    {
        if (m_bSendLong)
        {
            return;
        }

        m_bSendShort = false;
        m_bSendCloseLong = false;
        m_bSendLong = true;

        if (!SignalFileExists())
        {
            return;
        }

        try
        {
            LogSignal(StringTable.Get(1932575044), StringTable.Get(1932575060));
            if (this.AdvancedCheck.Checked)
            {
                PlaceOrder(OrdersView.OrderEnums.PositionSide.LongSide);
            }
            else if ((DateTime.Now - last_timeLongSignal_called).TotalSeconds > 15d)
            {
                host.ShowStatus(StringTable.Get(1932575065) + session.Data.Symbol + StringTable.Get(1932575093));
                last_timeLongSignal_called = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            host.ShowStatus(ex.Message);
        }
    }

    /// <summary>
    /// Mirrors OnLongSignal: clears the long and close-short latches, then places a short order or
    /// shows the throttled status message.
    /// </summary>
    private void OnShortSignal(string symbol, string alertName)
    {
        if (m_bSendShort)
        {
            return;
        }

        m_bSendLong = false;
        m_bSendCloseShort = false;
        m_bSendShort = true;

        if (!SignalFileExists())
        {
            return;
        }

        try
        {
            LogSignal(StringTable.Get(1932575101), StringTable.Get(1932574988));
            if (this.AdvancedCheck.Checked)
            {
                PlaceOrder(OrdersView.OrderEnums.PositionSide.ShortSide);
            }
            else if ((DateTime.Now - last_timeShortSignal_called).TotalSeconds > 15d)
            {
                host.ShowStatus(StringTable.Get(1932575065) + symbol + StringTable.Get(1932575093));
                last_timeShortSignal_called = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            host.ShowStatus(ex.Message);
        }
    }

    /// <summary>
    /// Clears both entry latches. With advanced checked, closing a long goes out as a short-side
    /// order, and this status message is not throttled.
    /// </summary>
    private void OnCloseLongSignal(string symbol, string alertName)
    {
        if (m_bSendCloseLong)
        {
            return;
        }

        m_bSendShort = false;
        m_bSendLong = false;
        m_bSendCloseLong = true;

        if (!SignalFileExists())
        {
            return;
        }

        try
        {
            LogSignal(StringTable.Get(1932574992), StringTable.Get(1932575022));
            if (this.AdvancedCheck.Checked)
            {
                PlaceOrder(OrdersView.OrderEnums.PositionSide.ShortSide);
            }
            else
            {
                host.ShowStatus(StringTable.Get(1932575065) + symbol + StringTable.Get(1932575093));
            }
        }
        catch (Exception ex)
        {
            host.ShowStatus(ex.Message);
        }
    }

    /// <summary>
    /// Clears both entry latches. With advanced checked, closing a short goes out as a long-side
    /// order.
    /// </summary>
    private void OnCloseShortSignal(string symbol, string alertName)
    {
        if (m_bSendCloseShort)
        {
            return;
        }

        m_bSendShort = false;
        m_bSendLong = false;
        m_bSendCloseShort = true;

        if (!SignalFileExists())
        {
            return;
        }

        try
        {
            LogSignal(StringTable.Get(1932575027), StringTable.Get(1932575022));
            if (this.AdvancedCheck.Checked)
            {
                PlaceOrder(OrdersView.OrderEnums.PositionSide.LongSide);
            }
            else
            {
                host.ShowStatus(StringTable.Get(1932575065) + symbol + StringTable.Get(1932575093));
            }
        }
        catch (Exception ex)
        {
            host.ShowStatus(ex.Message);
        }
    }

    /// <summary>
    /// startTime is static, so every instance shares this 5-second window. For example, signals at
    /// 10:00:00 and 10:00:03 log only the first, and one at 10:00:06 is added and becomes the new
    /// reference.
    /// </summary>
    private void LogSignal(string message, string signalType)
    {
        if ((DateTime.Now - startTime).TotalSeconds < 5d)
        {
            return;
        }

        startTime = DateTime.Now;
        ResultsList.Items.Add(new ListViewItem(new string[] { startTime.ToString(english_culture), message }));
    }

    /// <summary>
    /// Builds an order from the lower panel and adds it to the host's orders view as pending. It
    /// returns without an order when there is no session, when an order was already placed at this
    /// record count, or when the host has no orders view. The record count is saved before the view
    /// is checked.
    /// </summary>
    private void PlaceOrder(OrdersView.OrderEnums.PositionSide side)
    {
        if (session == null)
        {
            return;
        }

        if (session.Data.RecordCount == currentAlertRecords)
        {
            return;
        }
        currentAlertRecords = session.Data.RecordCount;

        OrdersView.OrderRequest order = new OrdersView.OrderRequest();
        OrdersView orders = host.GetOrdersView();
        if (orders == null)
        {
            return;
        }

        order.OrderId = orders.GenerateRandomId();
        order.Side = side;
        // Convert.ToInt32 throws if the count text is not numeric. OnLongSignal and the other
        // signal handlers show that exception's message in the status bar, and no order is added.
        order.Quantity = Convert.ToInt32(this.CountUpDown.Text);
        order.Symbol = this.PrimaryCombo.Text;
        order.Account = this.SymbolBox.Text;
        try
        {
            // A blank or non-numeric stop value leaves Price at its default for a market order,
            // and stops any other order.
            order.Price = Convert.ToDouble(this.StopValueBox.Text);
        }
        catch
        {
            if (!this.MarketRadio.Checked)
            {
                throw;
            }
        }

        // The first checked radio in this order sets Kind. If none is checked, Kind keeps the
        // request's default, and the time-in-force chain below works the same way.
        if (this.LimitRadio.Checked)
        {
            order.Kind = OrdersView.OrderRequest.StopKind.Limit;
        }
        else if (this.MarketRadio.Checked)
        {
            order.Kind = OrdersView.OrderRequest.StopKind.Market;
        }
        else if (this.StopLimitRadio.Checked)
        {
            order.Kind = OrdersView.OrderRequest.StopKind.StopLimit;
        }
        else if (this.StopRadio.Checked)
        {
            order.Kind = OrdersView.OrderRequest.StopKind.Stop;
        }

        if (this.ImmediateOrCancelRadio.Checked)
        {
            order.TimeInForce = OrdersView.OrderRequest.OrderKind.ImmediateOrCancel;
        }
        else if (this.GoodTillDateRadio.Checked)
        {
            order.TimeInForce = OrdersView.OrderRequest.OrderKind.GoodTillDate;
        }
        else if (this.DayRadio.Checked)
        {
            order.TimeInForce = OrdersView.OrderRequest.OrderKind.Day;
        }
        else if (this.GoodTillCancelRadio.Checked)
        {
            order.TimeInForce = OrdersView.OrderRequest.OrderKind.GoodTillCancel;
        }

        // ExpiresAt is the current time for every time-in-force.
        order.ExpiresAt = DateTime.Now;
        order.Status = OrdersView.OrderEnums.OrderStatus.Pending;
        // The position value passed in is looked up by the order's account.
        orders.AddOrUpdateOrder(order.OrderId, order.Status, order.Account, order.ExpiresAt, order.Side, order.Quantity, orders.GetPositionValue(order.Account), order.Kind, order.TimeInForce, order.Price);
    }

    #endregion

    #region Analysis

    /// <summary>
    /// Releases this host's hold on the symbol now shown, empties the records and scripts of all
    /// four alerts, and stops the timer. It leaves the session reference count alone;
    /// ReleaseSession changes that after calling this.
    /// </summary>
    public void ResetAlerts()
    {
        analysisService.Release(this.SymbolBox.Text, this);
        longAlert.ClearRecords();
        shortAlert.ClearRecords();
        closeLongAlert.ClearRecords();
        closeShortAlert.ClearRecords();
        longAlert.AlertScript = string.Empty;
        shortAlert.AlertScript = string.Empty;
        closeLongAlert.AlertScript = string.Empty;
        closeShortAlert.AlertScript = string.Empty;
        PollTimer.Enabled = false;
    }

    /// <summary>
    /// Checks the inputs and then the four scripts, switches the UI to the running state, and
    /// builds the request from the periodicity item's Tag, the symbol and the bar count. A session
    /// the service already has starts at once; otherwise the request is queued and OnSessionReady
    /// starts it later. Returns true once a session is found or requested, even if StartSession
    /// then falls back to idle.
    /// </summary>
    public bool StartAnalysis()
    {
        AnalysisRequest request = new AnalysisRequest();

        if (!ValidateData())
        {
            return false;
        }

        if (!ValidateScripts())
        {
            return false;
        }

        if (analysisService == null)
        {
            return false;
        }

        this.StartButton.Text = StringTable.Get(1932576466);
        this.StartButton.Border.BaseColor = Color.Red;
        EnableControls(false);
        this.StartButton.Border.Update();

        // Periodicity and interval are set only when the selected item carries a
        // HistoryPeriodicity Tag; otherwise the request keeps its defaults.
        if (this.PeriodicityCombo.SelectedIndex != -1 && this.PeriodicityCombo.Items[this.PeriodicityCombo.SelectedIndex].Tag is HistoryPeriodicity)
        {
            HistoryPeriodicity periodicity = (HistoryPeriodicity)this.PeriodicityCombo.Items[this.PeriodicityCombo.SelectedIndex].Tag;
            request.Periodicity = EnumDescriptions.ToBarPeriod(periodicity);
            request.Interval = EnumDescriptions.GetInterval(periodicity);
        }

        // The button stays disabled until StartSession accepts the bars, so it cannot be clicked
        // while a request is pending.
        this.StartButton.Enabled = false;
        request.Symbol = this.SymbolBox.Text;
        try
        {
            // ValidateData has already accepted this text as a whole number, so rounding leaves
            // its value unchanged.
            request.BarCount = (int)Math.Round(Convert.ToDouble(this.BarCountBox.Text));
        }
        catch
        {
        }

        session = analysisService.GetSession(request);
        if (session != null)
        {
            StartSession(session);
        }
        else
        {
            analysisService.RequestSession(request, new Action<TradeSession>(OnSessionReady));
        }
        return true;
    }

    /// <summary>
    /// Takes the session and returns to idle when it is null or has no bars. Otherwise it takes a
    /// reference, clears the scripts and records, appends every bar to all four alerts and only
    /// then assigns the scripts and starts polling.
    /// </summary>
    private void StartSession(TradeSession tradeSession)
    {
        session = tradeSession;
        if (tradeSession == null)
        {
            EnableControls(true);
            ResetStartButton();
            return;
        }

        BarAggregator.Bar[] bars = session.GetBars();
        if (bars.Length < 1)
        {
            EnableControls(true);
            ResetStartButton();
            return;
        }

        session.ReferenceCount++;
        this.StartButton.Enabled = true;

        // Fewer than three bars releases it again and restores the idle state without enabling
        // the timer.
        if (bars.Length < 3)
        {
            session.ReferenceCount--;
            EnableControls(true);
            ResetStartButton();
            return;
        }

        longAlert.AlertScript = string.Empty;
        shortAlert.AlertScript = string.Empty;
        closeLongAlert.AlertScript = string.Empty;
        closeShortAlert.AlertScript = string.Empty;
        longAlert.ClearRecords();
        shortAlert.ClearRecords();
        closeLongAlert.ClearRecords();
        closeShortAlert.ClearRecords();

        foreach (BarAggregator.Bar bar in bars)
        {
            DateTime time = bar.Time;
            // Each bar's time becomes the alerts' Julian date with zero milliseconds, and its
            // volume is rounded to an int.
            double julianDate = longAlert.ToJulianDate(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, 0);
            int volume = (int)Math.Round(bar.Volume);
            longAlert.AppendHistoryRecord(julianDate, bar.Open, bar.High, bar.Low, bar.Close, volume);
            shortAlert.AppendHistoryRecord(julianDate, bar.Open, bar.High, bar.Low, bar.Close, volume);
            closeLongAlert.AppendHistoryRecord(julianDate, bar.Open, bar.High, bar.Low, bar.Close, volume);
            closeShortAlert.AppendHistoryRecord(julianDate, bar.Open, bar.High, bar.Low, bar.Close, volume);
        }

        longAlert.AlertName = StringTable.Get(1932577687);
        longAlert.AlertScript = this.FirstScriptBox.Text;
        shortAlert.AlertName = StringTable.Get(1932575814);
        shortAlert.AlertScript = this.SecondScriptBox.Text;
        closeLongAlert.AlertName = StringTable.Get(1932577743);
        closeLongAlert.AlertScript = this.ThirdScriptBox.Text;
        closeShortAlert.AlertName = StringTable.Get(1932577641);
        closeShortAlert.AlertScript = this.FourthScriptBox.Text;
        // The history's last bar is already loaded, so the first tick edits it in place.
        currBarCount = bars.Length;
        PollTimer.Enabled = true;
    }

    /// <summary>
    /// Reads the newest record from session.Data, using the record count as the index and field
    /// names made from the symbol plus fixed suffixes. For example, 100 history bars set
    /// currBarCount to 100. A tick with count 100 rewrites the last record, and a tick with 101
    /// appends one and moves currBarCount to 101.
    /// </summary>
    private void PollTimer_Tick(object sender, EventArgs e)
    {
        long recordCount = session.Data.RecordCount;
        string symbol = session.Data.Symbol;
        double julianDate = session.Data.GetJDate(symbol + StringTable.Get(1932575176), (int)recordCount);
        double open = session.Data.GetValue(symbol + StringTable.Get(1932575199), (int)recordCount);
        double high = session.Data.GetValue(symbol + StringTable.Get(1932575203), (int)recordCount);
        double low = session.Data.GetValue(symbol + StringTable.Get(1932575223), (int)recordCount);
        double close = session.Data.GetValue(symbol + StringTable.Get(1932575176), (int)recordCount);
        long volume = (long)Math.Round(session.Data.GetValue(symbol + StringTable.Get(1932575224), (int)recordCount));

        if (recordCount != currBarCount)
        {
            longAlert.AppendRecord(julianDate, open, high, low, close, (int)volume);
            shortAlert.AppendRecord(julianDate, open, high, low, close, (int)volume);
            closeLongAlert.AppendRecord(julianDate, open, high, low, close, (int)volume);
            closeShortAlert.AppendRecord(julianDate, open, high, low, close, (int)volume);
        }
        else
        {
            // The alerts' own date for their last record is kept, so rewriting a record never
            // moves the bar's time.
            julianDate = longAlert.GetJDate(longAlert.RecordCount);
            longAlert.EditRecord(julianDate, open, high, low, close, (int)volume);
            shortAlert.EditRecord(julianDate, open, high, low, close, (int)volume);
            closeLongAlert.EditRecord(julianDate, open, high, low, close, (int)volume);
            closeShortAlert.EditRecord(julianDate, open, high, low, close, (int)volume);
        }
        currBarCount = (int)recordCount;
    }

    /// <summary>
    /// Counterpart of the increment in StartSession: it clears the alerts, stops polling, then
    /// drops one reference when a session is held.
    /// </summary>
    public void ReleaseSession()
    {
        ResetAlerts();
        if (session != null)
        {
            session.ReferenceCount--;
        }
    }

    /// <summary>
    /// Checks the scripts in tab order and stops at the first error, switching to that tab and
    /// reporting it. A null or empty error string means the script passed.
    /// </summary>
    private bool ValidateScripts()
    {
        ValidateClass validate = new ValidateClass();
        validate.License = StringTable.Get(1932576860);
        IValidate valid = validate;

        string error = valid.Validate(this.FirstScriptBox.Text);
        if (!string.IsNullOrEmpty(error))
        {
            ReportScriptError(valid, 0, StringTable.Get(1932575118), error, MessageBoxIcon.Exclamation);
            return false;
        }

        error = valid.Validate(this.SecondScriptBox.Text);
        if (!string.IsNullOrEmpty(error))
        {
            ReportScriptError(valid, 1, StringTable.Get(1932575247), error, MessageBoxIcon.Exclamation);
            return false;
        }

        error = valid.Validate(this.ThirdScriptBox.Text);
        if (!string.IsNullOrEmpty(error))
        {
            ReportScriptError(valid, 2, StringTable.Get(1932575282), error, MessageBoxIcon.Exclamation);
            return false;
        }

        error = valid.Validate(this.FourthScriptBox.Text);
        if (!string.IsNullOrEmpty(error))
        {
            ReportScriptError(valid, 3, StringTable.Get(1932575468), error, MessageBoxIcon.Hand);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes a fixed substring from the validator's error and puts the tab's prefix in front.
    /// When the validator has help text, a Yes/No question offers it with the exclamation icon;
    /// plainIcon is used only when there is no help.
    /// </summary>
    private void ReportScriptError(IValidate valid, int tabIndex, string prefix, string error, MessageBoxIcon plainIcon)
    {
        this.ScriptTabs.SelectedIndex = tabIndex;
        string text = prefix + error.Replace(StringTable.Get(1932575154), string.Empty);
        string caption = StringTable.Get(1932576754);

        if (valid.ScriptHelp != string.Empty)
        {
            if (MessageBox.Show(text + StringTable.Get(1932575296), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                MessageBox.Show(valid.ScriptHelp, StringTable.Get(1932575354), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        else
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, plainIcon);
        }
    }

    /// <summary>
    /// Callback given to RequestSession. A null session passed here returns the control to idle
    /// through StartSession.
    /// </summary>
    private void OnSessionReady(TradeSession tradeSession)
    {
        StartSession(tradeSession);
    }

    #endregion

    #region IAnalysisHost

    public IntPtr GetNativeHandle()
    {
        return IntPtr.Zero;
    }

    /// <summary>
    /// This callback and the two below ignore pushed data; the poll timer is the only feed into the
    /// alerts.
    /// </summary>
    public void ReceiveBarData(string symbol, BarAggregator.BarPeriod period, int index, BarAggregator.Bar bar, bool isNewBar)
    {
    }

    public void ReceiveTickData(string symbol, DateTime time, double price, long volume)
    {
    }

    public void ReceiveTime(DateTime time)
    {
    }

    #endregion
}
