/*
 * Shows every row of one database table described by a TableFormat in an editable grid and writes
 * each user change straight back to the database. RefreshDictionary runs LoadQuery, and
 * MakeColumns builds the columns. MakeColumns also picks the field labelled "id": its value goes
 * into each row header instead of a column, and that header value later identifies the row in
 * update and delete statements. A finished cell edit becomes an update for rows with a header
 * value, or an insert for rows without one once every not-null field is filled. Deleting a row
 * asks for confirmation first. For the "userlist" table keyed by "id", each change also appends
 * history inserts built from the row's text.
 */
using Common;
using DataModel;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Targets.Common;
using SELRABEX.Entities.Persistence;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UI;

namespace SELRABEX.UI
{
    public class DictionaryForm : Form
    {
        public TableFormat Format { get => format_; }
        public string RowHeaderField { get => rowHeaderField; }
        private TableFormat format_;

        public DictionaryForm()
        {
        }

        /// <summary>
        /// Full-row selection lets gvTable_KeyDown find the current row as the single entry of
        /// SelectedRows.
        /// </summary>
        public DictionaryForm(TableFormat format)
        {
            InitializeComponent();
            format_ = format;
            gvTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.Text = format.Title;
        }

        /// <summary>
        /// Adds one grid column per field from Sql.FieldList. The field labelled "id" is the
        /// exception: it is only remembered in rowHeaderField and shown as row header text. Each
        /// column's Name is the field name, which RefreshDictionary uses to read reader values and
        /// the query builders use as SQL column names.
        /// </summary>
        public virtual void MakeColumns(IDataReader r, TableFormat format)
        {
            gvTable.Columns.Clear();
            List<string> list = Sql.FieldList(r, format);
            foreach (string name in list)
            {
                // If several fields carry the "id" label, the last one checked becomes
                // rowHeaderField.
                bool isId = format_.ContainFieldLabel(name, "id");
                // Falls back to the field name. For example, a not-null field "name" with no title
                // gets the header "name*".
                string title = format.FieldTitle(name) == null ? name : format.FieldTitle(name);

                if (format_.IsNotNull(name))
                {
                    title += "*";
                }
                if (!isId)
                {
                    if (format.FieldMasks.ContainsKey(name))
                    {
                        DataGridViewMaskedTextBoxColumn col = new DataGridViewMaskedTextBoxColumn();

                        col.Name = name;
                        col.HeaderText = title;
                        col.Mask = format.FieldMasks[name];
                        gvTable.Columns.Add(col);
                    }
                    else
                    {
                        gvTable.Columns.Add(name, title);
                    }
                    // Hidden columns are still filled, so their values still go into insert
                    // statements and history text.
                    if (format.ContainFieldLabel(name, "hidden"))
                    {
                        gvTable.Columns[name].Visible = false;
                    }
                }
                else
                {
                    rowHeaderField = name;
                }
            }

            gvTable.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            for (int i = 0; i < gvTable.ColumnCount; ++i)
            {
                gvTable.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        /// <summary>
        /// Returns true once every reader row has been added. It returns false when Format is null,
        /// or after showing the message of any exception from opening, querying or filling.
        /// </summary>
        public virtual bool RefreshDictionary()
        {
            if (Format != null)
            {
                IDbConnection common_cnn = DBUtils.OpenConnection;
                try
                {
                    IDbCommand cmd = common_cnn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = LoadQuery(Format);
                    IDataReader r = cmd.ExecuteReader();

                    MakeColumns(r, Format);
                    while (r.Read())
                    {
                        int row = gvTable.Rows.Add();
                        // With no id field, rowHeaderField stays empty and headers stay null, so
                        // gvTable_CellEndEdit treats every edited row as new and inserts it.
                        if (rowHeaderField.Length > 0)
                        {
                            // The header holds the id as text; later callers pass it back through
                            // SqlValue or Convert.ToUInt32.
                            gvTable.Rows[row].HeaderCell.Value = string.Format("{0}", r[rowHeaderField]);
                        }

                        for (int i = 0; i < gvTable.ColumnCount; ++i)
                        {
                            // For SHA256-labelled columns the text colour is set to the background
                            // colour, both normally and when selected, so the stored value is
                            // present but not visible.
                            if (format_.ContainFieldLabel(gvTable.Columns[i].Name, "SHA256"))
                            {
                                gvTable.Rows[row].Cells[i].Style.ForeColor = gvTable.Rows[row].Cells[i].InheritedStyle.BackColor;
                                gvTable.Rows[row].Cells[i].Style.SelectionForeColor = gvTable.Rows[row].Cells[i].InheritedStyle.SelectionBackColor;
                            }
                            gvTable.Rows[row].Cells[i].Value = r[gvTable.Columns[i].Name];
                        }
                    }
                    r.Close();
                    return true;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Builds "update T set field=value where idfield=id", with both values formatted per field
        /// by SqlMacros.SqlValue. For example, table "city", field "name" and id "7" give "update
        /// city set name=... where id=...". The col and row arguments are unused here and left for
        /// overrides.
        /// </summary>
        protected virtual string UpdateCellQuery(int col, int row, object value, string valName, object id)
        {
            return string.Format(@"update {0} set {1}={2} where {3}={4}",
                Format.Name,
                valName,
                SqlMacros.SqlValue(value, valName, Format),
                rowHeaderField,
                SqlMacros.SqlValue(id, rowHeaderField, Format));
        }

        protected virtual string DeleteRowQuery(object id)
        {
            return string.Format(@"delete from {0} where {1}={2}", Format.Name, rowHeaderField, SqlMacros.SqlValue(id, rowHeaderField, Format));
        }

        protected virtual string LoadQuery(TableFormat format)
        {
            return string.Format("select * from {0}", format.Name);
        }

        /// <summary>
        /// Stays empty until MakeColumns finds a field labelled "id".
        /// </summary>
        private string rowHeaderField = "";

        public TableLayoutPanel TableLayout => layout_;

        /// <summary>
        /// For a SHA256 field, text beginning with "--" loses that prefix and is encoded, so
        /// "--secret" is stored as the encoding of "secret". Any other text, including an already
        /// encoded value loaded from the table, is returned unchanged. Exceptions are swallowed and
        /// the text reached so far is returned.
        /// </summary>
        private string Sha256Encode(object value, string name)
        {
            string res = "";
            try
            {
                res = Convert.ToString(value);
                if (format_.ContainFieldLabel(name, "SHA256") && res.StartsWith("--"))
                {
                    res = res.Substring(2);
                    res = Utils.text.EncodeUserPasswordBase64(res);
                }
            }
            catch (Exception) { }

            return res;
        }

        /// <summary>
        /// Lists every grid column, hidden ones included, with each value passed through
        /// Sha256Encode and then SqlValue. The id field is not a column, so the database assigns
        /// it. The trailing SELECT makes the new key the scalar result read by Insert.
        /// </summary>
        protected virtual string InsertCellQuery(int row)
        {
            List<string> valName = new List<string>();
            List<string> values = new List<string>();
            for (int col = 0; col < gvTable.ColumnCount; ++col)
            {
                valName.Add(gvTable.Columns[col].Name);
                values.Add((SqlMacros.SqlValue(
                        Sha256Encode(gvTable.Rows[row].Cells[col].Value, gvTable.Columns[col].Name),
                        gvTable.Columns[col].Name,
                        Format)));
            }

            return string.Format("INSERT INTO {0} ({1}) VALUES({2});SELECT LAST_INSERT_ID();",
                Format.Name,
                string.Join(",", valName.ToArray()),
                string.Join(",", values.ToArray()));
        }


        /// <summary>
        /// Runs the insert and any history statements in one transaction. It commits and sets id
        /// only when the returned key is positive and the history succeeds. Otherwise it rolls
        /// back, and error is prefixed with the query; a key of 0 with no exception leaves only
        /// that prefix.
        /// </summary>
        private bool Insert(string query, int row, ref long id, ref string error)
        {
            error = "";
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction trans = DBUtils.BeginTransaction(conn);
            try
            {
                IDbCommand cmd = conn.CreateCommand();

                cmd.CommandText = query;
                cmd.CommandType = CommandType.Text;
                cmd.Transaction = trans;
                long newId = Convert.ToInt64(cmd.ExecuteScalar());
                if (newId > 0)
                {
                    // With val and name null, no column matches name, so the history holds every
                    // non-empty cell that is not SHA256.
                    string history = HistoryQuery(row, (uint)newId, null, null);

                    bool res = true;
                    if (history.Length > 0)
                    {
                        res = Sql.ExecuteOnRow(SqlMacros.QueryCommand(history, conn, trans), ref error);
                    }
                    if (res)
                    {
                        trans.Commit();
                        id = newId;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            trans.Rollback();
            error = query + "\nerror: " + error;
            return false;
        }

        protected DataGridView Grid { get => gvTable; }

        /// <summary>
        /// Joins "name&lt;=&gt;value" pairs with "&lt;;&gt;", skipping SHA256 columns. Empty cells
        /// are skipped too, except the edited column, which is written from val even when empty.
        /// The result is then cut into pieces of at most 250 characters: 600 characters give
        /// 1+599/250 = 3 pieces of 250, 250 and 100. An empty result gives 1+(-1)/250 = 1 piece,
        /// the empty string.
        /// </summary>
        private string[] RowToString(int row, object val, string name)
        {
            DataGridViewRow r = gvTable.Rows[row];
            string res = "";
            for (int i = 0; i < gvTable.ColumnCount; ++i)
            {
                if (!format_.ContainFieldLabel(gvTable.Columns[i].Name, "SHA256"))
                {
                    if (name == gvTable.Columns[i].Name)
                    {
                        if (res.Length > 0)
                        {
                            res += "<;>";
                        }
                        res += name + "<=>" + (val == null ? "" : val.ToString());
                    }
                    else if (r.Cells[i].Value != null && r.Cells[i].Value.ToString() != "")
                    {
                        if (res.Length > 0)
                        {
                            res += "<;>";
                        }
                        res += gvTable.Columns[i].Name + "<=>" + r.Cells[i].Value?.ToString();
                    }
                }
            }

            return Enumerable.Range(0, 1 + (res.Length - 1) / 250).Select(i => res.Substring(i * 250, Math.Min(250, res.Length - i * 250))).ToArray();
        }

        /// <summary>
        /// Only for table "userlist" keyed by "id" does this emit one HistoryRecord insert per
        /// RowToString piece, each ending in ";". Otherwise it returns "", and callers then append
        /// nothing.
        /// </summary>
        private string HistoryQuery(int row, uint id, object val, string name)
        {
            string res = "";
            string[] recordValues = RowToString(row, val, name);

            if (rowHeaderField == "id" && Format.Name == "userlist")
            {
                foreach (string s in recordValues)
                {
                    HistoryRecord r = new HistoryRecord(id, 1u, s, (uint)CommonUserService.Current.UserId, 0);

                    res += r.DBInsertQuery + ";";
                }
            }

            return res;
        }

        /// <summary>
        /// Under the same condition as HistoryQuery, writes a single history record with null text
        /// for a deleted row.
        /// </summary>
        private string HistoryRemoveQuery(uint id)
        {
            string res = "";
            if (rowHeaderField == "id" && Format.Name == "userlist")
            {
                HistoryRecord r = new HistoryRecord(id, 1u, null, (uint)CommonUserService.Current.UserId, 0);
                res += r.DBInsertQuery + ";";
            }

            return res;
        }

        /// <summary>
        /// Holds the cell value captured in gvTable_CellBeginEdit. CellEndEdit uses it to skip
        /// unchanged edits and to restore the cell after a failed update.
        /// </summary>
        private object editedValue;

        private void gvTable_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;
            if (row == gvTable.NewRowIndex)
            {
                // Mono shows a new row's values only once its edit has ended and the grid has added the next new row: saved then
                BeginInvoke(new Action(() => { if (row != gvTable.NewRowIndex) gvTable_CellEndEdit(sender, e); }));
                return;
            }
            object val = gvTable.Rows[row].Cells[col].Value;
            string name = gvTable.Columns[col].Name;
            object id = gvTable.Rows[row].HeaderCell.Value;

            // Compares by value, so retyping the same text or number sends no query.
            if (object.Equals(editedValue, val))
            {
                return;
            }

            if (id != null)
            {
                string query = UpdateCellQuery(col, row, Sha256Encode(val, name), name, id);
                // Passes the raw val, not the encoded one. RowToString skips SHA256 columns, so
                // such a value never reaches the history text.
                string hist = HistoryQuery(row, Convert.ToUInt32(id), val, name);
                if (hist.Length > 0)
                {
                    // Update and history go to Sql.ExecuteOnRow as one batch, so the error message
                    // covers either.
                    query += ";" + hist;
                }

                string err = "";
                if (!Sql.ExecuteOnRow(query, ref err))
                {
                    MessageBox.Show(err);
                    // Restores the grid to the value before the edit.
                    gvTable.Rows[row].Cells[col].Value = editedValue;
                    return;
                }
            }
            else if (CheckNotNull(row))
            {
                string query = InsertCellQuery(row);
                string err = "";
                long newId = 0;
                if (!Insert(query, row, ref newId, ref err))
                {
                    MessageBox.Show(err);
                    return;
                }
                // Storing the new key in the header turns later edits of this row into updates.
                gvTable.Rows[row].HeaderCell.Value = string.Format("{0}", newId);
            }
        }

        /// <summary>
        /// Checks only for null cell values; an empty string passes. The id field has no column and
        /// is never checked.
        /// </summary>
        protected virtual bool CheckNotNull(int row)
        {
            for (int col = 0; col < gvTable.ColumnCount; ++col)
            {
                if (gvTable.Rows[row].Cells[col].Value == null && format_.IsNotNull(gvTable.Columns[col].Name))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called when editing starts on a row without a header value, letting subclasses prefill
        /// defaults; the base version does nothing.
        /// </summary>
        public virtual void InitValues(int row) { }

        private void gvTable_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;
            editedValue = gvTable.Rows[row].Cells[col].Value;

            if (gvTable.Rows[row].HeaderCell.Value == null)
            {
                InitValues(row);
            }
        }

        /// <summary>
        /// Rows without a header value were never saved, so they are removed with no prompt or SQL.
        /// For a confirmed delete, the delete and history statements run as one batch; a failure
        /// sets Cancel so the row stays in the grid. Because AllowUserToDeleteRows is false, this
        /// handler is reached through gvTable_KeyDown.
        /// </summary>
        private void gvTable_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            object id = e.Row.HeaderCell.Value;
            if (id != null)
            {
                if (MessageBox.Show(string.Format("Do you want delete record №{0}?", id), "Delete", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    string query = DeleteRowQuery(id);
                    string hist = HistoryRemoveQuery(Convert.ToUInt32(id));
                    if (hist.Length > 0)
                    {
                        query += ";" + hist;
                    }

                    string err = "";
                    if (!Sql.ExecuteOnRow(query, ref err))
                    {
                        MessageBox.Show(err);
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        // Mono's grid deletes rows on the Delete key without raising UserDeletingRow
        private void gvTable_KeyDown(object sender, KeyEventArgs e)
        {
            // Requires exactly one selected, saved-or-unsaved data row and excludes the new-row
            // placeholder.
            if (e.KeyCode == Keys.Delete && gvTable.SelectedRows.Count == 1 && !gvTable.SelectedRows[0].IsNewRow)
            {
                DataGridViewRowCancelEventArgs args = new DataGridViewRowCancelEventArgs(gvTable.SelectedRows[0]);
                gvTable_UserDeletingRow(gvTable, args);
                if (!args.Cancel)
                {
                    // The row is removed here only when the delete handler left Cancel false.
                    gvTable.Rows.Remove(args.Row);
                }
            }
        }

        private IContainer components = null;
        private DataGridView gvTable;
        private TableLayoutPanel layout_;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, attaches the four grid handlers that save edits and deletes; without
        /// them the grid would edit only in memory.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.gvTable = new DataGridView();
            this.layout_ = new TableLayoutPanel();
            ((ISupportInitialize)(this.gvTable)).BeginInit();
            this.layout_.SuspendLayout();
            this.SuspendLayout();
            // 
            // gvTable
            // 
            this.gvTable.AllowUserToDeleteRows = false;
            this.gvTable.AllowUserToResizeColumns = false;
            this.gvTable.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            this.gvTable.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gvTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvTable.Dock = DockStyle.Fill;
            this.gvTable.Location = new Point(3, 3);
            this.gvTable.MultiSelect = false;
            this.gvTable.Name = "gvTable";
            this.gvTable.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Control;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.gvTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gvTable.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.gvTable.ShowEditingIcon = false;
            this.gvTable.Size = new Size(669, 260);
            this.gvTable.TabIndex = 0;
            this.gvTable.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.gvTable_CellBeginEdit);
            this.gvTable.CellEndEdit += new DataGridViewCellEventHandler(this.gvTable_CellEndEdit);
            this.gvTable.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.gvTable_UserDeletingRow);
            this.gvTable.KeyDown += new KeyEventHandler(this.gvTable_KeyDown);
            // 
            // layout_
            // 
            this.layout_.AutoSize = true;
            this.layout_.ColumnCount = 1;
            this.layout_.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.layout_.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.layout_.Controls.Add(this.gvTable, 0, 0);
            this.layout_.Dock = DockStyle.Fill;
            this.layout_.Location = new Point(0, 0);
            this.layout_.Name = "layout_";
            this.layout_.RowCount = 1;
            this.layout_.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.layout_.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.layout_.Size = new Size(675, 266);
            this.layout_.TabIndex = 1;
            // 
            // DictionaryForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(675, 266);
            this.Controls.Add(this.layout_);
            this.Name = "DictionaryForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DictionaryForm";
            ((ISupportInitialize)(this.gvTable)).EndInit();
            this.layout_.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
