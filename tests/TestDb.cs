/*
 * Builds the parts database that both test classes use: Create writes a .met describing five
 * fields, WithParts adds three records, and Set, Append, Read, Text and Header fill, write and
 * read records in the form the assertions compare against.
 */
using System;
using System.IO;
using SimpleFile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A parts database (text, number, integer, date and flag fields) in a folder of its own.
static class TestDb
{
	public static readonly string[] Names = { "name", "cost", "qty", "received", "instock" };

	public static string Create(bool indexed, bool[] onScreen = null)
	{
		// A new folder per call, named from a fresh Guid, keeps every database apart from the
		// others.
		string dir = Path.Combine(Path.GetTempPath(), "simpledb-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string met = Path.Combine(dir, "parts.met");
		string[] labels = { "Part", "Cost", "Quantity", "Received", "In stock" };
		DBMetaData meta = new DBMetaData(met);
		meta.FileNametoWrite = Path.Combine(dir, "parts.hpt");
		if (indexed)
		{
			// The .hpx file is named only when indexed is true, so unindexed databases get no key
			// index.
			meta.IndexFileNametoWrite = Path.Combine(dir, "parts.hpx");
		}
		// The lengths 20, 8, 4, 8 and 1 add up to the record length 41; onScreen defaults to all
		// five fields.
		meta.put_fields(Names, new[] { 'C', 'N', 'I', 'D', 'L' }, new short[] { 20, 8, 4, 8, 1 }, labels, 41, 5,
			new[] { 'Y', 'Y', 'Y', 'Y', 'Y' }, new[] { "", "", "", "", "" },
			onScreen ?? new[] { true, true, true, true, true }, labels);
		meta.close_meta_file();
		return met;
	}

	public static DB WithParts(bool indexed = false, bool[] onScreen = null)
	{
		// Records are written bolt, washer, gear, so they are records 1 to 3 in that order, not
		// sorted by name.
		DB db = new DB(Create(indexed, onScreen));
		Append(db, "bolt", 0.25, 400, new DateTime(2026, 3, 2), true);
		Append(db, "washer", 0.05, 1200, new DateTime(2026, 4, 15), true);
		Append(db, "gear", 12.5, 0, new DateTime(2026, 5, 30), false);
		return db;
	}

	public static void Append(DB db, string name, double cost, int qty, DateTime received, bool instock)
	{
		// Set only fills the field values; write_file then appends them as a new record.
		Set(db, name, cost, qty, received, instock);
		db.write_file();
	}

	public static void Set(DB db, string name, double cost, int qty, DateTime received, bool instock)
	{
		db.set_fieldval("name", name);
		db.aFieldValues[1].setValue(cost);
		db.aFieldValues[2].setValue(qty);
		db.aFieldValues[3].setValue(received);
		db.aFieldValues[4].setValue(instock);
	}

	// record n (from 1) as "name cost qty yyyy-MM-dd flag"
	public static string Read(DB db, int n)
	{
		db.set_record_position(n);
		db.read_file();
		return Text(db);
	}

	public static string Text(DB db)
	{
		return string.Format("{0} {1} {2} {3:yyyy-MM-dd} {4}", db.get_fieldval("name"),
			db.aReadFieldValues[1].getValue(0.0), db.aReadFieldValues[2].getValue(0),
			db.aReadFieldValues[3].getValue(DateTime.MinValue), db.aReadFieldValues[4].getValue(false));
	}

	public static char Header(DB db, int n)
	{
		// Reads the first byte of slot n counted from 0, taking slots to be 41 + 8 = 49 bytes
		// apart; the tests find 'D', 'R' or '0' there.
		return (char)File.ReadAllBytes(db.HPT_file)[n * (41 + 8)];
	}
}
