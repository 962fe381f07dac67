// Example: defines an indexed parts database, appends three records, reads them back and
// writes a tab-separated export. Run: mono Parts.exe [folder] (the files go to the folder).
using System;
using System.IO;
using SimpleFile;

class Parts
{
	static void Main(string[] args)
	{
		// The folder is the first argument or, without one, the current directory; GetFullPath
		// makes it absolute, so every path combined from it below is absolute too.
		string dir = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
		Directory.CreateDirectory(dir);
		string met = Path.Combine(dir, "parts.met");
		// The metadata, data and index files from any earlier run are deleted, so the three
		// records go into an empty database. File.Delete does not throw when a file is missing.
		foreach (string ext in new[] { ".met", ".hpt", ".hpx" })
		{
			File.Delete(Path.ChangeExtension(met, ext));
		}
		string[] labels = { "Part", "Cost", "Quantity", "Received", "In stock" };
		DBMetaData meta = new DBMetaData(met);
		meta.FileNametoWrite = Path.ChangeExtension(met, ".hpt");
		meta.IndexFileNametoWrite = Path.ChangeExtension(met, ".hpx");
		meta.indexfldnum = 0;
		// The arrays run in parallel, one entry per field in this order. 41 equals the widths
		// summed (20+8+4+8+1), and 5 is the number of fields.
		meta.put_fields(new[] { "name", "cost", "qty", "received", "instock" }, new[] { 'C', 'N', 'I', 'D', 'L' },
			new short[] { 20, 8, 4, 8, 1 }, labels, 41, 5, new[] { 'Y', 'Y', 'Y', 'Y', 'Y' }, new[] { "", "", "", "", "" },
			new[] { true, true, true, true, true }, labels);
		// The metadata is written and closed before a DB is constructed on the same .met path.
		meta.close_meta_file();

		DB db = new DB(met);
		Append(db, "bolt", 0.25, 400, new DateTime(2026, 3, 2), true);
		Append(db, "washer", 0.05, 1200, new DateTime(2026, 4, 15), true);
		Append(db, "gear", 12.5, 0, new DateTime(2026, 5, 30), false);

		// Records are addressed from 1 through num_records. Each one is positioned and then read,
		// and its values are taken from aReadFieldValues.
		for (int n = 1; n <= db.num_records; n++)
		{
			db.set_record_position(n);
			db.read_file();
			// Each getValue gets a value of the same type that Append passed to setValue for that
			// field: double for cost, int for qty, DateTime for received and bool for instock.
			Console.WriteLine("{0}: {1} {2} {3} {4:yyyy-MM-dd} {5}", n, db.get_fieldval("name"),
				db.aReadFieldValues[1].getValue(0.0), db.aReadFieldValues[2].getValue(0),
				db.aReadFieldValues[3].getValue(DateTime.MinValue), db.aReadFieldValues[4].getValue(false));
		}

		DB_utilities export = new DB_utilities();
		export.set_rpt_met(met);
		export.setexportfile(Path.Combine(dir, "parts.txt"));
		export.Create_Export();
		Console.Write(File.ReadAllText(Path.Combine(dir, "parts.txt")));
	}

	static void Append(DB db, string name, double cost, int qty, DateTime received, bool instock)
	{
		// Only the name is set by field name. The others are set by index, which follows the
		// put_fields order (1 cost, 2 qty, 3 received, 4 instock). write_file then stores the
		// record.
		db.set_fieldval("name", name);
		db.aFieldValues[1].setValue(cost);
		db.aFieldValues[2].setValue(qty);
		db.aFieldValues[3].setValue(received);
		db.aFieldValues[4].setValue(instock);
		db.write_file();
	}
}
