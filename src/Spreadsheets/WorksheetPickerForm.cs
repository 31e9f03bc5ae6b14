/*
 * Shows a dialog that lists the names of a workbook's worksheets and reports which one the user
 * picked through SelectedIndex. The constructor fills a single-column list in the collection's
 * order, so a row index equals that worksheet's position in the collection. Load preselects the
 * first row. OK or a double-click copies the selected index and sets an OK result, so callers
 * should read SelectedIndex only after an OK result.
 */
using System;
using MercatorUi;
using MercatorApi;
using GemBox.Spreadsheet;

namespace Spreadsheets
{
  internal class WorksheetPickerForm : MercatorUi._BaseClasses.BaseForm2007
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.PictureBox questionPictureBox;
    internal DevComponents.DotNetBar.PanelEx TitlePanel;
    private DevComponents.DotNetBar.ButtonX OkButton;
    internal MercatorUi._BaseClasses.MercatorListViewEx WorksheetList;
    /// <summary>
    /// Hides Form.CancelButton; InitializeComponent assigns this button to base.CancelButton so
    /// Escape triggers it.
    /// </summary>
    internal new DevComponents.DotNetBar.ButtonX CancelButton;
    /// <summary>
    /// Stays -1 unless OK or a double-click runs with exactly one row selected.
    /// </summary>
    internal int SelectedIndex = -1;
public WorksheetPickerForm(GemBox.Spreadsheet.ExcelWorksheetCollection worksheets) : base()
{
    this.InitializeComponent();
    this.TitlePanel.Text = _Divers.Iif_langue(Globals.Langue, "Liste des Worksheets :", "List of Worksheets:", "Cartas disponíveis:");
    this.questionPictureBox.Image = _Divers.GetSystemImageQuestion();
    _Divers.ChangeForeColor(this.TitlePanel);
    this.WorksheetList.BeginUpdate();
    this.WorksheetList.View = System.Windows.Forms.View.Details;
    this.WorksheetList.UseCompatibleStateImageBehavior = false;
    this.WorksheetList.FullRowSelect = true;
    this.WorksheetList.GridLines = true;
    this.WorksheetList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
    // With the designer width of 160, the column gets 160 - 18 = 142 pixels.
    this.WorksheetList.Columns.Add("Worksheets", (this.WorksheetList.Width - 18), System.Windows.Forms.HorizontalAlignment.Left);
    foreach (GemBox.Spreadsheet.ExcelWorksheet worksheet in worksheets)
      this.WorksheetList.Items.Add(worksheet.Name);
    this.WorksheetList.EndUpdate();
}
private void WorksheetPickerForm_Load(object sender, System.EventArgs e)
{
    this.CancelButton.Text = MercatorApi.Api.Iif_langue(Globals.Langue, Resources.BoutonCancel);
    // Requires at least one worksheet, since row 0 must exist.
    this.WorksheetList.Items[0].Selected = true;
    this.WorksheetList.Items[0].Focused = true;
}
private void WorksheetPickerForm_Activated(object sender, System.EventArgs e)
{
    this.WorksheetList.Focus();
}
private void OkButton_Click(object sender, System.EventArgs e)
{
    // OkButton's own DialogResult is None, so the form stays open unless exactly one row is
    // selected.
    if (this.WorksheetList.SelectedItems != null)
      if (this.WorksheetList.SelectedItems.Count == 1)
      {
        this.SelectedIndex = this.WorksheetList.SelectedIndices[0];
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
      }
}
private void WorksheetList_DoubleClick(object sender, System.EventArgs e)
{
    if (this.WorksheetList.SelectedItems == null) return;
    if (this.WorksheetList.SelectedItems.Count != 1) return;
    this.SelectedIndex = this.WorksheetList.SelectedIndices[0];
    this.DialogResult = System.Windows.Forms.DialogResult.OK;
    this.Close();
}
    protected override void Dispose(bool disposing)
    {
      if ((disposing && this.components != null))
        this.components.Dispose();
      base.Dispose(disposing);
    }
    /// <summary>
    /// Enter is routed to OkButton through AcceptButton, and Escape to CancelButton, whose Cancel
    /// result closes the form without setting SelectedIndex.
    /// </summary>
    private void InitializeComponent()
    {
      this.questionPictureBox = new System.Windows.Forms.PictureBox();
      this.TitlePanel = new DevComponents.DotNetBar.PanelEx();
      this.OkButton = new DevComponents.DotNetBar.ButtonX();
      this.WorksheetList = new MercatorUi._BaseClasses.MercatorListViewEx();
      this.CancelButton = new DevComponents.DotNetBar.ButtonX();
      ((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).BeginInit();
      this.SuspendLayout();
      // questionPictureBox
      this.questionPictureBox.BackColor = System.Drawing.Color.Transparent;
      this.questionPictureBox.Location = new System.Drawing.Point(10, 10);
      this.questionPictureBox.Name = "questionPictureBox";
      this.questionPictureBox.Size = new System.Drawing.Size(32, 32);
      this.questionPictureBox.TabIndex = 8;
      this.questionPictureBox.TabStop = false;
      // TitlePanel
      this.TitlePanel.AntiAlias = false;
      this.TitlePanel.CanvasColor = System.Drawing.SystemColors.Control;
      this.TitlePanel.Location = new System.Drawing.Point(55, 17);
      this.TitlePanel.Name = "TitlePanel";
      this.TitlePanel.Size = new System.Drawing.Size(191, 23);
      this.TitlePanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
      this.TitlePanel.Style.BorderWidth = 0;
      this.TitlePanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
      this.TitlePanel.Style.GradientAngle = 90;
      this.TitlePanel.Style.LineAlignment = System.Drawing.StringAlignment.Near;
      this.TitlePanel.Style.WordWrap = true;
      this.TitlePanel.TabIndex = 1;
      // OkButton
      this.OkButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.OkButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
      this.OkButton.DialogResult = System.Windows.Forms.DialogResult.None;
      this.OkButton.Location = new System.Drawing.Point(70, 244);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(77, 24);
      this.OkButton.TabIndex = 3;
      this.OkButton.Text = "		Valider";
      this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
      // WorksheetList
      this.WorksheetList.Border.Class = "ListViewBorder";
      this.WorksheetList.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
      this.WorksheetList.ButtonOkToDisable = null;
      this.WorksheetList.Location = new System.Drawing.Point(70, 48);
      this.WorksheetList.MultiSelect = false;
      this.WorksheetList.Name = "WorksheetList";
      this.WorksheetList.Size = new System.Drawing.Size(160, 174);
      this.WorksheetList.TabIndex = 2;
      this.WorksheetList.UseCompatibleStateImageBehavior = false;
      this.WorksheetList.DoubleClick += new System.EventHandler(this.WorksheetList_DoubleClick);
      // CancelButton
      this.CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
      this.CancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
      this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelButton.Location = new System.Drawing.Point(153, 244);
      this.CancelButton.Name = "CancelButton";
      this.CancelButton.Size = new System.Drawing.Size(77, 24);
      this.CancelButton.TabIndex = 4;
      this.CancelButton.Text = "		Annuler";
      // WorksheetPickerForm
      this.AcceptButton = this.OkButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      base.CancelButton = this.CancelButton;
      this.ClientSize = new System.Drawing.Size(278, 286);
      this.Controls.Add(this.WorksheetList);
      this.Controls.Add(this.TitlePanel);
      this.Controls.Add(this.CancelButton);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.questionPictureBox);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WorksheetPickerForm";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Activated += new System.EventHandler(this.WorksheetPickerForm_Activated);
      this.Load += new System.EventHandler(this.WorksheetPickerForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
