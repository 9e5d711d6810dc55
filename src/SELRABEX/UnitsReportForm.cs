/*
 * Shows a read-only grid of unit statistics for a month range picked with two date pickers. The
 * grid loads when the form loads and again on each Refresh click. Both paths call one method that
 * fetches the records for the picked dates, sorts them by department and then by descending
 * MonthId, and binds the list to the grid.
 */
namespace SELRABEX
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using TELBELIA.DomainModel.Billing;
    using TELBELIA.Persistence.Billing;
    public class UnitsReportForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Panel panel3;
        protected System.Windows.Forms.DateTimePicker dtpUnitsTo;
        protected System.Windows.Forms.DateTimePicker dtpUnitsFrom;
        private System.Windows.Forms.Label label4;
        private DataGridView gvUnits;
        private DataGridViewTextBoxColumn cUnitsDep;
        private DataGridViewTextBoxColumn cUnitsYear;
        private DataGridViewTextBoxColumn cUnitsMonth;
        private DataGridViewTextBoxColumn cUnitsType;
        private DataGridViewTextBoxColumn cUnitsStatus;
        private DataGridViewTextBoxColumn cUnitsVisits;
        private DataGridViewTextBoxColumn cUnitsCount;
        private Button btnUnitsRefresh;

        public UnitsReportForm()
        {
            this.InitializeComponent();
            // The range defaults to the first day of the month two months back through the last
            // day of the month two months ahead. In month M, From is day 1 of M-2, and To is day 1
            // of M+3 minus one day, which is the last day of M+2.
            dtpUnitsFrom.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
            dtpUnitsTo.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(3).AddDays(-1);
            btnUnitsRefresh.Click += new EventHandler(BtnUnitsRefresh_Click);
            // Turned off so that only the designer columns appear, each reading its record
            // property through DataPropertyName.
            gvUnits.AutoGenerateColumns = false;
        }

        private void BtnUnitsRefresh_Click(object sender, EventArgs e)
        {
            refresh();
        }


        private void UnitsReportForm_Load(object sender, EventArgs e)
        {
            refresh();
        }

        private void refresh()
        {
            // Date drops the pickers' time of day before the query. ToList hands the grid a
            // concrete list rather than a deferred query.
            gvUnits.DataSource = UnitsStatisticRecordFacade.GetRecords(CMN.Adapt.Open, dtpUnitsFrom.Value.Date, dtpUnitsTo.Value.Date).OrderBy(p => p.Department).ThenByDescending(p => p.MonthId).ToList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.dtpUnitsTo = new System.Windows.Forms.DateTimePicker();
            this.dtpUnitsFrom = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.gvUnits = new System.Windows.Forms.DataGridView();
            this.cUnitsDep = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsYear = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsMonth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsVisits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cUnitsCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnUnitsRefresh = new System.Windows.Forms.Button();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvUnits)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Controls.Add(this.panel3, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.gvUnits, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.btnUnitsRefresh, 1, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(765, 534);
            this.tableLayoutPanel4.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.AutoSize = true;
            this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel3.Controls.Add(this.dtpUnitsTo);
            this.panel3.Controls.Add(this.dtpUnitsFrom);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(346, 26);
            this.panel3.TabIndex = 0;
            // 
            // dtpUnitsTo
            // 
            this.dtpUnitsTo.CustomFormat = "MMMM/yyyy";
            this.dtpUnitsTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpUnitsTo.Location = new System.Drawing.Point(182, 3);
            this.dtpUnitsTo.Name = "dtpUnitsTo";
            this.dtpUnitsTo.Size = new System.Drawing.Size(161, 20);
            this.dtpUnitsTo.TabIndex = 26;
            // 
            // dtpUnitsFrom
            // 
            this.dtpUnitsFrom.CustomFormat = "MMMM/yyyy";
            this.dtpUnitsFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpUnitsFrom.Location = new System.Drawing.Point(3, 3);
            this.dtpUnitsFrom.Name = "dtpUnitsFrom";
            this.dtpUnitsFrom.Size = new System.Drawing.Size(154, 20);
            this.dtpUnitsFrom.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(166, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(10, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "-";
            // 
            // gvUnits
            // 
            this.gvUnits.AllowUserToAddRows = false;
            this.gvUnits.AllowUserToDeleteRows = false;
            this.gvUnits.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvUnits.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cUnitsDep,
            this.cUnitsYear,
            this.cUnitsMonth,
            this.cUnitsType,
            this.cUnitsStatus,
            this.cUnitsVisits,
            this.cUnitsCount});
            this.tableLayoutPanel4.SetColumnSpan(this.gvUnits, 2);
            this.gvUnits.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvUnits.EnableHeadersVisualStyles = false;
            this.gvUnits.Location = new System.Drawing.Point(3, 35);
            this.gvUnits.Name = "gvUnits";
            this.gvUnits.ReadOnly = true;
            this.gvUnits.RowHeadersVisible = false;
            this.gvUnits.Size = new System.Drawing.Size(759, 496);
            this.gvUnits.TabIndex = 2;
            // 
            // cUnitsDep
            // 
            this.cUnitsDep.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsDep.DataPropertyName = "Department";
            this.cUnitsDep.HeaderText = "Department";
            this.cUnitsDep.Name = "cUnitsDep";
            this.cUnitsDep.ReadOnly = true;
            this.cUnitsDep.Width = 87;
            // 
            // cUnitsYear
            // 
            this.cUnitsYear.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsYear.DataPropertyName = "Year";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.cUnitsYear.DefaultCellStyle = dataGridViewCellStyle1;
            this.cUnitsYear.HeaderText = "Year";
            this.cUnitsYear.Name = "cUnitsYear";
            this.cUnitsYear.ReadOnly = true;
            this.cUnitsYear.Width = 54;
            // 
            // cUnitsMonth
            // 
            this.cUnitsMonth.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsMonth.DataPropertyName = "Month";
            this.cUnitsMonth.HeaderText = "Month";
            this.cUnitsMonth.Name = "cUnitsMonth";
            this.cUnitsMonth.ReadOnly = true;
            this.cUnitsMonth.Width = 62;
            // 
            // cUnitsType
            // 
            this.cUnitsType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsType.DataPropertyName = "UnitType";
            this.cUnitsType.HeaderText = "Unit Type";
            this.cUnitsType.Name = "cUnitsType";
            this.cUnitsType.ReadOnly = true;
            this.cUnitsType.Width = 78;
            // 
            // cUnitsStatus
            // 
            this.cUnitsStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsStatus.DataPropertyName = "Status";
            this.cUnitsStatus.HeaderText = "Status";
            this.cUnitsStatus.Name = "cUnitsStatus";
            this.cUnitsStatus.ReadOnly = true;
            this.cUnitsStatus.Width = 62;
            // 
            // cUnitsVisits
            // 
            this.cUnitsVisits.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsVisits.DataPropertyName = "Visits";
            this.cUnitsVisits.HeaderText = "Visits";
            this.cUnitsVisits.Name = "cUnitsVisits";
            this.cUnitsVisits.ReadOnly = true;
            this.cUnitsVisits.Width = 56;
            // 
            // cUnitsCount
            // 
            this.cUnitsCount.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cUnitsCount.DataPropertyName = "Units";
            this.cUnitsCount.HeaderText = "Units";
            this.cUnitsCount.Name = "cUnitsCount";
            this.cUnitsCount.ReadOnly = true;
            this.cUnitsCount.Width = 56;
            // 
            // btnUnitsRefresh
            // 
            this.btnUnitsRefresh.Location = new System.Drawing.Point(355, 3);
            this.btnUnitsRefresh.Name = "btnUnitsRefresh";
            this.btnUnitsRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnUnitsRefresh.TabIndex = 1;
            this.btnUnitsRefresh.Text = "Refresh";
            this.btnUnitsRefresh.UseVisualStyleBackColor = true;
            // 
            // UnitsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(765, 534);
            this.Controls.Add(this.tableLayoutPanel4);
            this.Name = "UnitsReportForm";
            this.Text = "UnitsReportForm";
            this.Load += new System.EventHandler(this.UnitsReportForm_Load);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvUnits)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
