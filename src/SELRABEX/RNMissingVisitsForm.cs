/*
 * Shows, for one month, each client that has an entry in a per-client, per-month map of RN visits,
 * and lets the user tick which of those visits to plan. The constructor builds Row objects, and
 * FillGrid copies them into the grid, tagging each grid row with its Row. Check-box edits and the
 * Check All and Uncheck All buttons keep Row.Checked in step with the cells. On Confirm the
 * checked visits are set to Planned and saved in one transaction, and their client ids are exposed
 * through AffectedClientIds only if that save succeeds.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DBMapper;
using KDC.Common;
using KDC.Persistence;

#endregion

namespace SELRABEX
    {
    public class RNMissingVisitsForm : System.Windows.Forms.Form
        {
        /// <summary>
        /// Stays empty until Confirm is pressed, and gets ids only after a successful save, so the
        /// caller reads it after the dialog closes.
        /// </summary>
        public List<uint> AffectedClientIds { get; private set; } = new List<uint>();

        /// <summary>
        /// The model behind the grid, in the order of the clients list; Checked here, not the cell
        /// value, is what btnOK_Click reads.
        /// </summary>
        private List<Row> rows_;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView gv;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colCheck;
        private System.Windows.Forms.DataGridViewTextBoxColumn colClient;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEmployee;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnCheckAll;
        private System.Windows.Forms.Button btnUncheckAll;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.FlowLayoutPanel panelLeft;
        private System.Windows.Forms.FlowLayoutPanel panelRight;
        private System.Windows.Forms.Panel panelBottom;

        /// <summary>
        /// A visit is listed only when month equals a key of the client's inner map exactly, since
        /// ContainsKey compares whole DateTime values, time of day included.
        /// </summary>
        public RNMissingVisitsForm ( DateTime month, Dictionary < uint, Dictionary < DateTime, RNVisit > > rnmissing, List < Client > clients )
            {
            InitializeComponent ();

            // Runs after InitializeComponent, so it replaces the default "Missing RN Visits"
            // title; Month is 1 to 12, so subtracting one gives a zero-based index, for example 1
            // maps to index 0.
            Text                = $"Plan visits on {month.Year}, {DTime.Months [ month.Month - 1 ]}";
            rows_               = new List < Row > ();
            foreach ( Client c in clients )
                {
                // Both lookups are checked first, so clients with no map or no entry for this
                // month are skipped instead of raising KeyNotFoundException.
                if ( rnmissing.ContainsKey ( c.Id ) && rnmissing [ c.Id ].ContainsKey ( month ) )
                    {
                    rows_.Add ( new Row { Visit = rnmissing [ c.Id ] [ month ], Client = c } );
                    }
                }

            FillGrid ();
            }

        private void FillGrid ()
            {
            // Clearing first keeps a repeated call from listing each visit twice.
            gv.Rows.Clear ();
            foreach ( Row row in rows_ )
                {
                RNVisit visit = row.Visit;
                // The values follow the column order set in InitializeComponent: check box,
                // client, type, date, employee; an unknown employee shows as an empty string.
                int rowIndex = gv.Rows.Add (
                                            row.Checked,
                                            row.Client.FullName,
                                            visit.SubTypeTitle,
                                            visit.Date.ToString ( "MM/dd/yyyy" ),
                                            Employee.Get ( visit.EmployeeId )?.FullName ?? ""
                                           );
                // The Tag links the grid row back to its Row, so the handlers find the model
                // without depending on matching indexes.
                gv.Rows [ rowIndex ].Tag = row;
                }

            // Counts every listed visit, checked or not.
            lblTotal.Text = $"Total: {rows_.Count}";
            }

        private void gv_CellValueChanged ( object sender, System.Windows.Forms.DataGridViewCellEventArgs e )
            {
            // RowIndex is -1 for the header row, which has no Row to update; a null cell value
            // counts as unchecked.
            if ( e.ColumnIndex == colCheck.Index && e.RowIndex >= 0 )
                {
                Row row = gv.Rows [ e.RowIndex ].Tag as Row;
                if ( row != null )
                    row.Checked = ( bool ) ( gv.Rows [ e.RowIndex ].Cells [ colCheck.Index ].Value ?? false );
                }
            }

        private void gv_CurrentCellDirtyStateChanged ( object sender, EventArgs e )
            {
            // A check-box click otherwise stays an uncommitted edit until the cell loses focus;
            // committing here makes CellValueChanged fire on each click, so Row.Checked is current
            // when Confirm is pressed.
            if ( gv.IsCurrentCellDirty && gv.CurrentCell is System.Windows.Forms.DataGridViewCheckBoxCell )
                gv.CommitEdit ( System.Windows.Forms.DataGridViewDataErrorContexts.Commit );
            }

        private void btnCheckAll_Click ( object sender, EventArgs e )   => SetAll ( true );
        private void btnUncheckAll_Click ( object sender, EventArgs e ) => SetAll ( false );

        /// <summary>
        /// Updates the model and the cells separately; setting each cell also raises
        /// CellValueChanged, which writes the same value back to its Row.
        /// </summary>
        private void SetAll ( bool value )
            {
            foreach ( Row row in rows_ )
                row.Checked = value;

            foreach ( System.Windows.Forms.DataGridViewRow row in gv.Rows )
                row.Cells [ colCheck.Index ].Value = value;
            }

        /// <summary>
        /// Saves every visit in one transaction and stops at the first failure, rolling back the
        /// earlier saves too and showing the message the failed save wrote through its ref
        /// parameter. An empty list commits an empty transaction and returns true.
        /// </summary>
        public static bool DBSaveMessage ( List < RNVisit > list, System.Data.IDbConnection conn )
            {
            var    transaction = DBUtils.BeginTransaction ( conn );
            string message     = "";
            bool   success     = true;
            foreach ( RNVisit x in list )
                {
                success = x.DBSave ( conn, transaction, ref message );
                if ( !success )
                    break;
                }

            if ( success ) transaction.Commit ();
            else
                {
                transaction.Rollback ();
                System.Windows.Forms.MessageBox.Show ( message );
                }

            return success;
            }

        private void btnOK_Click ( object sender, EventArgs e )
            {
            // Reset so the ids reflect only this save.
            AffectedClientIds = new List < uint > ();

            // Only rows the user left checked are saved; all start checked by default.
            var list = rows_.Where ( r => r.Checked ).Select ( x => x.Visit ).ToList ();
            list.ForEach ( x => x.Status = RNVisit.Statuses.Planned );

            if ( DBSaveMessage ( list, DBUtils.OpenConnection ) )
                AffectedClientIds.AddRange ( list.Select ( x => x.ClientId ) );

            // The result is OK even when the save failed, so callers tell failure apart by an
            // empty AffectedClientIds, which is also what an empty selection gives.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close ();
            }

        private void btnCancel_Click ( object sender, EventArgs e )
            {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close ();
            }

        protected override void Dispose ( bool disposing )
            {
            if ( disposing && components != null )
                components.Dispose ();
            base.Dispose ( disposing );
            }

        /// <summary>
        /// The BeginInit and SuspendLayout calls here are paired with EndInit and ResumeLayout at
        /// the end, so layout runs once after all properties are set.
        /// </summary>
        private void InitializeComponent ()
            {
            gv            = new System.Windows.Forms.DataGridView ();
            colCheck      = new System.Windows.Forms.DataGridViewCheckBoxColumn ();
            colClient     = new System.Windows.Forms.DataGridViewTextBoxColumn ();
            colType       = new System.Windows.Forms.DataGridViewTextBoxColumn ();
            colDate       = new System.Windows.Forms.DataGridViewTextBoxColumn ();
            colEmployee   = new System.Windows.Forms.DataGridViewTextBoxColumn ();
            btnOK         = new System.Windows.Forms.Button ();
            btnCancel     = new System.Windows.Forms.Button ();
            btnCheckAll   = new System.Windows.Forms.Button ();
            btnUncheckAll = new System.Windows.Forms.Button ();
            lblTotal      = new System.Windows.Forms.Label ();
            panelLeft     = new System.Windows.Forms.FlowLayoutPanel ();
            panelRight    = new System.Windows.Forms.FlowLayoutPanel ();
            panelBottom   = new System.Windows.Forms.Panel ();
            ( ( System.ComponentModel.ISupportInitialize ) gv ).BeginInit ();
            panelBottom.SuspendLayout ();
            SuspendLayout ();

            // ── gv ───────────────────────────────────────────────────
            gv.Dock                 = System.Windows.Forms.DockStyle.Fill;
            gv.AllowUserToAddRows   = false;
            gv.AllowUserToDeleteRows = false;
            gv.AllowUserToResizeRows = false;
            gv.RowHeadersVisible    = false;
            gv.SelectionMode        = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            gv.AutoSizeRowsMode     = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            gv.EnableHeadersVisualStyles = false;
            // This order fixes the order of values passed to Rows.Add in FillGrid.
            gv.Columns.AddRange ( colCheck, colClient, colType, colDate, colEmployee );
            gv.CellValueChanged += gv_CellValueChanged;
            gv.CurrentCellDirtyStateChanged += gv_CurrentCellDirtyStateChanged;

            // ── colCheck ─────────────────────────────────────────────
            colCheck.HeaderText      = "";
            colCheck.Name            = "colCheck";
            // The only column not marked ReadOnly, so it is the only one the user can edit.
            colCheck.Width           = 30;
            colCheck.Resizable       = System.Windows.Forms.DataGridViewTriState.False;

            // ── colClient ────────────────────────────────────────────
            colClient.HeaderText     = "Client";
            colClient.Name           = "colClient";
            colClient.ReadOnly       = true;
            // The Client and Employee columns share the width left after the fixed columns in a 40
            // to 60 ratio.
            colClient.AutoSizeMode   = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            colClient.FillWeight     = 40;

            // ── colType ──────────────────────────────────────────────
            colType.HeaderText       = "Type";
            colType.Name             = "colType";
            colType.ReadOnly         = true;
            colType.Width            = 80;

            // ── colDate ──────────────────────────────────────────────
            colDate.HeaderText       = "Date";
            colDate.Name             = "colDate";
            colDate.ReadOnly         = true;
            colDate.Width            = 90;

            // ── colEmployee ──────────────────────────────────────────
            colEmployee.HeaderText   = "Employee";
            colEmployee.Name         = "colEmployee";
            colEmployee.ReadOnly     = true;
            colEmployee.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            colEmployee.FillWeight   = 60;

            // ── panelBottom ──────────────────────────────────────────
            panelBottom.Dock         = System.Windows.Forms.DockStyle.Bottom;
            panelBottom.Height       = 40;
            // Inside the bottom strip, panelLeft docks left and panelRight docks right, so the
            // total and bulk buttons sit at one side and Cancel and Confirm at the other.
            panelBottom.Controls.Add ( panelLeft );
            panelBottom.Controls.Add ( panelRight );

            // ── panelLeft ────────────────────────────────────────────
            panelLeft.Dock           = System.Windows.Forms.DockStyle.Left;
            panelLeft.AutoSize       = true;
            panelLeft.FlowDirection  = System.Windows.Forms.FlowDirection.LeftToRight;
            panelLeft.WrapContents   = false;
            panelLeft.Padding        = new System.Windows.Forms.Padding ( 4, 6, 0, 0 );
            panelLeft.Controls.Add   ( lblTotal );
            panelLeft.Controls.Add   ( btnCheckAll );
            panelLeft.Controls.Add   ( btnUncheckAll );

            // ── panelRight ───────────────────────────────────────────
            panelRight.Dock          = System.Windows.Forms.DockStyle.Right;
            panelRight.AutoSize      = true;
            panelRight.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            panelRight.WrapContents  = false;
            panelRight.Padding       = new System.Windows.Forms.Padding ( 0, 6, 4, 0 );
            panelRight.Controls.Add  ( btnCancel );
            // Added after Cancel, so in the left-to-right flow Confirm appears to the right of
            // Cancel.
            panelRight.Controls.Add  ( btnOK );

            // ── lblTotal ─────────────────────────────────────────────
            lblTotal.AutoSize        = true;
            lblTotal.Margin          = new System.Windows.Forms.Padding ( 0, 4, 8, 0 );

            // ── btnCheckAll ──────────────────────────────────────────
            btnCheckAll.Text         = "Check All";
            btnCheckAll.Width        = 80;
            btnCheckAll.Click        += btnCheckAll_Click;

            // ── btnUncheckAll ────────────────────────────────────────
            btnUncheckAll.Text       = "Uncheck All";
            btnUncheckAll.Width      = 85;
            btnUncheckAll.Click      += btnUncheckAll_Click;

            // ── btnCancel ────────────────────────────────────────────
            btnCancel.Text           = "Cancel";
            btnCancel.Width          = 75;
            btnCancel.Click          += btnCancel_Click;

            // ── btnOK ────────────────────────────────────────────────
            btnOK.Text               = "Confirm";
            btnOK.Width              = 80;
            btnOK.Click              += btnOK_Click;

            // ── Form ─────────────────────────────────────────────────
            ClientSize               = new System.Drawing.Size ( 700, 450 );
            // Added before panelBottom; WinForms docks the control added last first, so the bottom
            // panel takes its 40 pixels and the grid fills what remains.
            Controls.Add             ( gv );
            Controls.Add             ( panelBottom );
            MinimumSize              = new System.Drawing.Size ( 500, 300 );
            StartPosition            = System.Windows.Forms.FormStartPosition.CenterParent;
            Text                     = "Missing RN Visits";

            ( ( System.ComponentModel.ISupportInitialize ) gv ).EndInit ();
            panelBottom.ResumeLayout ( false );
            panelBottom.PerformLayout ();
            ResumeLayout ( false );
            }

        /// <summary>
        /// One listed visit with its client and the user's choice; Checked starts true, so every
        /// visit is preselected when the dialog opens.
        /// </summary>
        public class Row
            {
            public RNVisit Visit   { get; set; }
            public Client  Client  { get; set; }
            public bool    Checked { get; set; } = true;
            }
        }
    }
