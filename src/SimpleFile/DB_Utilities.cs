/*
 * Exports a table to a tab-separated text file and copies a table's meta and data files under new
 * names. Create_Export walks the records of DBBaseFile from first to last, or from last to first
 * after flip_report_data, and writes one quoted line per record. setfilestocopy must run before
 * openorig, opennew, move_orig_to_new or the header rewrites, because they all use the stored
 * origfile and newfile paths. The header rewrites overwrite the file name slots at bytes 800 and
 * 900 of the new meta file, so a copied table points at its own data and index files.
 */
using System;
using SimpleFile;


namespace SimpleFile
{
   public class DB_utilities
   {
   /// <summary>
   /// Set by openorig or set_rpt_met; Create_Export reads from it.
   /// </summary>
   public  DB DBBaseFile;
      public DB NewDBFile;

      string exporttofile, origfile, newfile;
      bool bFlipFile;
      public DB_utilities()
      {
         this.bFlipFile = false;
      }
      public void flip_report_data()
      {
         bFlipFile = true;
      }
      public void move_orig_to_new()
      {
         // Overwrites newfile if it already exists.
         System.IO.File.Copy(origfile, newfile, true);
      }
      public void openorig()
      {
         DBBaseFile = new DB(origfile);
      }
      public void setexportfile(string expfile)
      {
         exporttofile = expfile;
      }
      public void set_rpt_met(string met_file)
      {
         
         DBBaseFile = new DB(met_file);
      }
      /// <summary>
      /// Needs setexportfile and either openorig or set_rpt_met to have run first. Any existing
      /// export file is deleted, so each call writes a new file.
      /// </summary>
      public void Create_Export()
      {
         System.IO.TextWriter tw;

         if (System.IO.File.Exists(exporttofile))
         {
            System.IO.File.Delete(exporttofile);
         }
         tw = new System.IO.StreamWriter(exporttofile);
         if (bFlipFile)
         {
            DBBaseFile.set_record_position(1);

         }
         else
         {
            DBBaseFile.set_record_position(1);
         }
         int numfields = DBBaseFile.DBM.get_numfields();
         string[] fldnames = DBBaseFile.DBM.get_fieldname_array();


         long numrecords = DBBaseFile.num_records;
         // Throws OverflowException if the record count does not fit in an int.
         int numrecs = Convert.ToInt32(numrecords);
         string xrecord = "";
         // Header line: every field name in quotes, each followed by a tab, so the line ends with
         // a tab.
         for (int x = 0; x < numfields; x++)
         {
            xrecord = xrecord + '"' + fldnames[x]
               + '"' + "\t";
         }

         tw.WriteLine(xrecord);

         for (int recno = 0; recno < numrecs; recno++)
         {
            if (bFlipFile)
            {
               // Record positions are 1-based; with 3 records, the flipped order is 3, 2, 1 and
               // the normal order is 1, 2, 3.
               DBBaseFile.set_record_position(numrecs - recno);
            }
            else
            {
               DBBaseFile.set_record_position(recno + 1);
            }
            DBBaseFile.read_file();
            string xr = "";
            for (int fld = 0; fld < numfields; fld++)
            {
               char c = DBBaseFile.DBM.fspec[fld].get_field_type();
               string type = Convert.ToString(c);
               // After the first field, xr holds at least its two quotes, so a tab is added before
               // every later field but not before the first.
               if (xr.Length > 1)
               {
                  xr = xr + "\t";
               }

               // The getValue overload is chosen by the type of its argument, and the argument's
               // value itself is ignored. A type letter outside C, I, N, D and L adds nothing to
               // the line.
               switch (type)
               {
                  case "C":
                     string s = "temp";
                     s = DBBaseFile.aReadFieldValues[fld].getValue(s);
                     xr = xr + '"' + s + '"';
                     break;
                  case "I":
                     Int32 r = 0;
                     r = DBBaseFile.aReadFieldValues[fld].getValue(r);
                     xr = xr + '"' + r.ToString() + '"';
                     break;
                  case "N":
                     double f = 0.0;
                     f = DBBaseFile.aReadFieldValues[fld].getValue(f);
                     xr = xr + '"' + f.ToString() + '"';
                     break;
                  case "D":
                     DateTime d = DateTime.Now;
                     d = DBBaseFile.aReadFieldValues[fld].getValue(d);
                     // A MinValue date counts as empty and is written as a pair of quotes with
                     // nothing between them.
                     if (d.Equals(DateTime.MinValue))
                     {
                        xr = xr + '"' + '"';
                     }
                     else
                     {
                        xr = xr + '"' + d.ToString("MM/dd/yyyy") + '"';
                     }
                     break;
                  case "L":
                     Boolean y = false;
                     y = DBBaseFile.aReadFieldValues[fld].getValue(y);
                     xr = xr + '"' + y.ToString() + '"';
                     break;
               }
            }

            tw.WriteLine(xr);
            DBBaseFile.skip(1);
            // Lets the window process pending messages during a long export.
            System.Windows.Forms.Application.DoEvents();
         }
         tw.Close();
      }

      public void opennew()
      {
         NewDBFile = new DB(newfile);
      }
      public void setfilestocopy(string orig, string newf)
      {
         origfile = orig;
         newfile = newf;
      }

      public void change_new_header()
      {
         string newfilehtp = newfile;
         // Replace changes every ".met" in the path; for example data.met becomes data.hpt.
         newfilehtp = newfilehtp.Replace(".met", ".hpt");

         System.IO.FileStream fs = new System.IO.FileStream(newfile, System.IO.FileMode.Open);
         System.IO.BinaryWriter brnew = new System.IO.BinaryWriter(fs);
         fs.Position = 800;
         // Overwrites the length-prefixed data file name at 800, where DBMetaData.Read_TopLevel
         // reads it. Closing the writer also closes fs.
         brnew.Write(newfilehtp);
         brnew.Flush();
         brnew.Close();

      }
      public void change_new_header_and_index()
      {
         string newfilehtp = newfile;
         newfilehtp = newfilehtp.Replace(".met", ".hpt");
         string newfilehtpidx = newfile;
         newfilehtpidx = newfilehtpidx.Replace(".met", ".hpx");
         System.IO.FileStream fs = new System.IO.FileStream(newfile, System.IO.FileMode.Open);
         System.IO.BinaryWriter brnew = new System.IO.BinaryWriter(fs);
         fs.Position = 800;
         brnew.Write(newfilehtp);
         fs.Position = 900;
         // The index name at 900 is derived the same way, for example data.met becomes data.hpx.
         brnew.Write(newfilehtpidx);

         brnew.Flush();
         brnew.Close();

      }

      public void  move_data_file(string orig, string dest)
      {
         System.IO.File.Copy(orig, dest,true);
      }

     

   }
}
