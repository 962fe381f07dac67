/*
 * Reads and writes a fixed-offset binary meta file that describes one table: its data and index
 * file names, its field definitions and optional scatter fields. Byte 200 holds the scatter flag,
 * 201 the scatter count and field numbers, 300 the scatter control texts, 800 the data file name,
 * 881 and 883 the index flags, 900 the index file name, 1025 the field count, 1029 the record
 * length and 1061 onward the field specs. A reader calls open_meta_file, then Read_TopLevel, then
 * set_fields, because set_fields uses the scatter flag that Read_TopLevel loads. put_fields opens
 * the file itself and leaves fs open until close_meta_file.
 */
using System;
using System.Text;
using SimpleFile;
using System.IO;

namespace SimpleFile
{
   public class DBMetaData
   {
      
      /// <summary>
      /// Written at byte 800 by put_fields, so it must be set before put_fields is called.
      /// </summary>
      public string FileNametoWrite;
      /// <summary>
      /// "Empty" is the sentinel that makes put_fields skip the whole index section at 881 to 900.
      /// </summary>
      public string IndexFileNametoWrite;
      int record_length;
      string FileGroup, MetaFile;
      // field specific info
      int FieldLength, numfields;
      string FieldName;

      public System.IO.FileStream fs;

      public FieldSpec[] fspec;
      /// <summary>
      /// Set to 8 by the constructor and not changed elsewhere in this class.
      /// </summary>
      public int rec_header_length;      // how long is the record header
      long num_records;
      /// <summary>
      /// Needs fs to be open already; the BinaryReader is not closed here, so fs stays usable for
      /// set_fields.
      /// </summary>
      public void Read_TopLevel()
      {
         // read the db file name.
         System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
         fs.Position = 200;
         // Must run before set_fields, which reads the scatter table only when this flag is true.
         lScatter = br.ReadBoolean();

         fs.Position = 800;
         // ReadString expects the length-prefixed string that BinaryWriter.Write(string) stores,
         // as put_fields and change_new_header write it.
         HPT_file = br.ReadString();

         fs.Position = 881;
         indexexist = br.ReadBoolean();
         fs.Position = 883;
         autoopen = br.ReadBoolean();
         // Reads the Int16 that directly follows the autoopen byte at 883.
         indexfldnum = br.ReadInt16();

         fs.Position = 900;
         HPX_file = br.ReadString();

         System.IO.BinaryReader brb = new System.IO.BinaryReader(fs);
         byte[] ba = new byte[32];
         fs.Position = 96;
         for (int x = 0; x < 32; x++)
         {
            ba[x] = brb.ReadByte();
         }
      }
      string HPT_file, HPX_file;
      public bool autoopen;
      public bool indexexist;
      public int indexfldnum;
      public string[] aFieldNames;
      public string[] aColumnHeaders;
      public char[] aFieldTypes;
      public bool lScatter;
      public int[] aScatterFldNums;
      public string[] aScatterFldNames;
      public int ScatterFldNum;
      public int[] aOffset;

      public int get_indexfld()
      {
         return indexfldnum;
      }

      /// <summary>
      /// pGroupName is used directly as the meta file path that open_meta_file opens.
      /// </summary>
      public DBMetaData(string pGroupName)
      {
         FileGroup = pGroupName;
         rec_header_length = 8;
         MetaFile = pGroupName;

         IndexFileNametoWrite = "Empty";
      }

      public int get_record_length()
      {

         return record_length;
      }

      /// <summary>
      /// Linear scan over the loaded field specs; returns the index of the first name that matches
      /// exactly (case-sensitive), or -1 when none matches or no fields are loaded.
      /// </summary>
      public int get_fieldname_position(string pcFieldName)
      {
         // only for meta data files!
         // what number is the fieldname in ??
         for (int x = 0; x < numfields; x++)
         {
            if (fspec[x].get_name() == pcFieldName)
            {
               return x;
            }

         }
         return -1;


      }

      public void set_name(string pName)
      {
         FieldName = pName;
      }
      public void open_meta_file()
      {
         // OpenOrCreate means a missing meta file becomes an empty new file instead of throwing,
         // and ReadWrite sharing lets other streams open the same file.
         fs = new System.IO.FileStream(MetaFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
      }
      public void close_meta_file()
      {
         fs.Close();
      }
      /// <summary>
      /// Loads the field count, record length and each field spec, and builds parallel arrays
      /// indexed by field number for names, headers, types and byte offsets.
      /// </summary>
      public void set_fields()
      {
         System.IO.BinaryReader br;
         br = new System.IO.BinaryReader(fs);

         // start at pos 1025 for num fields
         fs.Position = 1025;

         numfields = br.ReadInt32();

         // length of records
         fs.Position = 1029;
         record_length = br.ReadInt32();

         fspec = new FieldSpec[numfields];
         // go to starting pos for 1st field
         fs.Position = 1061;
         aOffset = new int[numfields];
         aFieldNames = new string[numfields];
         aColumnHeaders = new string[numfields];
         aFieldTypes = new char[numfields];
         int attrpos = 0;
         for (int x = 0; x < numfields; x++)
         {
            fspec[x] = new FieldSpec();
            // Each spec reads its own bytes and leaves the stream positioned at the next spec, so
            // the order of fields in the file sets the field numbers.
            fspec[x].load_from_meta(br, fs);
            aFieldNames[x] = fspec[x].get_name();
            aColumnHeaders[x] = fspec[x].get_cheader();
            aFieldTypes[x] = fspec[x].get_field_type();

            // calculate the offset
            aOffset[x] = attrpos;
            // Fixed-size types take a set width and other types take their declared length; for
            // example C(10), I, D gives offsets 0, 10 and 14 and a total width of 22.
            switch (aFieldTypes[x])
            {
               case 'D': attrpos = attrpos + 8; break;
               case 'I': attrpos = attrpos + 4; break;
               case 'L': attrpos = attrpos + 1; break;
               case 'N': attrpos = attrpos + 8; break;
               default: attrpos = attrpos + fspec[x].get_length(); break;

            }

         }

           // The scatter section is read only when Read_TopLevel has already set lScatter;
           // otherwise the scatter arrays stay null.
           if(lScatter)
           {
               fs.Position = 201;
               // The count at 201 is followed directly by that many Int32 field numbers.
               ScatterFldNum = br.ReadInt32();
               aScatterFldNums = new int[ScatterFldNum];
               aScatterFldNames = new string[ScatterFldNum];

               for(int x = 0;x < ScatterFldNum;x++)
               {
                   aScatterFldNums[x] = br.ReadInt32();

               }
               fs.Position = 300;
               for(int x = 0;x < ScatterFldNum;x++)
               {
                   // Control texts are stored as length-prefixed strings one after another from
                   // byte 300.
                   aScatterFldNames[x] = br.ReadString();

               }


           }
      }

      /// <summary>
      /// Writes the full meta file from parallel arrays indexed by field number and marks which
      /// fields are scatter fields. Every array must hold at least numflds entries. The field specs
      /// start at 1061 and the scatter texts start at 300, so they occupy separate parts of the
      /// file.
      /// </summary>
      public void put_fields(string[] fldname, char[] fldtype, System.Int16[] ifldlen,
          string[] cHeader, int RecLen,
          int numflds, char[] EmptyAllowed, System.String[] Defaultstring, bool[] bScatter,
          string[] cControlText)
      {
         open_meta_file();
         BinaryWriter sw = new System.IO.BinaryWriter(fs);
         fs.Position = 800;
         sw.Write(FileNametoWrite);
         if (IndexFileNametoWrite != "Empty")
         {
            fs.Position = 881;
            sw.Write(true);

            fs.Position = 883;
            sw.Write(true);

            // Writes indexfldnum directly after the autoexpand flag, in the slot Read_TopLevel
            // reads after byte 883.
            sw.Write(indexfldnum);

            fs.Position = 900;
            sw.Write(IndexFileNametoWrite);
         }
         fs.Position = 1025;
         sw.Write(numflds);
         int numberoffields = numflds;
         numfields = numflds;
         // length of records
         fs.Position = 1029;
         sw.Write(RecLen);

         fspec = new FieldSpec[numberoffields];
         // go to starting pos for 1st field
         fs.Position = 1061;
         aFieldNames = new string[numberoffields];
         aColumnHeaders = new string[numberoffields];
         aFieldTypes = new char[numberoffields];

         int numscatter = 0;
         for (int x = 0; x < numberoffields; x++)
         {
            fspec[x] = new FieldSpec();
            fspec[x].set_name(fldname[x]);
            fspec[x].set_fldtype(fldtype[x]);
            fspec[x].set_length(ifldlen[x]);
            fspec[x].set_cheader(cHeader[x]);
            fspec[x].set_empty_allowed(EmptyAllowed[x]);
            fspec[x].set_defaultstr(Defaultstring[x]);

            // Each spec writes itself at the current stream position, so specs are laid out
            // contiguously from 1061.
            fspec[x].write_to_meta(sw, fs);
            if (bScatter[x] == true) { numscatter++; }
         }
         // if true, add scatter v gather stuff.
           fs.Position = 200;
         if (numscatter == 0)
         {
            sw.Write(false);
         }
         // With at least one scatter field, the flag lands at 200, the count at 201 and the field
         // numbers right after, which is the layout set_fields reads back.
         sw.Write(true);
         sw.Write(numscatter);
         for (int x = 0; x < numberoffields; x++)
         {
            if (bScatter[x] == true)
            {
               sw.Write(x);
            }
         }

         fs.Position = 300;
         for (int x = 0; x < numberoffields; x++)
         {
            if (bScatter[x] == true)
            {
               // Only flagged fields write a text, so the texts at 300 follow the same order as
               // the field numbers written above.
               sw.Write(cControlText[x]);
            }
         }
      }

      /// <summary>
      /// Same layout as the overload above but without the scatter section, so bytes 200 to 799 are
      /// not written.
      /// </summary>
      public void put_fields(string[] fldname, char[] fldtype, System.Int16[] ifldlen,
          string[] cHeader, int RecLen,
          int numflds, char[] EmptyAllowed, System.String[] Defaultstring)
      {
         open_meta_file();

         BinaryWriter sw = new System.IO.BinaryWriter(fs);
         fs.Position = 800;
         sw.Write(FileNametoWrite);

         // write the index stuff
         if (IndexFileNametoWrite != "Empty")
         {
            fs.Position = 881;
            sw.Write(true);

            fs.Position = 883;
            sw.Write(true);

            sw.Write(indexfldnum);

            fs.Position = 900;
            sw.Write(IndexFileNametoWrite);
         }

         fs.Position = 1025;
         sw.Write(numflds);
         int numberoffields = numflds;
         numfields = numflds;
         // length of records
         fs.Position = 1029;
         sw.Write(RecLen);

         fspec = new FieldSpec[numberoffields];
         // go to starting pos for 1st field
         fs.Position = 1061;
         aFieldNames = new string[numberoffields];
         aColumnHeaders = new string[numberoffields];
         aFieldTypes = new char[numberoffields];
         for (int x = 0; x < numberoffields; x++)
         {
            fspec[x] = new FieldSpec();
            fspec[x].set_name(fldname[x]);
            fspec[x].set_fldtype(fldtype[x]);
            fspec[x].set_length(ifldlen[x]);
            fspec[x].set_cheader(cHeader[x]);
            fspec[x].set_empty_allowed(EmptyAllowed[x]);
            fspec[x].set_defaultstr(Defaultstring[x]);
            fspec[x].write_to_meta(sw, fs);

         }

      }

      // getters n setters

      public string get_HPT()
      {
         return HPT_file;
      }

      public string get_HPX()
      {
         return HPX_file;
      }


      public string[] get_fieldname_array()
      {
         return aFieldNames;
      }

      public void set_length(int pLength)
      {
         FieldLength = pLength;
      }
      public string get_name()
      {
         return FieldName;
      }

      /// <summary>
      /// Valid only after set_fields or put_fields has filled fspec; x is a zero-based field
      /// number.
      /// </summary>
      public int get_length(int x)
      {
         return fspec[x].get_length();
      }

      public int get_numfields()
      {

         return numfields;
      }
      public char get_fieldtype(int x)
      {
         return fspec[x].get_field_type();
      }
   }
}
