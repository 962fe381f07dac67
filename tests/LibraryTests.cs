/*
 * Exercises the SimpleFile library on the parts database from TestDb: defining and reopening a
 * .met, appending, editing, deleting, recycling and packing records, seeking and looping through
 * the key index, and the export, copy and scan-array utilities. Each test builds its own database
 * in a fresh folder, so none depends on another's files. Record numbers given to
 * set_record_position and TestDb.Read count from 1, while delete, recycle, write_edited_file and
 * TestDb.Header take positions counted from 0.
 */
using System;
using System.IO;
using SimpleFile;
using Xunit;

public class LibraryTests
{
	[Fact]
	public void Define_and_open_reads_the_met_back()
	{
		// Only fields 0 and 2 are flagged for the screen, so the scatter arrays below hold just
		// those numbers and their labels, Part and Quantity.
		DB db = new DB(TestDb.Create(true, new[] { true, false, true, false, false }));
		Assert.Equal(TestDb.Names, db.DBM.get_fieldname_array());
		Assert.Equal(new[] { 'C', 'N', 'I', 'D', 'L' }, db.DBM.aFieldTypes);
		Assert.Equal(20, db.DBM.get_length(0));
		Assert.Equal("Quantity", db.DBM.aColumnHeaders[2]);
		Assert.Equal(new[] { 0, 2 }, db.DBM.aScatterFldNums);
		Assert.Equal(new[] { "Part", "Quantity" }, db.DBM.aScatterFldNames);
		Assert.True(db.indexexist);
		Assert.Equal(0, db.indexfldnum);
		Assert.EndsWith("parts.hpx", db.HPX_file);
		Assert.Equal(0, db.num_records);
	}

	[Fact]
	public void Appended_records_read_back_with_their_types()
	{
		DB db = TestDb.WithParts();
		// Reopening from the .met shows the record count is kept on disk, not only in this DB
		// object.
		Assert.Equal(3, new DB(db.MET_file).num_records);
		Assert.Equal("washer 0.05 1200 2026-04-15 True", TestDb.Read(db, 2));
		db.set_record_position(1);
		// From record 1, skipping 2 lands on record 3, gear; the later skip of 5 runs past the end
		// and leaves recno at the last record, 3.
		db.skip(2);
		db.read_file();
		Assert.Equal("gear 12.5 0 2026-05-30 False", TestDb.Text(db));
		db.skip(5);
		Assert.Equal(3, db.recno);
		// a text field after the first one holding a two-byte character
		DBMetaData meta = new DBMetaData(Path.ChangeExtension(db.MET_file, ".names.met"));
		meta.FileNametoWrite = Path.ChangeExtension(db.MET_file, ".names.hpt");
		// The three lengths add up to the 18 passed as the record length, as 20+8+4+8+1 gives 41
		// in TestDb.Create.
		meta.put_fields(new[] { "code", "name", "qty" }, new[] { 'C', 'C', 'I' }, new short[] { 4, 10, 4 },
			new[] { "Code", "Name", "Qty" }, 18, 3, new[] { 'Y', 'Y', 'Y' }, new[] { "", "", "" });
		meta.close_meta_file();
		DB names = new DB(Path.ChangeExtension(db.MET_file, ".names.met"));
		names.set_fieldval("code", "A1");
		names.set_fieldval("name", "M\u00fcller");
		names.aFieldValues[2].setValue(7);
		names.write_file();
		names.set_record_position(1);
		names.read_file();
		Assert.Equal("M\u00fcller", names.get_fieldval("name"));
		Assert.Equal(7, names.aReadFieldValues[2].getValue(0));
		names.set_fieldval("name", "Gr\u00fc\u00dfe J\u00f6rg");
		names.write_file();
		names.set_record_position(2);
		names.read_file();
		// The name field holds 10 bytes: "Grüße J" already takes 9 because ü and ß take two each,
		// and the two-byte ö would make 11, so the text is cut before it. qty still reads 7, so
		// the long name did not spill into the next field.
		Assert.Equal("Gr\u00fc\u00dfe J", names.get_fieldval("name"));
		Assert.Equal(7, names.aReadFieldValues[2].getValue(0));
	}

	[Fact]
	public void Edit_rewrites_one_record_in_place()
	{
		DB db = TestDb.WithParts();
		TestDb.Set(db, "nut", 0.1, 50, new DateTime(2026, 1, 1), false);
		// Position 1 counted from 0 is the second record, so washer is replaced by nut while bolt
		// and gear stay as they were.
		db.write_edited_file(1);
		Assert.Equal(3, db.num_records);
		Assert.Equal("bolt 0.25 400 2026-03-02 True", TestDb.Read(db, 1));
		Assert.Equal("nut 0.1 50 2026-01-01 False", TestDb.Read(db, 2));
		Assert.Equal("gear 12.5 0 2026-05-30 False", TestDb.Read(db, 3));
	}

	[Fact]
	public void Control_file_keeps_one_record()
	{
		DB db = new DB(TestDb.Create(false));
		TestDb.Set(db, "first", 1, 1, new DateTime(2026, 1, 1), true);
		// A second call replaces the first record instead of adding one, so reopening shows a
		// count of 1 holding the second values.
		db.write_control_file();
		TestDb.Set(db, "second", 2, 2, new DateTime(2026, 2, 2), false);
		db.write_control_file();
		db = new DB(db.MET_file);
		Assert.Equal(1, db.num_records);
		Assert.Equal("second 2 2 2026-02-02 False", TestDb.Read(db, 1));
	}

	[Fact]
	public void Delete_and_recycle_mark_records_and_write_recycle_reuses()
	{
		DB db = TestDb.WithParts();
		db.delete(0);
		// Record 0 gets the delete mark 'D' and record 1 the recycle mark 'R'.
		db.recycle(1);
		Assert.Equal('D', TestDb.Header(db, 0));
		Assert.Equal('R', TestDb.Header(db, 1));
		TestDb.Set(db, "nut", 0.1, 50, new DateTime(2026, 1, 1), false);
		// The first write reuses the 'R' slot: the count stays 3, record 2 holds nut and its mark
		// returns to '0'. With no 'R' left, the second write appends and the count becomes 4.
		db.write_recycle();
		Assert.Equal(3, new DB(db.MET_file).num_records);
		Assert.Equal("nut 0.1 50 2026-01-01 False", TestDb.Read(db, 2));
		Assert.Equal('0', TestDb.Header(db, 1));
		db.write_recycle();
		Assert.Equal(4, new DB(db.MET_file).num_records);
	}

	[Fact]
	public void Pack_removes_the_matching_records()
	{
		DB db = TestDb.WithParts();
		// Every record whose name equals washer is removed and the rest close up; on the indexed
		// copy the key is also gone, so seek leaves found false.
		db.pack("name", "washer");
		Assert.Equal(2, db.num_records);
		Assert.Equal("bolt 0.25 400 2026-03-02 True", TestDb.Read(db, 1));
		Assert.Equal("gear 12.5 0 2026-05-30 False", TestDb.Read(db, 2));
		db = TestDb.WithParts(true);
		db.pack("name", "washer");
		db.seek("gear");
		Assert.Equal("gear 12.5 0 2026-05-30 False", TestDb.Text(db));
		db.seek("washer");
		Assert.False(db.found);
	}

	[Fact]
	public void Quick_write_and_look_up()
	{
		DB db = TestDb.WithParts();
		db.set_record_position(2);
		db.QuickWrite(9.5, 1);
		// QuickWrite overwrites only the given field of the current record: "nut" replaces the
		// first three characters of "washer", leaving "nuther", and cost becomes 9.5.
		db.QuickWrite("nut", 0);
		Assert.Equal("nut", db.QuickLookUp(0, 0, "nut", 3));
		Assert.Equal("gear", db.TwoFieldQuickLookUp(0, 0, "gear", 4));
		// A key with no match returns the text "Not Found" rather than null or an empty string.
		Assert.Equal("Not Found", db.QuickLookUp(0, 0, "cog", 4));
		Assert.Equal("nuther 9.5 1200 2026-04-15 True", TestDb.Read(db, 2));
	}

	[Fact]
	public void Seek_finds_records_through_the_index()
	{
		DB db = TestDb.WithParts(true);
		db = new DB(db.MET_file);
		db.seek("washer");
		Assert.True(db.found);
		Assert.Equal("washer 0.05 1200 2026-04-15 True", TestDb.Text(db));
		db.seek("cog");
		Assert.False(db.found);
		// After reindex the tree maps each name to its record number counted from 1, so washer
		// maps to 2.
		db.reindex();
		db.seek("bolt");
		Assert.True(db.found);
		Assert.Equal("bolt 0.25 400 2026-03-02 True", TestDb.Text(db));
		db.OpenIndex();
		Assert.Equal(2, db.IndexTree["washer"]);
		// an index that the .met does not open at start
		string met = TestDb.Create(true);
		byte[] bytes = File.ReadAllBytes(met);
		// Clearing this byte of the .met is enough to make the DB open with autoopen false; seek
		// still finds a record appended afterwards.
		bytes[883] = 0;
		File.WriteAllBytes(met, bytes);
		db = new DB(met);
		Assert.False(db.autoopen);
		TestDb.Append(db, "nut", 0.1, 50, new DateTime(2026, 1, 1), false);
		db.seek("nut");
		Assert.Equal("nut 0.1 50 2026-01-01 False", TestDb.Text(db));
	}

	[Fact]
	public void Loop_walks_the_records_that_share_a_key()
	{
		DB db = TestDb.WithParts(true);
		TestDb.Append(db, "bolt", 0.3, 10, new DateTime(2026, 6, 1), true);
		TestDb.Append(db, "zz", 1, 1, new DateTime(2026, 6, 1), true);
		db.loop_for_key("bolt");
		string seen = "";
		// Only the two bolt records are visited, in the order written, so their quantities read
		// "400 10 ".
		while (db.loop_continue())
		{
			seen += db.aReadFieldValues[2].getValue(0) + " ";
			db.loop_for_next_record();
		}
		db.loop_for_key_close();
		Assert.Equal("400 10 ", seen);
		db.loop_for_key("zz");
		// Stepping past zz, the last key, ends the loop, so loop_continue reports false.
		db.loop_for_next_record();
		Assert.False(db.loop_continue());
	}

	[Fact]
	public void Fill_array_gives_a_field_in_key_order()
	{
		DB db = TestDb.WithParts(true);
		// Results follow the index order, not the order written, which was bolt, washer, gear.
		Assert.Equal(new[] { "bolt", "gear", "washer" }, db.Fill_Array("C", "", 3, "name"));
	}

	[Fact]
	public void Export_writes_tab_separated_records()
	{
		DB db = TestDb.WithParts();
		string file = Path.ChangeExtension(db.MET_file, ".txt");
		DB_utilities util = new DB_utilities();
		util.set_rpt_met(db.MET_file);
		util.setexportfile(file);
		util.flip_report_data();
		util.Create_Export();
		string[] lines = File.ReadAllLines(file);
		Assert.Equal("\"name\"\t\"cost\"\t\"qty\"\t\"received\"\t\"instock\"\t", lines[0]);
		Assert.Equal("\"gear\"\t\"12.5\"\t\"0\"\t\"05/30/2026\"\t\"False\"", lines[1]);
		Assert.StartsWith("\"bolt\"", lines[3]);
	}

	[Fact]
	public void Copy_makes_a_database_of_its_own()
	{
		DB db = TestDb.WithParts();
		string copy = Path.Combine(Path.GetDirectoryName(db.MET_file), "copy.met");
		DB_utilities util = new DB_utilities();
		util.setfilestocopy(db.MET_file, copy);
		util.move_orig_to_new();
		// The copied .met is pointed at the new data file, so the copy reads from copy.hpt and not
		// from parts.hpt.
		util.change_new_header();
		util.move_data_file(db.HPT_file, Path.ChangeExtension(copy, ".hpt"));
		util.opennew();
		Assert.Equal(Path.ChangeExtension(copy, ".hpt"), util.NewDBFile.HPT_file);
		Assert.Equal("gear 12.5 0 2026-05-30 False", TestDb.Read(util.NewDBFile, 3));
	}

	[Fact]
	public void Scan_array_looks_up_text_and_number_fields()
	{
		string met = TestDb.WithParts().MET_file;
		DB_ScanArray names = new DB_ScanArray();
		names.set_rpt_met(met);
		names.LoadArray(0);
		// LookFor returns the record number counted from 1, or -1 when no record matches; numbers
		// are searched by their text, so "0" finds gear, record 3.
		Assert.Equal(2, names.LookFor("washer"));
		Assert.Equal(-1, names.LookFor("cog"));
		DB_ScanArray quantities = new DB_ScanArray();
		quantities.set_rpt_met(met);
		quantities.LoadArray(2);
		Assert.Equal(3, quantities.LookFor("0"));
	}
}
