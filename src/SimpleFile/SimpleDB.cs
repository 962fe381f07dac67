/*
 * Implements a flat-file database of fixed-length records whose layout comes from a metadata file
 * read through DBMetaData, with an optional key index kept in a separate file through idx. Each
 * read or write opens a fresh FileStream on the path in filename and places the stream at record
 * number times the record stride (record length plus header length). Character fields go through
 * StreamWriter and StreamReader; number, logical, integer, date and blob fields go through
 * BinaryWriter and BinaryReader. Callers stage values by field name in a write buffer and then
 * append, overwrite or reuse a recycled slot, while reads fill a separate read buffer. Delete and
 * recycle only mark a record's first header character, pack rewrites the file without matching
 * records and rebuilds the index, and FieldSpec reads and writes one field entry of the metadata
 * stream.
 */
using System;
using System.Collections.Generic;
using System.IO;		//for FileStream
using BplusDotNet;

using System.Collections;   //for BitArray only
using System.Text;
using System.Diagnostics;

namespace SimpleFile
{
	public class FileBasics
	{
		public FileBasics( )
		{
		}
		public void open_file( )
		{
		}
	}
	public class DB : FileBasics
	{
		/// <summary>
		/// Path of the metadata file handed to DBMetaData; the one-argument constructor takes
		/// HPT_file and HPX_file from that metadata.
		/// </summary>
		public string MET_file;
		public string HPT_file;
		public string HPX_file;
		public bool autoopen = false;
		public bool indexexist = false;
		public int indexfldnum;
		/// <summary>
		/// Key index used by seek, the key loops, reindex, Fill_Array and the writers; it is
		/// created at construction when the metadata sets autoopen, otherwise on first use through
		/// open_idxobject.
		/// </summary>
		public idx idxobject;
		/// <summary>
		/// B+ tree set up only by OpenIndex on HPX_file; the other methods here reach the index
		/// through idxobject instead.
		/// </summary>
		public BplusTreeLong IndexTree;   
		public string metafilename;
		/// <summary>
		/// Count of whole records in the data file; write_file raises it by one and pack recomputes
		/// it from the file length, and record positions are clamped to it.
		/// </summary>
		public long num_records = 0;
		private long num_fields;
		/// <summary>
		/// Path that OpenFiles opens; pack switches it between the data file and a temporary file,
		/// so it must point at the data file again before any later read or write.
		/// </summary>
		private string filename = "";
		private string stringtowrite;
		private FieldSpec[] FldSpec;
		/// <summary>
		/// Write buffer: one valuespec per field, filled by set_fieldval and encoded by write_file
		/// and write_edited_file.
		/// </summary>
		public valuespec[] aFieldValues;
		/// <summary>
		/// Read buffer, filled by read_file and served by get_fieldval; because it is kept apart
		/// from the write buffer, reading a record leaves staged values untouched.
		/// </summary>
		public valuespec[] aReadFieldValues;
		string[] aFieldNames;
		public DBMetaData DBM;
		/// <summary>
		/// One-based number of the current record; read_file and QuickWrite place the stream at
		/// (recno - 1) times the record stride.
		/// </summary>
		public long recno;
		public string loopfor = "";
		public int loopfor_length = 0;
		public bool loopcont =  false;
		/// <summary>
		/// Key the key loop last moved to; loop_basekey holds the prefix that every further key
		/// must start with.
		/// </summary>
		public string loop_currentkey = "";
		public string loop_basekey = "";
		StreamWriter bw;
		BinaryWriter binaryW;
		BinaryReader readerB;
		public FileStream fs;
		public FileStream fs_write;
		private int record_length;
		public bool creating = false;
		public bool found = false;
		public bool deleted = false;
		
		/// <summary>
		/// Zero-based slot found by look_for_recycled and used by write_recycle; it is also 0 when
		/// nothing was found, so the boolean result decides.
		/// </summary>
		public int recycledrecno = 0;
		
		public bool reindexing = false;

		/// <summary>
		/// With l true, prepares a new database: sets creating and builds DBMetaData for fname
		/// without reading it; with l false, no field is set.
		/// </summary>
		public DB(string fname, bool l) {
			if ( l ) {
				this.MET_file = fname;
				creating   = true;
				DBM = new DBMetaData(MET_file);
				filename = fname;
				DBM.fs = fs;
			}
		}

		/// <summary>
		/// Opens an existing database: reads the top level and the field list of the metadata,
		/// creates one write and one read valuespec per field with that field's type, and counts
		/// records from the data file size.
		/// </summary>
		public DB( string fname ) {
			this.MET_file = fname;
			DBM = new DBMetaData( MET_file );
			DBM.open_meta_file();
			DBM.Read_TopLevel();
			indexexist		= DBM.indexexist;
			autoopen		= DBM.autoopen;
			indexfldnum		= DBM.get_indexfld();
			HPT_file		= DBM.get_HPT( );
			HPX_file		= DBM.get_HPX( );
			reindexing		= false;
			DBM.set_fields();
			num_fields		= DBM.get_numfields();
			aFieldValues	= new valuespec[num_fields];
			aReadFieldValues = new valuespec[num_fields];
			for ( int countf = 0; countf < num_fields; countf++ ) {
				this.aFieldValues[countf] = new valuespec(DBM.aFieldTypes[countf]);
				this.aReadFieldValues[countf] = new valuespec(DBM.aFieldTypes[countf]);
			}
			set_filename( HPT_file );
			OpenFiles();
			record_length	= DBM.get_record_length();
			// Integer division counts only whole records: with record_length 40 and a header
			// length of 8, a 500-byte file gives 500 / 48 = 10 records, and the 20 trailing bytes
			// are ignored.
			num_records     = ( fs.Length / (record_length + this.DBM.rec_header_length) );
			CloseFiles();
			if ( autoopen ) {
				idxobject = new idx( HPX_file );
			}
		}

		/// <summary>
		/// Opens a new stream on filename; OpenOrCreate makes an empty file if none exists, and
		/// ReadWrite sharing lets other streams stay open on the same file.
		/// </summary>
		public void OpenFiles () {
			this.fs  = new FileStream( filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite );
		}
		
		public void CloseFiles () {
			Debug.WriteLine( "In close for " + filename );
			fs.Close();
		}

		public void set_filename( string pFilename ) {
			this.filename = pFilename;
		}
		
		// the index object of idx, opened on first use when the .met does not open it at start
		private void open_idxobject( ) {
			if ( this.idxobject == null ) {
				this.idxobject = new idx( this.HPX_file );
			}
		}

		public void OpenIndex( ) {
			// Existence is checked before the stream is opened, because OpenOrCreate would create
			// the file and make every later check true.
			bool exists = System.IO.File.Exists( this.HPX_file );
			Stream ndxStream  = new FileStream( this.HPX_file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite );
			if (exists == true) {
				this.IndexTree = BplusTreeLong.SetupFromExistingStream(ndxStream);
			}
			else {
				// A new index file is initialized with these two values; an existing one is set up
				// from what it already holds.
				int recordsOrPages = 10;
				int blockSize = 6;  // Includes the size of the 4 bytes required for each child or data pointer.
				this.IndexTree = BplusTreeLong.InitializeInStream(ndxStream, recordsOrPages, blockSize);
			}
		}

		/// <summary>
		/// Overwrites one field of record recno in place and leaves the others alone; the offset is
		/// the record start plus the header length plus the field offset, e.g. recno 3,
		/// record_length 40, header length 8 and field offset 10 give 2 * 48 + 8 + 10 = 114.
		/// </summary>
		public void QuickWrite( double dd, int fldnum) {
			OpenFiles();
			binaryW = new BinaryWriter(fs);
			fs.Position = (recno-1) * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
			binaryW.Write(dd);
			binaryW.Flush();
		}
		
		public void QuickWrite( DateTime dtenow, int fldnum) {
			OpenFiles();
			binaryW = new BinaryWriter(fs);
			fs.Position = (recno-1) * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
			// Stored as ticks in 8 bytes, the same form write_file writes and read_file turns back
			// into a DateTime.
			long l = dtenow.Ticks;
			binaryW.Write(l);
			binaryW.Flush();
		}

    public void QuickWrite( bool logical, int fldnum) {
			OpenFiles();
			binaryW = new BinaryWriter(fs);
			fs.Position = (recno-1) * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
			binaryW.Write(logical);
			binaryW.Flush();
		}
		
		/// <summary>
		/// Writes the string's encoded bytes from the start of the field with no padding or cut, so
		/// a shorter value leaves the tail of the old field in place.
		/// </summary>
		public void QuickWrite( string writethis, int fldnum) {
			OpenFiles();
			bw = new StreamWriter(fs);
			fs.Position = (recno-1) * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
			bw.Write(writethis);
			bw.Flush();
		}
		
		/// <summary>
		/// Linear scan of all records that returns the return field of the first match as
		/// lengthtoreturn characters, or the text Not Found when no record matches.
		/// </summary>
		public string QuickLookUp( int fldnum, int fldreturn, string tomatch, int lengthtoreturn ) {
			OpenFiles();
			StreamReader sr = new StreamReader(fs);
			// Only tomatch.Length characters of the field are read, so the test is a prefix match:
			// tomatch AB matches a stored ABC.
			int l = tomatch.Length;
			for( int countr = 0; countr < this.num_records; countr++ ) {
				fs.Position = countr * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
				StringBuilder sb = new StringBuilder();
				// The stream position was moved under the reader, so its buffered characters must
				// be dropped or the next read would return stale data.
				sr.DiscardBufferedData();
				char[] cb = new char[l];
				sr.ReadBlock(cb, 0, l);
				sb.Append(cb);
				string s = sb.ToString();
				if (s == tomatch) {
					fs.Position = countr * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldreturn]);
					sr.DiscardBufferedData();
					sb = new StringBuilder();
					cb = new char[lengthtoreturn];
					sr.ReadBlock(cb, 0, lengthtoreturn);
					sb.Append(cb);
					string sReturn = sb.ToString();
					return sReturn ;
				}
			}
			return "Not Found" ;
		}

		/// <summary>
		/// Runs the same scan as QuickLookUp and returns the same result.
		/// </summary>
		public string TwoFieldQuickLookUp( int fldnum, int fldreturn, string tomatch, int lengthtoreturn ) {
			OpenFiles();
			StreamReader sr = new StreamReader(fs);
			int l = tomatch.Length;
			for( int countr = 0; countr < this.num_records; countr++ ) {
				fs.Position = countr * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldnum]);
				StringBuilder sb = new StringBuilder();
				sr.DiscardBufferedData();
				char[] cb = new char[l];
				sr.ReadBlock(cb, 0, l);
				sb.Append(cb);
				string s = sb.ToString();
				if (s == tomatch) {
					fs.Position = countr * (record_length + this.DBM.rec_header_length) + (this.DBM.rec_header_length + this.DBM.aOffset[fldreturn]);
					sr.DiscardBufferedData();
					sb = new StringBuilder();
					cb = new char[lengthtoreturn];
					sr.ReadBlock(cb, 0, lengthtoreturn);
					sb.Append(cb);
					string sReturn = sb.ToString();
					return sReturn ;
				}
			}
			return "Not Found" ;
		}
		//prior to any write, fields by name using the following functions
		public void set_string( string pStringtoWrite ) {
			this.stringtowrite = pStringtoWrite;
		}
		/// <summary>
		/// Looks the field up by name in the metadata and stores the value in the write buffer;
		/// nothing reaches the file until a write method runs.
		/// </summary>
		public void set_fieldval( string pCField, string pcVal ) {
			int pos = this.DBM.get_fieldname_position( pCField );
			aFieldValues[pos].setValue(pcVal);
		}
		
		/// <summary>
		/// Returns a value from the read buffer, so it reflects the last record read, not values
		/// staged with set_fieldval.
		/// </summary>
		public string get_fieldval( string pCField ) {
			int pos = this.DBM.get_fieldname_position( pCField );
			return aReadFieldValues[pos].getString();
		}

		/// <summary>
		/// With no records yet it appends the first one; otherwise it overwrites zero-based slot 0,
		/// the first record, with the staged values.
		/// </summary>
		public void write_control_file( ) {
			if ( num_records == 0 ) {
				this.write_file();
			}
			else {
				this.write_edited_file(0);
			}
		}
		
		/// <summary>
		/// Appends the staged values as a new record at the end of the file at filename, then
		/// counts it and, when the database is indexed, adds its key to the index.
		/// </summary>
		public void write_file( ) {
			OpenFiles();
			bw = new StreamWriter(fs);
			binaryW = new BinaryWriter(fs);

			fs.Seek(0, SeekOrigin.End);
			string sFldval;
			StringBuilder sb;
			sb = new StringBuilder ();
			sb.Insert(0, "00000000");
			sb.Insert(0, stringtowrite);
			sb.Length = 25;
			long l = this.num_fields;
			bw.Write("00000000");     //add padding for 8 bytes for the deleted flag that can be overwritten later
			bw.Flush();
			for ( int countf = 0; countf < l; countf++) {
				// Both writers share fs and StreamWriter keeps its own buffer, so each character
				// write is flushed at once to keep the bytes in field order.
				switch ( this.DBM.get_fieldtype( countf ) ) {
				case 'C':
					StringBuilder sb1;
					sb1 = new StringBuilder ();
					sFldval = "test";
					sb1.Insert(0, this.aFieldValues[countf].getValue(sFldval));
					// Setting Length pads the value with NUL characters, or cuts it, to the field
					// length in characters.
					sb1.Length = this.DBM.get_length(countf);
					
					string pFld;
					pFld = sb1.ToString();
					byte[] arrByte ;
					arrByte = Encoding.UTF8.GetBytes(pFld);
					// When UTF-8 needs more bytes than there are characters, that many characters
					// are dropped from the end and NULs are added until the byte count equals the
					// field length; e.g. length 5 and Müll: Müll plus one NUL is 6 bytes, one
					// character goes, and Müll alone is 5 bytes, so no NUL is added.
					if ( arrByte.Length > pFld.Length ) {
						//accounting for utf8
						int removechars = arrByte.Length - pFld.Length;
						sb1.Remove(sb1.Length - removechars, removechars);
						sb1.Append( (char)0, this.DBM.get_length(countf) - Encoding.UTF8.GetByteCount( sb1.ToString() ) );
					}

					bw.Write(sb1.ToString());
					bw.Flush();
					break;
				// Numbers take 8 bytes, logicals 1, integers 4 and dates 8 as ticks, matching the
				// widths read_file advances by.
				case 'N':
					double valNumber;
					valNumber = 0.0;
					binaryW.Write(this.aFieldValues[countf].getValue(valNumber));
					binaryW.Flush();
					break;
				case 'L':
					bool valLogical;
					valLogical = true;
					binaryW.Write(this.aFieldValues[countf].getValue(valLogical));
					binaryW.Flush();
					break;
				case 'I':
					int valInteger;
					valInteger = 123;
					binaryW.Write(this.aFieldValues[countf].getValue(valInteger));
					binaryW.Flush();
					break;
				case 'D':
					long lngnow;
					DateTime dtenow;
					dtenow = DateTime.Now;
					dtenow = this.aFieldValues[countf].getValue(dtenow);
					lngnow = dtenow.Ticks;
					binaryW.Write(lngnow);
					break;
				// A blob field is written as exactly its declared length in bytes, with the bit
				// values copied into the start of a zeroed array.
				case 'B':
					int lenblob;
					lenblob = this.DBM.get_length(countf);
					byte[] arrBlobByte = new byte[lenblob];

					BitArray bits = new BitArray(8, false);

					BitArray bitsValB = this.aFieldValues[countf].getValue(bits);
					bitsValB.CopyTo( arrBlobByte, 0 );
					binaryW.Write( arrBlobByte );
					binaryW.Flush();
					break;
				// Memo fields write nothing, and read_file skips them too.
				case 'M':
					break;
				}
			}
			bw.Flush();
			// The new record's one-based number equals the updated count, which is the number the
			// index stores for it.
			num_records++;
			if ( indexexist == true ) {
				this.recno = num_records;
				sFldval = this.aFieldValues[this.indexfldnum].getString();
				this.open_idxobject();
				this.idxobject.append( sFldval, this.recno );
			}
			this.CloseFiles();
		}
		
		/// <summary>
		/// Sets the first header character to D, which read_file reports through the deleted flag;
		/// the record stays in the file. The argument is a zero-based slot, so a record read as
		/// recno n is marked with n - 1.
		/// </summary>
		public void delete( int recnumber ) {
			//actually marks it for delete only
			mark_header( recnumber, 0, "D" );
		}
		
		/// <summary>
		/// Marks a slot with R so that look_for_recycled can hand it to write_recycle for reuse.
		/// </summary>
		public void recycle( int recnumber ) {
			mark_header( recnumber, 0, "R" );
		}
		
		private void mark_header( int recnumber, int pos, string x ) {
			this.OpenFiles();
			this.bw = new StreamWriter(fs);
			// The offset is the slot times the record stride plus pos, so slot 0 is the first
			// record.
			this.fs.Position = (recnumber) * (record_length + this.DBM.rec_header_length ) + pos;
			this.fs.Flush();
			this.bw.Write(x);
			this.bw.Flush();
			this.CloseFiles();		
		}

		/// <summary>
		/// Overwrites zero-based slot recnumber with the staged values, using the same encoding as
		/// write_file and resetting the header to zeros, which clears any D or R mark; num_records
		/// does not change.
		/// </summary>
		public void write_edited_file( int recnumber ) {
			OpenFiles();
			bw = new StreamWriter(fs);
			binaryW = new BinaryWriter(fs);
		
			fs.Position = (recnumber) * ( record_length + this.DBM.rec_header_length );
			fs.Flush();
			string sFldval;
			StringBuilder sb;
			sb = new StringBuilder ();
			sb.Insert(0, "00000000");
			sb.Insert(0, stringtowrite);
			sb.Length = 25;
			long l = this.num_fields;
			bw.Write("00000000");     //add padding for 8 bytes for the deleted flag that can be overwritten later
			bw.Flush();
			for ( int countf = 0; countf < l; countf++) {
				switch ( this.DBM.get_fieldtype( countf ) ) {
				case 'C':
					StringBuilder sb1;
					sb1 = new StringBuilder ();
					sFldval = "test";
					sb1.Insert(0, this.aFieldValues[countf].getValue(sFldval));
					sb1.Length = this.DBM.get_length(countf);
					
					string pFld;
					pFld = sb1.ToString();
					byte[] arrByte ;
					arrByte = Encoding.UTF8.GetBytes(pFld);
					if ( arrByte.Length > pFld.Length ) {
						//accounting for utf8
						int removechars = arrByte.Length - pFld.Length;
						sb1.Remove(sb1.Length - removechars, removechars);
						sb1.Append( (char)0, this.DBM.get_length(countf) - Encoding.UTF8.GetByteCount( sb1.ToString() ) );
					}

					bw.Write(sb1.ToString());
					bw.Flush();
					break;
				case 'N':
					double valNumber;
					valNumber = 0.0;
					binaryW.Write(this.aFieldValues[countf].getValue(valNumber));
					binaryW.Flush();
					break;
				case 'L':
					bool valLogical;
					valLogical = true;
					binaryW.Write(this.aFieldValues[countf].getValue(valLogical));
					binaryW.Flush();
					break;
				case 'I':
					int valInteger;
					valInteger = 123;
					binaryW.Write(this.aFieldValues[countf].getValue(valInteger));
					binaryW.Flush();
					break;
				case 'D':
					long lngnow;
					DateTime dtenow;
					dtenow = DateTime.Now;
					dtenow = this.aFieldValues[countf].getValue(dtenow);
					lngnow = dtenow.Ticks;
					binaryW.Write(lngnow);
					break;
				case 'B':
					int lenblob;
					lenblob = this.DBM.get_length(countf);
					byte[] arrBlobByte = new byte[lenblob];
					BitArray bits = new BitArray(8, false);
					BitArray bitsValB = this.aFieldValues[countf].getValue(bits);
					bitsValB.CopyTo( arrBlobByte, 0 );
					binaryW.Write( arrBlobByte );
					binaryW.Flush();
					break;
				case 'M':
					break;
				}
			}
			bw.Flush();
			if ( indexexist == true ) {	
				// Converts the zero-based slot to the one-based number the index uses.
				this.recno = recnumber + 1;
				sFldval = this.aFieldValues[this.indexfldnum].getString();
				this.open_idxobject();
				this.idxobject.append( sFldval, this.recno );
			}		
			this.CloseFiles();
		}
		
		/// <summary>
		/// Reuses the first slot marked R if there is one, otherwise appends; overwriting the slot
		/// also clears its R mark.
		/// </summary>
		public void write_recycle () {
			if ( this.look_for_recycled() == true ) {
				this.write_edited_file(this.recycledrecno);
			}
			else {
				this.write_file();
			}
		}
		
		/// <summary>
		/// Scans the first header character of each slot from 0 and stops at the first R, storing
		/// its slot in recycledrecno.
		/// </summary>
		public bool look_for_recycled ()	{
			this.OpenFiles();
			StreamReader sr = new StreamReader(fs);
			string sHead;
			//read through all records and check for recyclable ones
			for ( long countr = 0; countr <= this.num_records; countr++ ) {
				fs.Position = (countr) * (record_length + this.DBM.rec_header_length );
				sr.DiscardBufferedData();
				StringBuilder sb = new StringBuilder ();
				char[] cb = new char[1];
				sr.ReadBlock(cb, 0, 1);
				sb.Append(cb);
				sHead = sb.ToString();
				if ( sHead == "R" ) {
					this.recycledrecno = (int)countr;
					return true;
				}
			}
			this.recycledrecno = 0;
			return false;
		}

		/// <summary>
		/// Rebuilds the data file without the records whose field fld_name holds value, then
		/// rebuilds the index, since record numbers shift.
		/// </summary>
		public void pack( string fld_name, string value) {
			//accomplished by writing any not to be deleted records to a temp file, then copying
			//  new file over old file
			string tempfile = Path.GetTempFileName();
			Debug.WriteLine( tempfile );
			this.set_record_position(1);
			string toCheck = "xx";
			int fldpos = this.DBM.get_fieldname_position( fld_name );
			int countr = 1;			//counter for temp file - will be 1 to include rec 1;
			// The count is taken first because write_file raises num_records for every record
			// copied to the temporary file.
			long records_to_pack = this.num_records;
			for ( long countrw = 0; countrw < records_to_pack; countrw++ ) {
				Debug.WriteLine( Convert.ToString(countr));
				this.set_record_position(countr);
				// read_file and write_file both open filename, so the path is switched to the data
				// file before every read and to the temporary file before every write.
				this.set_filename( this.HPT_file );
				read_file();
				toCheck = this.aReadFieldValues[fldpos].getValue(toCheck);
				if ( toCheck == value ) {
					//record is to be deleted in the reorg, not written
				}
				else {
					// The record just read becomes the write buffer that write_file appends to the
					// temporary file.
					this.aReadFieldValues.CopyTo(this.aFieldValues, 0);
Debug.WriteLine( Convert.ToString(countr) + " second time");
					this.set_filename( tempfile );
					write_file();
				}
				countr++;
			}
			//copy over the file
			Debug.WriteLine( "HPT File Name:" + HPT_file );
			CloseFiles( );
			File.Delete( HPT_file );
			File.Copy( tempfile, HPT_file );
			this.set_filename( HPT_file );
			// The count is recomputed from the new file's length, replacing the increments
			// write_file made during the copy.
			this.num_records = new FileInfo( HPT_file ).Length / (record_length + this.DBM.rec_header_length);
			if ( indexexist == true ) {
				this.reindex();
			}
		}
		
		/// <summary>
		/// Starts a prefix walk through the index: it finds the key, reads its record and sets
		/// loopcont, which is false when the index returns a negative record number.
		/// </summary>
		public void loop_for_key ( string lookfor ) {
			long reccnt;
			this.open_idxobject();
			this.loop_currentkey = lookfor;
			this.loop_basekey = lookfor;
			reccnt		 = this.idxobject.get_key( lookfor );

			this.loopfor_length 	= lookfor.Length;
			if ( reccnt < 0 ) {
				this.loopcont = false;
			}
			else {
				this.recno	 = reccnt;
				read_file();
				this.loopcont = true;
			}
		}

		public bool loop_continue ( ) {
			return this.loopcont;
		}
		
		/// <summary>
		/// Moves to the key after the current one and continues only while that key starts with the
		/// base key; e.g. after loop_for_key on AB with later keys ABC, ABD and AC, it reads ABC
		/// and ABD and stops at AC.
		/// </summary>
		public void loop_for_next_record ( ) {
			string nextkey = this.idxobject.GetNextKey( this.loop_currentkey );
			this.loop_currentkey = nextkey;
			if ( nextkey != null && nextkey.Length >= this.loopfor_length && nextkey.Substring( 0, this.loopfor_length ) == this.loop_basekey ) {
				long reccnt    = this.idxobject.get_key( nextkey );
				this.recno     = reccnt;
				read_file();
				this.loopcont = true;
			}
			else {
				this.loopcont = false;
			}
		}
		
		/// <summary>
		/// Clears the loop state so loop_continue reports false; the current and base keys are kept
		/// until the next loop_for_key.
		/// </summary>
		public void loop_for_key_close() {
			this.loopfor         = "";
			this.loopcont        = false;
			this.loopfor_length  = 0;
		}

		/// <summary>
		/// Deletes the index file and builds a new one by reading every record from 1 to
		/// num_records and appending its index field, as a string, with its one-based number, then
		/// commits.
		/// </summary>
		public void reindex ( ) {
			this.reindexing = true;
			if ( File.Exists(HPX_file) ) {
				File.Delete(HPX_file);
			}
			this.idxobject = new idx( this.HPX_file );

			this.set_record_position(1);
			int indfld = this.indexfldnum;
			for ( int countr = 1; countr <= this.num_records; countr++ ) {
				this.set_record_position(countr);
				this.read_file();
				string vtype = "string";
				this.idxobject.append( this.aReadFieldValues[indfld].getValue( vtype ) , countr);
			}
			this.idxobject.Commit();
			this.reindexing = false;
		}

		/// <summary>
		/// Collects FldName from up to NumToReturn records in index key order by walking the tree
		/// from its first key.
		/// </summary>
		public System.Array Fill_Array( string Type, string FldVal, int NumToReturn, string FldName ) {
			string[] arrReturn;
			long[] arrRecno = new long[NumToReturn];
			string[] currkey = new string[NumToReturn];
			arrReturn = new string[NumToReturn];
			this.open_idxobject();
			
			// Once NextKey returns null, every later key stays null, its record number stays 0 and
			// it is skipped; e.g. NumToReturn 3 with two keys gives two values and a null.
			currkey[0] = this.idxobject.IndexTree.FirstKey();
			for (int i = 1; i < NumToReturn; i++){
				if ( currkey[i - 1] != null ) {
					currkey[i] = this.idxobject.IndexTree.NextKey( currkey[i - 1] );
				}
			}
			for (int i = 0; i < NumToReturn; i++){
				if ( currkey[i] != null ) {
						arrRecno[i]  = this.idxobject.IndexTree[currkey[i]];
				}
			}

			for (int i = 0; i < NumToReturn; i++){
				if ( arrRecno[i] > 0) {
					this.set_record_position(arrRecno[i]);
					this.read_file();
					arrReturn[i] = this.get_fieldval( FldName );
				}
			}
			return arrReturn;
		}

		/// <summary>
		/// Clamps only at the top: with 10 records, 15 becomes 10, while values below 1 are kept as
		/// given.
		/// </summary>
		public void set_record_position( int n) {
			if ( n > this.num_records ) {
				recno = this.num_records;
			}
			else {
				recno = n;
			}
		}
		
		public void set_record_position(long n) {
			if ( n > this.num_records ) {
				recno = this.num_records;
			}
			else {
				recno = n;
			}
		}
		
		/// <summary>
		/// Moves forward by n and stops at the last record.
		/// </summary>
		public void skip(int n) {
			if ( this.recno + n > this.num_records ) {
				this.recno = this.num_records;
			}
			else {
				this.recno += n;
			}
		}
		
		/// <summary>
		/// Exact key lookup: a record number above 0 sets found and reads that record; otherwise
		/// found is false and recno is unchanged.
		/// </summary>
		public void seek( string val ) {
			this.open_idxobject();
			long key   = this.idxobject.get_key( val );
			if ( key > 0) {
				this.found = true;
				this.recno = key;
				read_file();
			}
			else {
				this.found = false;
			}
		}
		
		/// <summary>
		/// Reads record recno into the read buffer field by field. Byte positions are kept in
		/// prev_pos, because the StreamReader counts characters and reads ahead, so its position
		/// cannot show where the next field starts.
		/// </summary>
		public void read_file( ) {
			OpenFiles();
			StreamReader sr = new StreamReader(fs);
			this.readerB = new BinaryReader(fs);

			fs.Position = (recno - 1) * ( record_length + this.DBM.rec_header_length );
			// PeekChar reads the first header character without moving the stream, so a D marks
			// the record as deleted.
			this.deleted = ( readerB.PeekChar() == 'D' );

			fs.Position = fs.Position + DBM.rec_header_length;
			long prev_pos, num_len;
			prev_pos = fs.Position;
			num_len = this.num_fields;
          // Running sum of the character and blob lengths read so far.
          int fldsum = 0;
			for ( int countr = 0; countr < num_len; countr++) {
				switch ( this.DBM.get_fieldtype( countr ) ) {
				case 'C':
					StringBuilder sb;
					sb = new StringBuilder ();
					fs.Position = prev_pos;
					int len;
					len = this.DBM.get_length(countr);
					fldsum += len;
					// The field is read as len characters, which can cover more than len bytes
					// when it holds multibyte characters.
					sr.DiscardBufferedData();
					char[] cb1 = new char[len];
					sr.ReadBlock(cb1, 0, len);
					sb.Append(cb1);
					sb.Length = this.DBM.get_length(countr);
					
					string pFld;
					pFld = sb.ToString();
					byte[] arrByte ;
					arrByte = Encoding.UTF8.GetBytes(pFld);
					int removechars		= 0;
					int thischeck		= 0;
					// Mirrors the write side by taking the surplus of UTF-8 bytes over characters
					// off the end; e.g. a 5-byte field holding Müll is read as Müll plus one
					// character of the next field, and when that byte is ASCII this gives 6 bytes
					// for 5 characters, so one character goes.
					if ( arrByte.Length != pFld.Length ) {
						//accounting for utf8
						if (countr < 1) {
							thischeck = 2;				
						}
						removechars = arrByte.Length - pFld.Length;
						//chars like umlauts throw off the length calculation,
						//so this takes the number of extra chars out of the string
						sb.Remove(sb.Length - removechars, removechars);
					}
				
					string harv = sb.ToString();
					char trimmer = (char)0;   //ascii zero value
					// Removes the NUL padding added on write.
					string trimmed = harv.TrimEnd( trimmer );
					this.aReadFieldValues[countr].setValue( trimmed );
					// The field occupies len bytes on disk in every case, so prev_pos moves by
					// len; for the first field fldsum equals len, so that branch moves it by the
					// same amount.
					if(removechars > 0) {
						if (thischeck > 0 ) {
							prev_pos += fldsum;
							sr.DiscardBufferedData();
							sr.BaseStream.Seek(prev_pos, SeekOrigin.Begin);
						}
						else {
							prev_pos += len;
						}
					}
					else {
						prev_pos += len;
						fs.Position = prev_pos;
						
					}
					break;
				case 'I':
					fs.Position = prev_pos;
					int harv_i = readerB.ReadInt32();
					this.aReadFieldValues[countr].setValue( harv_i );
					prev_pos += 4;
					break;
				case 'N':
					fs.Position = prev_pos;
					double harv_d = readerB.ReadDouble();
					this.aReadFieldValues[countr].setValue( harv_d );
					prev_pos += 8;
					break;
				case 'D':
					fs.Position = prev_pos;
					long lng_d = readerB.ReadInt64();
					DateTime hrv_d = new DateTime(lng_d);
					this.aReadFieldValues[countr].setValue( hrv_d );
					prev_pos += 8;
					break;
				case 'L':
					fs.Position = prev_pos;
					bool boolRead = readerB.ReadBoolean();

					this.aReadFieldValues[countr].setValue( boolRead );
					prev_pos++;
					break;
				case 'B':
					fs.Position = prev_pos;

					int lenblob;
					lenblob = this.DBM.get_length(countr);
					byte[] readBlobByte = new byte[lenblob];
					fldsum += lenblob;
					readBlobByte = readerB.ReadBytes( lenblob );

					this.aReadFieldValues[countr].setValue( readBlobByte );
					prev_pos += lenblob;
					break;
				case 'M':
					//not supported
					break;
				}
			}
			CloseFiles();
		}
	}
	/// <summary>
	/// Description of one field in the metadata file: name, type, length, whether empty is allowed,
	/// default text and column header.
	/// </summary>
	public class FieldSpec
	{
		char FieldType;
		short FieldLength;
		string FieldName;

		//optional
		char EmptyAllowed;
		string Defaultstr;
		string ColumnHeader;

		public FieldSpec( )
		{
		}
		public void set_fldtype( char fldtype ) {
			this.FieldType = fldtype;
		}
		public void set_cheader( string pHead ) {
			this.ColumnHeader = pHead;
		}
		public void set_empty_allowed( char allowed ) {
			this.EmptyAllowed = allowed;
		}

		public void set_defaultstr( string def ) {
			this.Defaultstr = def;
		}
		public void set_name( string pName ) {
			this.FieldName = pName;
		}
		public void set_length( short pLength ) {
			this.FieldLength = pLength;
		}
		public string get_cheader() {
			return this.ColumnHeader;
		}
		public string get_name() {
			return this.FieldName;
		}
		public int get_length() {
			return this.FieldLength;
		}
		public char get_field_type() {
			return this.FieldType;
		}
		/// <summary>
		/// Reads the entry in the order write_to_meta writes it, then skips the 15 bytes after it,
		/// so both sides stay aligned on the same entry size.
		/// </summary>
		public void load_from_meta( BinaryReader br, FileStream fs ) {
			this.FieldName = br.ReadString();
			this.FieldType = br.ReadChar();
			// The stored length is read to move past it, then replaced by 8, the byte width of the
			// ticks value a date field holds.
			if ( this.FieldType.ToString() == "D" ) {
				this.FieldLength = br.ReadInt16();
//returns garbage for Date field, so setting it to proper length
				this.FieldLength = 8;
			}
			else {
				this.FieldLength = br.ReadInt16();
			}
			this.EmptyAllowed = br.ReadChar();
			this.Defaultstr = br.ReadString();
			this.ColumnHeader = br.ReadString();
			long s = 15;
			fs.Position = fs.Position + s;
		}
		/// <summary>
		/// Writes the entry with BinaryWriter, strings length-prefixed, then moves the stream 15
		/// bytes further, as load_from_meta expects.
		/// </summary>
		public void write_to_meta( BinaryWriter bw, FileStream fs ) {
			bw.Write(this.FieldName);
			bw.Write(this.FieldType);
			bw.Write(this.FieldLength);
			bw.Write(this.EmptyAllowed);
			bw.Write(this.Defaultstr);
			bw.Write(this.ColumnHeader);
			long s = 15;
			fs.Position = fs.Position + s;
		}
	}
}
