/*
 * Dialog that edits a script, a bar count, a periodicity and a symbol-list file, and hands the
 * validated values to a UserDataListControl. On load it reads the stored script, bar count,
 * periodicity text and symbol-file path from the application settings. Browsing stores a new path
 * and reloads the symbols into the control. Editing the script recomputes the bar count from the
 * numbers inside open parentheses. OK validates, reloads the symbols, pushes the values to the
 * control and assigns them back to the settings; Cancel and the save/new button close the dialog
 * with Cancel and Abort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

public sealed class SettingsForm : Nevron.UI.WinForm.Controls.NForm
{
    public SettingsForm(UserDataListControl userDataList)
    {
        this.userDataList = userDataList;
        this.InitializeComponent();
        this.Palette = HostContext.CurrentPalette;
        // Drops the designer's untagged items so that every entry carries a HistoryPeriodicity
        // Tag, which Ok reads to choose the bar period and interval.
        this.PeriodicityBox.Items.Clear();
        foreach (KeyValuePair<object, string> keyValuePair in EnumDescriptions.GetDescriptions(typeof(HistoryPeriodicity)))
        {
            Nevron.UI.WinForm.Controls.NListBoxItem listBoxItem = new Nevron.UI.WinForm.Controls.NListBoxItem();
            listBoxItem.Tag = keyValuePair.Key;
            listBoxItem.Text = keyValuePair.Value;
            this.PeriodicityBox.Items.Add(listBoxItem);
        }
        if (this.PeriodicityBox.Items.Count > 0)
        {
            this.PeriodicityBox.SelectedIndex = 0;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.PeriodicityLabel = new System.Windows.Forms.Label();
        this.PeriodicityBox = new Nevron.UI.WinForm.Controls.NComboBox();
        this.ScanInfoLabel = new System.Windows.Forms.Label();
        this.ButtonPanel = new System.Windows.Forms.TableLayoutPanel();
        this.CancelButton = new Nevron.UI.WinForm.Controls.NButton();
        this.OkButton = new Nevron.UI.WinForm.Controls.NButton();
        this.BrowseButton = new Nevron.UI.WinForm.Controls.NButton();
        this.ScanFileDialog = new System.Windows.Forms.OpenFileDialog();
        this.ScriptGroup = new Nevron.UI.WinForm.Controls.NGrouper();
        this.ScriptTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
        this.SettingsGroup = new Nevron.UI.WinForm.Controls.NGrouper();
        this.BarsLabel = new System.Windows.Forms.Label();
        this.BarsTextBox = new Nevron.UI.WinForm.Controls.NTextBox();
        this.SymbolsLabel = new System.Windows.Forms.Label();
        this.AbortButton = new Nevron.UI.WinForm.Controls.NButton();
        this.ButtonPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.ScriptGroup)).BeginInit(); this.ScriptGroup.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.SettingsGroup)).BeginInit(); this.SettingsGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // lblActivity
        // 
        this.PeriodicityLabel.AutoSize = true;
        this.PeriodicityLabel.BackColor = System.Drawing.Color.Transparent;
        this.PeriodicityLabel.Location = new System.Drawing.Point(22, 43);
        this.PeriodicityLabel.Name = "lblActivity";
        this.PeriodicityLabel.Size = new System.Drawing.Size(55, 13);
        this.PeriodicityLabel.TabIndex = 158;
        this.PeriodicityLabel.Text = "周期/秒：";
        // 
        // nComboBoxPeriodicity
        // 
        this.PeriodicityBox.Items.AddRange(new object[] { new Nevron.UI.WinForm.Controls.NListBoxItem("日线", -1, false, 0, new System.Drawing.Size(0, 0)), new Nevron.UI.WinForm.Controls.NListBoxItem("5分钟", -1, false, 0, new System.Drawing.Size(0, 0)), new Nevron.UI.WinForm.Controls.NListBoxItem("60分钟", -1, false, 0, new System.Drawing.Size(0, 0)), new Nevron.UI.WinForm.Controls.NListBoxItem("1分钟", -1, false, 0, new System.Drawing.Size(0, 0)) });
        this.PeriodicityBox.ListProperties.ColumnOnLeft = false;
        this.PeriodicityBox.Location = new System.Drawing.Point(84, 39);
        this.PeriodicityBox.Name = "nComboBoxPeriodicity";
        this.PeriodicityBox.Size = new System.Drawing.Size(98, 20);
        this.PeriodicityBox.TabIndex = 4;
        // 
        // lblScanSymbols
        // 
        this.ScanInfoLabel.AutoSize = true;
        this.ScanInfoLabel.BackColor = System.Drawing.Color.Transparent;
        this.ScanInfoLabel.Location = new System.Drawing.Point(373, 46);
        this.ScanInfoLabel.Name = "lblScanSymbols";
        this.ScanInfoLabel.Size = new System.Drawing.Size(0, 13);
        this.ScanInfoLabel.TabIndex = 156;
        // 
        // tableLayoutPanel1
        // 
        this.ButtonPanel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
        this.ButtonPanel.ColumnCount = 2;
        this.ButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.ButtonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.ButtonPanel.Controls.Add(this.CancelButton, 1, 0);
        this.ButtonPanel.Controls.Add(this.OkButton, 0, 0);
        this.ButtonPanel.Location = new System.Drawing.Point(420, 352);
        this.ButtonPanel.Name = "tableLayoutPanel1";
        this.ButtonPanel.RowCount = 1;
        this.ButtonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.ButtonPanel.Size = new System.Drawing.Size(146, 29);
        this.ButtonPanel.TabIndex = 154;
        // 
        // bntCancel
        // 
        this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelButton.Location = new System.Drawing.Point(76, 3);
        this.CancelButton.Name = "bntCancel";
        this.CancelButton.Size = new System.Drawing.Size(67, 23);
        this.CancelButton.TabIndex = 7;
        this.CancelButton.Text = "取消";
        this.CancelButton.UseVisualStyleBackColor = false;
        this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
        // 
        // bntOk
        // 
        this.OkButton.Location = new System.Drawing.Point(3, 3);
        this.OkButton.Name = "bntOk";
        this.OkButton.Size = new System.Drawing.Size(67, 23);
        this.OkButton.TabIndex = 6;
        this.OkButton.Text = "确定";
        this.OkButton.UseVisualStyleBackColor = false;
        this.OkButton.Click += new System.EventHandler(this.Ok_Click);
        // 
        // bntScanBrowse
        // 
        this.BrowseButton.Location = new System.Drawing.Point(266, 39);
        this.BrowseButton.Name = "bntScanBrowse";
        this.BrowseButton.Size = new System.Drawing.Size(79, 20);
        this.BrowseButton.TabIndex = 5;
        this.BrowseButton.Text = "浏览(F)...";
        this.BrowseButton.UseVisualStyleBackColor = false;
        this.BrowseButton.Click += new System.EventHandler(this.bntScanBrowse_Click);
        // 
        // openFileDialog
        // 
        this.ScanFileDialog.FileName = "openFileDialog1";
        this.ScanFileDialog.Filter = "文本文件(*.txt)|*.txt|Access数据库(*.mdb)|*.mdb|所有文件(*.*)|*.*";
        // 
        // nGrouperScript
        // 
        this.ScriptGroup.Controls.Add(this.ScriptTextBox);
        this.ScriptGroup.FooterItem.ContentAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.ScriptGroup.FooterItem.Text = "*";
        ((Nevron.UI.NVisualElement)(this.ScriptGroup.FooterItem)).Visible = false;
        this.ScriptGroup.HeaderItem.Text = "脚本";
        this.ScriptGroup.Location = new System.Drawing.Point(10, 14);
        this.ScriptGroup.Name = "nGrouperScript";
        this.ScriptGroup.Size = new System.Drawing.Size(560, 137);
        this.ScriptGroup.TabIndex = 157;
        this.ScriptGroup.Text = "脚本";
        // 
        // txtScript
        // 
        this.ScriptTextBox.Location = new System.Drawing.Point(4, 25);
        this.ScriptTextBox.Multiline = true;
        this.ScriptTextBox.Name = "txtScript";
        this.ScriptTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.ScriptTextBox.Size = new System.Drawing.Size(546, 103);
        this.ScriptTextBox.TabIndex = 0;
        this.ScriptTextBox.TextChanged += new System.EventHandler(this.txtScript_TextChanged);
        // 
        // nGrouperSet
        // 
        this.SettingsGroup.Controls.Add(this.PeriodicityLabel);
        this.SettingsGroup.Controls.Add(this.PeriodicityBox);
        this.SettingsGroup.Controls.Add(this.ScanInfoLabel);
        this.SettingsGroup.Controls.Add(this.BrowseButton);
        this.SettingsGroup.Controls.Add(this.BarsLabel);
        this.SettingsGroup.Controls.Add(this.BarsTextBox);
        this.SettingsGroup.Controls.Add(this.SymbolsLabel);
        this.SettingsGroup.FooterItem.ContentAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.SettingsGroup.FooterItem.Text = "*";
        ((Nevron.UI.NVisualElement)(this.SettingsGroup.FooterItem)).Visible = false;
        this.SettingsGroup.HeaderItem.Text = "设置";
        this.SettingsGroup.Location = new System.Drawing.Point(10, 197);
        this.SettingsGroup.Name = "nGrouperSet";
        this.SettingsGroup.Size = new System.Drawing.Size(559, 119);
        this.SettingsGroup.TabIndex = 156;
        this.SettingsGroup.Text = "设置";
        // 
        // label3
        // 
        this.BarsLabel.AutoSize = true;
        this.BarsLabel.BackColor = System.Drawing.Color.Transparent;
        this.BarsLabel.Location = new System.Drawing.Point(19, 76);
        this.BarsLabel.Name = "label3";
        this.BarsLabel.Size = new System.Drawing.Size(58, 13);
        this.BarsLabel.TabIndex = 107;
        this.BarsLabel.Text = "BAR ID范围:";
        // 
        // txtBarCount
        // 
        this.BarsTextBox.Location = new System.Drawing.Point(84, 73);
        this.BarsTextBox.Name = "txtBarCount";
        this.BarsTextBox.Size = new System.Drawing.Size(98, 18);
        this.BarsTextBox.TabIndex = 3;
        // 
        // lblNScan
        // 
        this.SymbolsLabel.AutoSize = true;
        this.SymbolsLabel.BackColor = System.Drawing.Color.Transparent;
        this.SymbolsLabel.Location = new System.Drawing.Point(212, 43);
        this.SymbolsLabel.Name = "lblNScan";
        this.SymbolsLabel.Size = new System.Drawing.Size(46, 13);
        this.SymbolsLabel.TabIndex = 106;
        this.SymbolsLabel.Text = "扫描品种：";
        // 
        // btnSetScript
        // 
        this.AbortButton.Location = new System.Drawing.Point(15, 154);
        this.AbortButton.Name = "btnSetScript";
        this.AbortButton.Size = new System.Drawing.Size(97, 23);
        this.AbortButton.TabIndex = 155;
        this.AbortButton.Text = "存储/新建(&S)...";
        this.AbortButton.UseVisualStyleBackColor = false;
        this.AbortButton.Click += new System.EventHandler(this.btnSetScript_Click);
        // 
        // ScriptSetDlg
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(580, 394);
        this.Controls.Add(this.ButtonPanel);
        this.Controls.Add(this.ScriptGroup);
        this.Controls.Add(this.SettingsGroup);
        this.Controls.Add(this.AbortButton);
        this.Name = "ScriptSetDlg";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "脚本测试";
        this.Load += new System.EventHandler(this.ScriptSetDlg_Load);
        this.ButtonPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.ScriptGroup)).EndInit(); this.ScriptGroup.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.SettingsGroup)).EndInit(); this.SettingsGroup.ResumeLayout(false);
        this.SettingsGroup.PerformLayout();
        this.ResumeLayout(false);
    }
    /// <summary>
    /// Closes with OK only when Ok() has validated and stored everything; on failure the dialog
    /// stays open and focus is on the field at fault.
    /// </summary>
    private void Ok_Click(object sender, EventArgs e)
    {
        if (!this.Ok())
        {
            return;
        }

        this.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.Close();
    }

    private bool Ok()
    {
        if (string.IsNullOrEmpty(this.PeriodicityBox.Text))
        {
            this.PeriodicityBox.Focus();
            MessageBox.Show("请输入周期！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        uint barCount;

        // TryParse into uint rejects signs and non-numbers, and the int.MaxValue cap keeps
        // Convert.ToInt32 below from overflowing: 3000000000 parses as a uint but is refused here.
        if (!uint.TryParse(this.BarsTextBox.Text, out barCount) || barCount > int.MaxValue)
        {
            this.BarsTextBox.SelectAll();
            this.BarsTextBox.Focus();
            MessageBox.Show("BAR ID范围参数无效！", "操作执行", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }
        // Symbols are reread from the stored file so the count checks see its current contents; if
        // the path is empty or the file is gone, the control keeps the list it already held.
        this.LoadScanSymbols();
        if (this.userDataList.GetScanSymbols().Count < 2)
        {
            MessageBox.Show("扫描品种数量不能少于 2 要求！\r\n请重新指定！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        if (this.userDataList.GetScanSymbols().Count > 5000)
        {
            MessageBox.Show("你指定的扫描品种数量已经超过了 5000 个上限！\r\n请重新指定！", "操作执行", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        // Fallback of Minutely with interval 1, used when nothing is selected or the selected item
        // has no HistoryPeriodicity tag.
        BarAggregator.BarPeriod periodicity = BarAggregator.BarPeriod.Minutely;
        int interval = 1;

        if (this.PeriodicityBox.SelectedIndex != -1)
        {
            if ((PeriodicityBox.Items[PeriodicityBox.SelectedIndex].Tag != null) && (PeriodicityBox.Items[PeriodicityBox.SelectedIndex].Tag is HistoryPeriodicity))
            {
                HistoryPeriodicity value = (HistoryPeriodicity)PeriodicityBox.Items[PeriodicityBox.SelectedIndex].Tag;

                periodicity = EnumDescriptions.ToBarPeriod(value);
                interval = EnumDescriptions.GetInterval(value);
            }
        }

        this.userDataList.SetBars(System.Convert.ToInt32(this.BarsTextBox.Text));
        this.userDataList.SetPeriodicity(periodicity);
        this.userDataList.SetInterval(interval);
        this.userDataList.SetScript(this.ScriptTextBox.Text);

        M4.Properties.Settings.Default.Interval = this.userDataList.GetInterval();
        M4.Properties.Settings.Default.Bars = this.userDataList.GetBars();
        M4.Properties.Settings.Default.Script = this.userDataList.GetScript();
        // The displayed text is stored rather than the tag, because the load handler restores the
        // selection with FindStringExact on this text.
        M4.Properties.Settings.Default.Periodicity = this.PeriodicityBox.Text;

        return true;
    }
    /// <summary>
    /// Reads one symbol per line from the file whose path is in the settings, keeps the list in the
    /// control and updates the info label; a missing path or file leaves both untouched.
    /// </summary>
    private void LoadScanSymbols()
    {
        string scanSymbols = M4.Properties.Settings.Default.ScanSymbols;
        if (string.IsNullOrEmpty(scanSymbols))
        {
            return;
        }

        FileInfo fileInfo = new FileInfo(scanSymbols);
        if (!fileInfo.Exists)
        {
            return;
        }

        using (StreamReader streamReader = new StreamReader(scanSymbols))
        {
            List<string> list = new List<string>();
            list.AddRange(streamReader.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
            
            // Removes entries longer than 10 characters and case-insensitive repeats, keeping the
            // first occurrence; i-- rechecks the element that shifted into the freed slot. For
            // example, AAA, aaa, B becomes AAA, B.
            for (int i = 0; i < list.Count; i++)
            {
                if ((list[i].Length < 1) || (list[i].Length > 10) || dictionary.ContainsKey(list[i]))
                {
                    list.RemoveAt(i--);
                }
                else
                {
                    dictionary[list[i]] = true;
                }
            }

            this.userDataList.SetScanSymbols(list);
            // When the list is empty the label keeps its previous text.
            if (list.Count > 0)
            {
                // Shows just the file name, so C:\data\syms.txt becomes syms.txt; a backslash at
                // index 0 is not stripped.
                int slash = scanSymbols.LastIndexOf('\\');
                if (slash > 0)
                {
                    scanSymbols = scanSymbols.Substring(slash + 1);
                }
                this.ScanInfoLabel.Text = scanSymbols + Environment.NewLine + list.Count + "品种";
            }
        }
    }
    private void CancelButton_Click(object sender, EventArgs e)
    {
        base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        base.Close();
    }
    /// <summary>
    /// Closes with Abort so the caller can tell the save/new request apart from OK and Cancel.
    /// </summary>
    private void btnSetScript_Click(object sender, EventArgs e)
    {
        base.DialogResult = System.Windows.Forms.DialogResult.Abort;
        base.Close();
    }
    /// <summary>
    /// Sets the bar count to the largest number written inside parentheses; for example,
    /// MA(C,20)+MA(C,60) gives 60.
    /// </summary>
    private void txtScript_TextChanged(object sender, EventArgs e)
    {
        int largest = 0;
        int opened = 0;
        int closed = 0;
        StringBuilder stringBuilder = new StringBuilder();
        string text = this.ScriptTextBox.Text;
        int index = 0;
        while (index < text.Length)
        {
            char c = text[index];
            
            if (c == '(')
            {
                opened++;
            }
            else if (c == ')')
            {
                closed++;
            }

            // Digits, tested on the char's low byte against 48..57, are collected only while the
            // open and close counts differ. Any other character, including the closing
            // parenthesis, ends the run and offers it as a candidate: in MA(C,20) the ')' balances
            // the counts and flushes 20.
            if (opened != closed && (((byte)c) > 47) && (((byte)c) < 58))
            {
                stringBuilder.Append(c);
            }
            else
            {
                int number;
                if (int.TryParse(stringBuilder.ToString(), out number) && (number > largest))
                {
                    largest = number;
                }
                // Cleared after every candidate so that separate numbers, such as 5 and 20 in
                // (5,20), are not joined.
                stringBuilder.Length = 0;
            }
            index++;
        }
        this.BarsTextBox.Text = largest.ToString();
    }
    /// <summary>
    /// A cancelled dialog leaves the stored path and the symbol list unchanged.
    /// </summary>
    private void bntScanBrowse_Click(object sender, EventArgs e)
    {
        this.ScanFileDialog.CheckFileExists = true;
        this.ScanFileDialog.FileName = string.Empty;
        if (this.ScanFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

        M4.Properties.Settings.Default.ScanSymbols = this.ScanFileDialog.FileName;
        this.LoadScanSymbols();
    }
    /// <summary>
    /// The script is assigned before the bar count because setting its text fires
    /// txtScript_TextChanged, which overwrites BarsTextBox; the stored bar count that follows then
    /// wins.
    /// </summary>
    private void ScriptSetDlg_Load(object sender, EventArgs e)
    {
        this.LoadScanSymbols();
        this.ScriptTextBox.Text = M4.Properties.Settings.Default.Script;
        this.BarsTextBox.Text = DebugLogger.Coalesce<int>(M4.Properties.Settings.Default.Bars, 0, 250).ToString();
        // Index 0 stays selected when the stored periodicity text matches no item.
        this.PeriodicityBox.SelectedIndex = 0;
        string text = DebugLogger.Coalesce<string>(M4.Properties.Settings.Default.Periodicity, string.Empty, "日线");
        int index = this.PeriodicityBox.FindStringExact(text);
        if (index != -1)
        {
            this.PeriodicityBox.SelectedIndex = index;
        }
    }
    internal Label PeriodicityLabel;
    internal Nevron.UI.WinForm.Controls.NComboBox PeriodicityBox;
    internal Label ScanInfoLabel;
    internal TableLayoutPanel ButtonPanel;
    internal Nevron.UI.WinForm.Controls.NButton CancelButton;
    internal Nevron.UI.WinForm.Controls.NButton OkButton;
    internal Nevron.UI.WinForm.Controls.NButton BrowseButton;
    internal OpenFileDialog ScanFileDialog;
    internal Nevron.UI.WinForm.Controls.NGrouper ScriptGroup;
    internal Nevron.UI.WinForm.Controls.NTextBox ScriptTextBox;
    internal Nevron.UI.WinForm.Controls.NGrouper SettingsGroup;
    internal Label BarsLabel;
    internal Nevron.UI.WinForm.Controls.NTextBox BarsTextBox;
    internal Label SymbolsLabel;
    internal Nevron.UI.WinForm.Controls.NButton AbortButton;
    /// <summary>
    /// Receives the symbols, bars, periodicity, interval and script from Ok and LoadScanSymbols.
    /// </summary>
    private readonly UserDataListControl userDataList;
    /// <summary>
    /// Stays null here, so Dispose guards against it.
    /// </summary>
    private IContainer components = null;
}
