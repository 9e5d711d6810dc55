/*
 * Drives the dictionary editor forms against the database. Each test seeds rows with Db, opens a
 * form built from the matching entry of TableFormat.Load, edits the grid as a user would, and then
 * reads the tables back to check what was written. The constructor deletes rows left by earlier
 * runs, matched by the test data's name prefixes, so seeds do not pile up. Grid rows are found by
 * their header cell, which holds the row's id as a string.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataModel;
using KDC.Persistence.Facade.Common;
using SELRABEX.UI;
using UI;
using Xunit;

// the dictionary editor on the shipped table formats; needs an X display
public class DictionaryTests
{
    public DictionaryTests()
    {
        Db.Exec("delete from doctors where name like 'Dr Dict%' or phone = '(973) 555-0103'");
        Db.Exec("delete from userlist where name = 'dict-user'");
        Db.Exec("delete from comments where text like 'dict %'");
    }

    static DictionaryForm Open(string table)
    {
        // Single throws if the table name is missing or listed twice; only the comments table
        // opens the CommentsForm subclass, whose type selector the comments test uses.
        TableFormat f = TableFormat.Load().Single(t => t.Name == table);
        DictionaryForm form = table == "comments" ? new CommentsForm(f) : new DictionaryForm(f);
        form.Show();
        // Refreshing after Show loads the rows, and a false result fails the test at once.
        Assert.True(form.RefreshDictionary());
        return form;
    }
    static DataGridView Grid(Form form)
    {
        // Expects exactly one TableLayoutPanel directly on the form, holding exactly one grid; any
        // other layout makes Single throw.
        return form.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<DataGridView>().Single();
    }
    static int Row(DataGridView g, object id)
    {
        // Header values are strings, so the id is compared through ToString, and the new row's
        // null header never matches; Single throws unless exactly one row carries the id.
        return g.Rows.Cast<DataGridViewRow>().Single(r => (string)r.HeaderCell.Value == id.ToString()).Index;
    }
    // as the user types into a cell
    static void Edit(DataGridView g, int row, string column, string text)
    {
        g.CurrentCell = g.Rows[row].Cells[column];
        // BeginEdit returns false when the cell cannot be edited, which fails the test instead of
        // silently skipping the edit.
        Assert.True(g.BeginEdit(true));
        g.EditingControl.Text = text;
        // EndEdit commits the typed text, which is what the form's handlers act on; DoEvents then
        // runs pending messages so writes and header updates finish before the caller checks.
        Assert.True(g.EndEdit());
        Application.DoEvents();
    }
    static long Seed(string sql, params object[] values)
    {
        // Both statements run in one command on one connection, because last_insert_id only
        // reports inserts made on the same connection.
        return Convert.ToInt64(Db.Scalar(sql + ";select last_insert_id()", values));
    }

    [Fact]
    public void DictionaryOpensFromTheMainMenuWithAColumnPerFieldAndIdsAsRowHeaders()
    {
        long id = Seed("insert into doctors(name, phone) values('Dr Dict Load', '(973) 555-0101')");
        using (MainWindow main = new MainWindow())
        {
            ToolStripMenuItem dicts = (ToolStripMenuItem)main.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "&Dictionaries");
            dicts.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Doctors").PerformClick();
            // The menu click must leave exactly one DictionaryForm open; disposing it closes it
            // before the main window.
            using (DictionaryForm form = Application.OpenForms.OfType<DictionaryForm>().Single())
            {
                DataGridView g = Grid(form);
                Assert.Equal("Doctors", form.Text);
                // The id field feeds the row headers instead of a column, which is why only name
                // and phone appear as columns.
                Assert.Equal("id", form.RowHeaderField);
                Assert.Equal(new[] { "name", "phone" }, g.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal(new[] { "Name*", "Phone" }, g.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal("(999) 000-0000", Assert.IsType<DataGridViewMaskedTextBoxColumn>(g.Columns["phone"]).Mask);
                int row = Row(g, id);
                Assert.Equal("Dr Dict Load", g.Rows[row].Cells["name"].Value);
                Assert.Equal("(973) 555-0101", g.Rows[row].Cells["phone"].Value);
            }
        }
    }

    [Fact]
    public void EditingACellUpdatesItsRowAndAnEmptiedCellIsNull()
    {
        long id = Seed("insert into doctors(name, phone) values('Dr Dict Edit', '(973) 555-0102')");
        // A second row checks that the update is limited to the edited row's id.
        long other = Seed("insert into doctors(name) values('Dr Dict Other')");
        using (DictionaryForm form = Open("doctors"))
        {
            DataGridView g = Grid(form);
            Edit(g, Row(g, id), "name", "Dr Dict Edited");
            // Clearing the masked phone cell must store NULL rather than an empty string.
            Edit(g, Row(g, id), "phone", "");
        }
        Assert.Equal("Dr Dict Edited", Db.Scalar("select name from doctors where id=@p0", id));
        Assert.Equal(DBNull.Value, Db.Scalar("select phone from doctors where id=@p0", id));
        Assert.Equal("Dr Dict Other", Db.Scalar("select name from doctors where id=@p0", other));
    }

    [Fact]
    public void ANewRowIsInsertedOnceItsNotNullFieldsAreFilledAndGetsItsId()
    {
        using (DictionaryForm form = Open("doctors"))
        {
            DataGridView g = Grid(form);
            // The grid's placeholder row; typing into it starts a pending new row.
            int row = g.NewRowIndex;
            Edit(g, row, "phone", "(973) 555-0103");
            // With only the phone filled, the row is not inserted yet: no header id and no table
            // row.
            Assert.Null(g.Rows[row].HeaderCell.Value);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from doctors where phone='(973) 555-0103'")));

            // Filling name completes the required fields, so the insert happens and the header
            // receives the new id.
            Edit(g, row, "name", "Dr Dict New");
            object id = Db.Scalar("select id from doctors where name='Dr Dict New' and phone='(973) 555-0103'");
            Assert.Equal(id.ToString(), g.Rows[row].HeaderCell.Value);
        }
    }

    [Fact]
    public void DeletingARowAsksFirstAndRemovesIt()
    {
        long id = Seed("insert into doctors(name) values('Dr Dict Delete')");
        using (DictionaryForm form = Open("doctors"))
        {
            DataGridView g = Grid(form);
            // First No, so the row must survive the declined prompt; then Yes on the same row
            // removes it from both grid and table.
            foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
            {
                g.CurrentCell = g.Rows[Row(g, id)].Cells["name"];
                // Armed before the key press, because the confirmation box is modal and blocks the
                // handler until answered.
                Answer(answer);
                // the Delete key as the grid gets it (SendKeys reaches no window without a window manager)
                typeof(DataGridView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.Equal(answer == DialogResult.No, g.Rows.Cast<DataGridViewRow>().Any(r => (string)r.HeaderCell.Value == id.ToString()));
                Assert.Equal(answer == DialogResult.No ? 1L : 0L, Convert.ToInt64(Db.Scalar("select count(*) from doctors where id=@p0", id)));
            }
        }
    }
    // answers the message box about to open
    static void Answer(DialogResult answer)
    {
        // A Windows Forms timer ticks on the UI thread, including inside the modal box's message
        // loop, so it can reach the box while the test is blocked in the key handler. It polls
        // every 50 ms and disposes itself after answering once.
        Timer t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (box != null)
            {
                t.Dispose();
                // Setting DialogResult on a modal form closes it and returns that result to
                // whoever showed it.
                box.DialogResult = answer;
            }
        };
        t.Start();
    }

    [Fact]
    public void AUserlistChangeWritesHistoryAndStoresThePasswordEncoded()
    {
        long id = Seed("insert into userlist(name, password) values('dict-user', 'old')");
        using (DictionaryForm form = Open("userlist"))
        {
            DataGridView g = Grid(form);
            // The stored value is the encoded text after the two leading dashes, as the assertion
            // below checks.
            Edit(g, Row(g, id), "password", "--secret");
        }
        Assert.Equal(Utils.text.EncodeUserPasswordBase64("secret"), Db.Scalar("select password from userlist where id=@p0", id));
        // The history row for this user row and the current user records the name field in
        // name<=>value form.
        Assert.Equal("name<=>dict-user", Db.Scalar("select text from history where type=1 and objectId=@p0 and userId=@p1", id, CommonUserService.Current.UserId));
    }

    [Fact]
    public void CommentsFormShowsOnlyTheChosenTypeAndNewRowsTakeIt()
    {
        long ccnf = Seed("insert into comments(type, text) values(1, 'dict ccnf comment')");
        long notes = Seed("insert into comments(type, text) values(2, 'dict progress note')");
        using (DictionaryForm form = Open("comments"))
        {
            DataGridView g = Grid(form);
            // The type column exists but is hidden, its value coming from the selector.
            Assert.False(g.Columns["type"].Visible);
            Assert.Contains(g.Rows.Cast<DataGridViewRow>(), r => (string)r.HeaderCell.Value == ccnf.ToString());
            Assert.DoesNotContain(g.Rows.Cast<DataGridViewRow>(), r => (string)r.HeaderCell.Value == notes.ToString());

            ComboBox types = form.TableLayout.Controls.OfType<ComboBox>().Single();
            // Index 1 switches the filter so that only type 2 rows remain, and the note seeded
            // above becomes visible.
            types.SelectedIndex = 1;
            Assert.Equal("dict progress note", g.Rows[Row(g, notes)].Cells["text"].Value);
            Assert.True(g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).All(r => Convert.ToInt32(r.Cells["type"].Value) == 2));

            int row = g.NewRowIndex;
            // Cleared just before the edit so the lookup below finds only this run's row.
            Db.Exec("delete from comments where text = 'dict new note'");
            Edit(g, row, "text", "dict new note");
            // The new row takes the selected type before it is saved, and the stored row has the
            // same type.
            Assert.Equal(2, g.Rows[row].Cells["type"].Value);
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("select type from comments where text = 'dict new note'")));
        }
    }
}
