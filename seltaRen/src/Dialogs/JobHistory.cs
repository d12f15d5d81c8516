/*
 * Shows job history records in a fixed-size dialog that is centered on its parent and has no
 * taskbar entry. Records appear in a single-select, full-row details list with date, status and
 * user columns. A close button returns OK to the caller. Record values map to columns purely by
 * position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace seltaRen.Dialogs
{
  public class JobHistory : Form
  {
    private IContainer components = null;
    private ListView jobHistoryList;
    private Button CloseDialog;
    private ColumnHeader colDatetime;
    private ColumnHeader colStatus;
    private ColumnHeader colUser;

    public JobHistory(List<Dictionary<string, string>> jobHistory)
    {
      // This must run before the loop, because jobHistoryList is null until InitializeComponent
      // creates it.
      this.InitializeComponent();
      // Each dictionary becomes one row; its values fill the columns in the dictionary's
      // enumeration order, so the first three land under date, status and user and any extra
      // values get no visible column.
      foreach (Dictionary<string, string> entry in jobHistory)
      {
        List<string> values = new List<string>();
        foreach (KeyValuePair<string, string> keyValuePair in entry)
          values.Add(keyValuePair.Value);
        Console.WriteLine("Job History " + values.ToString());
        this.jobHistoryList.Items.Add(new ListViewItem(values.ToArray()));
      }
    }

    private void CloseDialog_Click(object sender, EventArgs e)
    {
      // Setting DialogResult closes a modally shown form, so no explicit Close call is needed.
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Container components are released only on explicit disposal, not during finalization.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.jobHistoryList = new ListView();
      this.colDatetime = new ColumnHeader();
      this.colStatus = new ColumnHeader();
      this.colUser = new ColumnHeader();
      this.CloseDialog = new Button();
      this.SuspendLayout();
      this.jobHistoryList.AllowColumnReorder = true;
      this.jobHistoryList.Columns.AddRange(new ColumnHeader[3]
      {
        this.colDatetime,
        this.colStatus,
        this.colUser
      });
      this.jobHistoryList.FullRowSelect = true;
      this.jobHistoryList.HideSelection = false;
      this.jobHistoryList.Location = new Point(12, 12);
      this.jobHistoryList.MultiSelect = false;
      this.jobHistoryList.Name = "jobHistoryList";
      this.jobHistoryList.Size = new Size(828, 219);
      this.jobHistoryList.TabIndex = 0;
      this.jobHistoryList.UseCompatibleStateImageBehavior = false;
      this.jobHistoryList.View = View.Details;
      this.colDatetime.Text = "Datum";
      this.colDatetime.Width = 120;
      this.colStatus.Text = "Status";
      this.colStatus.Width = 250;
      this.colUser.Text = "Benutzer";
      this.colUser.Width = 280;
      this.CloseDialog.Location = new Point(373, 237);
      this.CloseDialog.Name = "CloseDialog";
      this.CloseDialog.Size = new Size(75, 23);
      this.CloseDialog.TabIndex = 1;
      this.CloseDialog.Text = "Schließen";
      this.CloseDialog.UseVisualStyleBackColor = true;
      this.CloseDialog.Click += new EventHandler(this.CloseDialog_Click);
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = SystemColors.ControlLightLight;
      this.ClientSize = new Size(852, 272);
      this.Controls.Add(this.CloseDialog);
      this.Controls.Add(this.jobHistoryList);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = nameof (JobHistory);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Verlauf";
      this.ResumeLayout(false);
    }
  }
}
