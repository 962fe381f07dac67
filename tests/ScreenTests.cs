/*
 * Drives SimpleWin and Form4 by pressing their buttons by caption and reading back the grid and
 * the edit boxes, then checks the saved file through DB and TestDb. Open always follows one order:
 * set_filename and the optional set_rdlname, then runit, then Show.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SimpleDB;
using SimpleFile;
using Xunit;

// The data screen as the program starts it, its buttons pressed as a user would.
public class ScreenTests
{
	static SimpleWin Open(string met, string rdl = null)
	{
		SimpleWin win = new SimpleWin();
		win.set_filename(met);
		if (rdl != null)
		{
			win.set_rdlname(rdl);
		}
		win.runit();
		win.Show();
		return win;
	}

	static void Press(Form win, string text)
	{
		win.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
	}

	static TextBox[] Boxes(Form win)
	{
		// The edit boxes are told apart from other text boxes by their left edge at 350, and are
		// taken in control order, one box per on-screen field.
		return win.Controls.OfType<TextBox>().Where(t => t.Left == 350).ToArray();
	}

	static SourceGrid3.Grid Grid(Form win)
	{
		return win.Controls.OfType<SourceGrid3.Grid>().First();
	}

	[Fact]
	public void Opening_lists_the_records_and_shows_the_first()
	{
		SimpleWin win = Open(TestDb.WithParts().MET_file);
		// One header row of labels plus three records gives 4 rows.
		Assert.Equal(4, Grid(win).Rows.Count);
		Assert.Equal("Part", Grid(win)[0, 0].Value);
		Assert.Equal("gear", Grid(win)[3, 0].Value);
		Assert.Equal(new[] { "bolt", "0.25", "400" }, Boxes(win).Take(3).Select(t => t.Text));
		win.Close();
	}

	[Fact]
	public void Buttons_move_the_current_record()
	{
		SimpleWin win = Open(TestDb.WithParts().MET_file);
		Press(win, ">");
		Assert.Equal("washer", Boxes(win)[0].Text);
		Press(win, "<");
		Assert.Equal("bolt", Boxes(win)[0].Text);
		// "<" on the first record and ">" on the last leave the current record where it is.
		Press(win, "<");
		Assert.Equal("bolt", Boxes(win)[0].Text);
		Press(win, ">>");
		Assert.Equal("gear", Boxes(win)[0].Text);
		Press(win, ">");
		Assert.Equal("gear", Boxes(win)[0].Text);
		Press(win, "<<");
		Assert.Equal("bolt", Boxes(win)[0].Text);
		win.Close();
	}

	[Fact]
	public void Add_appends_a_record()
	{
		string met = TestDb.WithParts().MET_file;
		SimpleWin win = Open(met);
		Press(win, "Add");
		string[] values = { "nut", "0.1", "50", "2026-01-20", "True" };
		for (int k = 0; k < 5; k++)
		{
			Boxes(win)[k].Text = values[k];
		}
		Press(win, "Save New Data");
		Assert.Equal(5, Grid(win).Rows.Count);
		// Saving a new record adds a grid row and returns the boxes to the first record, bolt.
		Assert.Equal("bolt", Boxes(win)[0].Text);
		win.Close();
		Assert.Equal("nut 0.1 50 2026-01-20 True", TestDb.Read(new DB(met), 4));
	}

	[Fact]
	public void Edit_saves_each_field_with_its_type()
	{
		string met = TestDb.WithParts(false, new[] { true, false, true, false, false }).MET_file;
		SimpleWin win = Open(met);
		Press(win, ">");
		Press(win, "Edit");
		Boxes(win)[0].Text = "nut";
		// Only name and qty are on screen, so box 1 is qty; cost keeps 0.05 and the other fields
		// are untouched.
		Boxes(win)[1].Text = "60";
		Press(win, "Save Changes");
		Assert.Equal("nut", Grid(win)[2, 0].Value);
		win.Close();
		DB db = new DB(met);
		Assert.Equal("nut 0.05 60 2026-04-15 True", TestDb.Read(db, 2));
		Assert.Equal("bolt 0.25 400 2026-03-02 True", TestDb.Read(db, 1));
	}

	[Fact]
	public void Delete_marks_the_record_and_drops_it_from_the_grid()
	{
		string met = TestDb.WithParts().MET_file;
		SimpleWin win = Open(met);
		Press(win, ">");
		Press(win, "Delete");
		Assert.Equal(3, Grid(win).Rows.Count);
		Assert.Equal("gear", Grid(win)[2, 0].Value);
		win.Close();
		// The grid row goes at once and the record is marked 'D' on disk; on reopening, ">" from
		// bolt skips the deleted washer and goes to gear.
		Assert.Equal('D', TestDb.Header(new DB(met), 1));
		win = Open(met);
		Assert.Equal(3, Grid(win).Rows.Count);
		Press(win, ">");
		Assert.Equal("gear", Boxes(win)[0].Text);
		win.Close();
	}

	[Fact]
	public void Printing_opens_the_designer_on_the_report()
	{
		string met = TestDb.WithParts().MET_file;
		string rdl = Path.ChangeExtension(met, ".rdl");
		File.WriteAllText(rdl, "<Report/>");
		SimpleWin win = Open(met, rdl);
		Press(win, "Printing");
		Form designer = Application.OpenForms.OfType<fyiReporting.RdlDesign.RdlDesigner>().Single();
		Assert.Contains(rdl, designer.Text);
		designer.Close();
		win.Close();
	}

	[Fact]
	public void Exit_waits_for_unsaved_changes_and_Cancel_closes()
	{
		SimpleWin win = Open(TestDb.WithParts().MET_file);
		Press(win, "Add");
		int messages = 0;
		// The timer closes every other open form every 100 ms, counting them, so the message boxes
		// shown by Exit cannot block the test.
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) =>
		{
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != win).ToArray())
			{
				messages++;
				box.Close();
			}
		};
		timer.Start();
		Press(win, "Exit");
		timer.Stop();
		// With an unsaved Add, Exit raises two messages and leaves the window open; only Cancel
		// disposes it.
		Assert.Equal(2, messages);
		Assert.False(win.IsDisposed);
		Press(win, "Cancel");
		Assert.True(win.IsDisposed);
	}

	[Fact]
	public void Ctrl_C_copies_the_selected_cell()
	{
		SimpleWin win = Open(TestDb.WithParts().MET_file);
		Press(win, ">");
		// OnKeyDown is protected, so it is called by reflection; after ">" the selected cell holds
		// washer's cost, 0.05.
		typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(Grid(win), new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
		Assert.Equal("0.05", Clipboard.GetText());
		win.Close();
	}

	[Fact]
	public void Report_viewer_dialog_opens()
	{
		Form4 form = new Form4();
		form.Show();
		Assert.Single(form.Controls.OfType<fyiReporting.RdlViewer.RdlViewer>());
		Assert.Equal("Send to Printer", form.Controls.OfType<Button>().Single().Text);
		form.Close();
	}
}
