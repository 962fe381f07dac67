/*
 * Shows the records of one database file in a grid, with a column per field under a header row,
 * and edits a chosen subset of fields through text boxes below it. After set_filename (and
 * optionally set_rdlname), runit calls refresh_grid, which opens the file, fills the grid, drops
 * deleted records and builds the text boxes once. When the grid's focused row changes, by mouse,
 * keys or the navigation buttons, Scatter copies that row into the boxes and stores its record
 * index in currentrecord. Add and Edit enable the boxes and turn the add button into a save
 * button; pressing it again writes through Gather_Append or Gather.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SourceGrid3;
using SourceGrid3.Cells;
using SourceGrid3.Cells.Views;
using SourceGrid3.Cells.Controllers;
using SourceGrid3.Cells.Real;
using DevAge.Drawing;
using SimpleFile;
using fyiReporting.RdlDesign;


namespace SimpleDB
{
	/// <summary>
	/// SimpleWindow_form provides a general purpose Edit Screen for any basic DBF file, maybe not the top of the line screen but it gets the job done and is really flexible.
	/// </summary>
	public class SimpleWin : Basewin {

		
		System.Windows.Forms.Label label1;
		System.Windows.Forms.Label label2;
		System.Windows.Forms.ComboBox comboBox1;
		System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// Set when Add starts a new entry and cleared when the add button saves; while it is true,
		/// Exit refuses to close and only Cancel closes the form.
		/// </summary>
		bool PendingChanges = false;// if true, records have been changed and not Saved
		/// <summary>
		/// Set only by set_rdlname; PrintButton_Click loads rdlfile into the designer only when
		/// this is true.
		/// </summary>
		bool SetRdl = false;
		SourceGrid3.Grid grid1 = new Grid(); 
		SimpleFile.DB GenDB;        //DB class for general purpose read/write of any database
        /// <summary>
        /// One box per scatter field: t[k] edits field number fldnumscatter[k] and is captioned by
        /// l[k]. Both arrays are built only on the first refresh_grid and reused afterwards.
        /// </summary>
        System.Windows.Forms.TextBox[] t;//for editing fields
        System.Windows.Forms.Label[] l; 
        /// <summary>
        /// Zero-based record index of the last scattered row, read from that row's Tag; Gather adds
        /// 1 to it to position the file, matching the r+1 used in refresh_grid.
        /// </summary>
        int currentrecord;
        /// <summary>
        /// Chooses what the save press does: true appends a new record, false rewrites the record
        /// at currentrecord.
        /// </summary>
        bool bAppend = false;
        bool bEdit = false;
        string filename;
		/// <summary>
		/// Maps box index to field and grid column number, e.g. {0, 3} puts field 0 in t[0] and
		/// field 3 in t[1].
		/// </summary>
		int[] fldnumscatter;
        int numtoscatter;
        string[] controltext;
        string rdlfile;
		System.Windows.Forms.Button FirstButton;  
		System.Windows.Forms.Button LastButton;    
		System.Windows.Forms.Button NextButton;    
		System.Windows.Forms.Button PreviousButton;
        System.Windows.Forms.Button Appendbutt;
        System.Windows.Forms.Button PrintButt;
		
		
		public SimpleWin()   {
			int width    = 900;
			int height    = 700;
			this.Size = new Size(width, height);
			this.Text = "Simple Data Screen";
			label1 = new System.Windows.Forms.Label();	     	     
			label1.AutoSize = true;	        
			label1.Location = new System.Drawing.Point(50, 20);	        
			label1.Name = "label1";	        
			label1.Size = new System.Drawing.Size(35, 13);	        
			label1.TabIndex = 0;	       
			label1.Text = "Database Order:";		      
			this.Controls.Add(label1); 
			  
			comboBox1 = new System.Windows.Forms.ComboBox();	      
			comboBox1.FormattingEnabled = true;	        
			comboBox1.Location = new System.Drawing.Point(140, 17);	        
			comboBox1.Name = "comboBox1";	        
			comboBox1.Size = new System.Drawing.Size(150, 20);	        
			comboBox1.TabIndex = 1;			      
			this.Controls.Add(comboBox1);
			  
			label2 = new System.Windows.Forms.Label();		    
			label2.AutoSize = true;	        
			label2.Location = new System.Drawing.Point(310, 20);	        
			label2.Name = "label2";	        
			label2.Size = new System.Drawing.Size(35, 13);	        
			label2.TabIndex = 0;	   
			label2.Text = "Look For:";	
			this.Controls.Add(label2);
			   
			textBox1 = new System.Windows.Forms.TextBox();     	      
			textBox1.Location = new System.Drawing.Point(371, 18);	        
			textBox1.Name = "textBox1";	        
			textBox1.Size = new System.Drawing.Size(170, 20);	        
			textBox1.TabIndex = 4;	      
			this.Controls.Add(textBox1);
          
          PrintButt = new Button();
          PrintButt.Text = "Printing";
          PrintButt.Location = new Point(550, 15);
          PrintButt.Click += new EventHandler(PrintButton_Click);
          PrintButt.Size = new Size(70, 24);
          this.Controls.Add(PrintButt);

          FirstButton = new Button();
          FirstButton.Text = "<<";
          FirstButton.Location = new Point(630, 17);
          FirstButton.Click += new EventHandler(FirstButton_Click);
          FirstButton.Size = new Size(50, 20);
          this.Controls.Add(FirstButton);

          PreviousButton = new Button();
          PreviousButton.Text = "<";
          PreviousButton.Location = new Point(690, 17);
          PreviousButton.Click += new EventHandler(PreviousButton_Click);
          PreviousButton.Size = new Size(50, 20);
          this.Controls.Add(PreviousButton);

          NextButton = new Button();
          NextButton.Text = ">";
          NextButton.Location = new Point(750, 17);
          NextButton.Click += new EventHandler(NextButton_Click);
          NextButton.Size = new Size(50, 20);
          this.Controls.Add(NextButton);

          LastButton = new Button();
          LastButton.Text = ">>";
          LastButton.Location = new Point(810, 17);
          LastButton.Click += new EventHandler(LastButton_Click);
          LastButton.Size = new Size(50, 20);
          this.Controls.Add(LastButton);

          Button cancelbutt = new Button();
          cancelbutt.Text = "Cancel";
          // Bottom-right anchoring keeps these buttons at a fixed distance from the lower right
          // corner when the form is resized.
          cancelbutt.Location = new Point(width - 200, height - 75);
          cancelbutt.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
          cancelbutt.Click += new EventHandler(Cancelbutt_Click);
          this.Controls.Add(cancelbutt);

          Button exitbutt = new Button();
          exitbutt.Text = "Exit";
          exitbutt.Location = new Point(width - 100, height - 75);
          exitbutt.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
          exitbutt.Click += new EventHandler(Exitbutt_Click);
          this.Controls.Add(exitbutt);
         
          
          Appendbutt = new Button();
          Appendbutt.Text = "Add";
          Appendbutt.Location = new Point(width - 600, height - 100);
          Appendbutt.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
          Appendbutt.Click += new EventHandler(Appendbutt_Click);
          this.Controls.Add(Appendbutt);



		  Button Editbutt = new Button();
        Editbutt.Text = "Edit";
        Editbutt.Location = new Point(width - 500 , height - 100);
        Editbutt.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        Editbutt.Click += new EventHandler(Editbutt_Click);
        this.Controls.Add(Editbutt);

          Button Deletebutt = new Button();
        Deletebutt.Text = "Delete";
        Deletebutt.Location = new Point(width - 400 , height - 100);
        Deletebutt.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        Deletebutt.Click += new EventHandler(Deletebutt_Click);
        this.Controls.Add(Deletebutt);

          


			grid1.GridToolTipActive = true;
			grid1.Location = new System.Drawing.Point(50, 50);
            grid1.Name = "grid1";
			grid1.Size = new System.Drawing.Size(800, 300);
			grid1.SpecialKeys = (SourceGrid3.GridSpecialKeys.Arrows | SourceGrid3.GridSpecialKeys.Tab | SourceGrid3.GridSpecialKeys.PageDownUp | SourceGrid3.GridSpecialKeys.Enter | SourceGrid3.GridSpecialKeys.Escape | SourceGrid3.GridSpecialKeys.Control | SourceGrid3.GridSpecialKeys.Shift);
        grid1.StyleGrid = null;
			grid1.TabIndex = 2;
			grid1.Paint += new System.Windows.Forms.PaintEventHandler(this.grid1_Paint);
			grid1.ResumeLayout(false);
			grid1.PerformLayout();
			grid1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		/// <summary>
		/// Needs set_filename first, because refresh_grid opens the file named by filename.
		/// </summary>
		public void runit()
		{
		  refresh_grid();
		}

public void refresh_grid()
{
  long num;
  int i;
  // A new DB object is opened on every refresh, so the counts, flags and values read below reflect
  // the file as it is now, including records just appended or deleted.
  GenDB = new DB(filename);
  i= GenDB.DBM.get_numfields();
  fldnumscatter = GenDB.DBM.aScatterFldNums;
  numtoscatter = GenDB.DBM.ScatterFldNum;
  controltext = GenDB.DBM.aScatterFldNames;
  num = GenDB.num_records;
  int numrecords = (int)num;
  // Redim makes one body row per record; inserting row 0 as the fixed header shifts them down, so
  // grid row r+1 holds record r. E.g. 5 records give data rows 1 to 5 under the header.
  grid1.Redim(numrecords, i);
  grid1.BorderStyle = BorderStyle.FixedSingle;
  grid1.ColumnsCount = i;
  grid1.FixedRows = 1;
  grid1.Rows.Insert(0);
  for (int c = 0; c < i; c++)
		 {
		   grid1[0, c] = new SourceGrid3.Cells.Real.ColumnHeader(GenDB.DBM.aColumnHeaders[c]);
		 }
  for (int r = 0; r < numrecords; r++)
  {
  		 // File positions are one-based, so position r+1 is zero-based record r, the value kept in
  		 // the row Tag for Scatter to read back.
  		 GenDB.set_record_position(r+1);
         grid1.Rows[r+1].Tag = r;
  		 GenDB.read_file();
         // Deleted records are still loaded, then marked with Tag -1 so the pass below can drop
         // their rows.
         if (GenDB.deleted)
         {
            grid1.Rows[r+1].Tag = -1;
         }
          for (int z = 0; z < i; z++)
  		 {
              // Each field type gets a cell of the matching .NET type; the placeholder passed to
              // getValue selects the overload by its type. A field of any other type leaves its
              // cell unset.
              switch (Convert.ToString(GenDB.DBM.fspec[z].get_field_type()))
              {
					case "C":
					string vtext;

					vtext="temp";					
					vtext=GenDB.aReadFieldValues[z].getValue(vtext);
					grid1[r+1,z] = new SourceGrid3.Cells.Real.Cell(vtext, typeof(string));
                    // The view is cloned before the alignment is changed, so only this cell's view
                    // is altered rather than one other cells may share.
                    SourceGrid3.Cells.Views.Cell textcell = (SourceGrid3.Cells.Views.Cell)grid1[r + 1, z].View.Clone();
                textcell.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
                grid1[r + 1, z].View= textcell;
					break;
					case "N":
					double vnumber=0;

					vnumber= GenDB.aReadFieldValues[z].getValue(vnumber);
					grid1[r+1,z] = new SourceGrid3.Cells.Real.Cell(vnumber, typeof(double));
					break;
					case "I":
					int vint=0;

					vint= GenDB.aReadFieldValues[z].getValue(vint);
					grid1[r+1,z] = new SourceGrid3.Cells.Real.Cell(vint, typeof(int));                    
					break;
					case "D":
					DateTime vdate;

					vdate=System.DateTime.Now;
					vdate=GenDB.aReadFieldValues[z].getValue(vdate);
					grid1[r+1,z] = new SourceGrid3.Cells.Real.Cell(vdate, typeof(DateTime));					
					break;
					case "L":
					bool vbool;

					vbool=false;					
					vbool=GenDB.aReadFieldValues[z].getValue(vbool);
					grid1[r+1,z] = new SourceGrid3.Cells.Real.Cell(vbool, typeof(bool));	
					break;
              }
          }
  		 GenDB.skip(1);
  }
 // Rows are removed from the bottom up so a removal never shifts a row still to be checked; e.g.
 // with rows 2 and 3 marked, removing 3 first leaves 2 at its index. Row 0, the header, is never
 // checked.
 for (int r = numrecords; r > 0; r--)
 {
    if (Convert.ToInt32(grid1.Rows[r].Tag) < 0)
    {
       grid1.Rows.Remove(r);
    }
 }
 grid1.AutoSize();
 grid1.Selection.FocusRowEntered +=new SourceGrid3.RowEventHandler (this.Control_RowChngd);
 grid1.GridController.AddController(SourceGrid3.Controllers.SelectionClipboard.Copy);
 Controls.Add(grid1);

 // The boxes are built only on the first refresh; later refreshes reuse them.
 if (t == null)
 {
  show_fields();
 }
 // With at least one record in the file, row 1 is scattered and selected so the boxes show data
 // right away.
 if (num > 0)
 {
  Scatter(1);
  SourceGrid3.Position position = new Position(1, 1);
  grid1.Selection.Add(position);
 }
 grid1.Focus();
  
}

public void set_filename(string file)
  {
  filename=file;
  }
 public void set_rdlname(string name)
  {
  rdlfile=name;
  SetRdl=true;
  }
public void set_screenname(string name)
  {
    Text=name;
  }
/// <summary>
/// Addresses cell (1,1), the first data row below the header, so the grid must hold at least one
/// record.
/// </summary>
public void SetFocusToGrid()
{
   grid1.SetFocusOnCells(true);
   grid1.SetFocusCell(grid1[1, 1]);
   grid1.Focus();
}
void show_fields()
{
  // Boxes sit at x=350 with labels at x=200, stacked from y=370 in 30-pixel steps, e.g. three
  // fields at 370, 400 and 430; they stay disabled until Add or Edit.
  int vstart = 370;
  t = new TextBox[numtoscatter];
  l = new Label[numtoscatter];
  for (int k = 0; k < numtoscatter; k++)
          {
           t[k] = new TextBox();
           l[k] = new Label();
           t[k].Location = new System.Drawing.Point(350, vstart );
           t[k].Size = new System.Drawing.Size(200, 20);
           t[k].Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
           t[k].Enabled = false;
           l[k].Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
           l[k].Text = controltext[k];
           l[k].Location = new System.Drawing.Point(200, vstart );
           vstart+= 30;
           Controls.Add(t[k]);
           Controls.Add(l[k]);
          }

 }

void grid1_Paint(object sender, PaintEventArgs e) {}
/// <summary>
/// Closes only without pending changes; otherwise it shows two messages and leaves the form open,
/// pointing the user to save or to Cancel.
/// </summary>
void Exitbutt_Click(object sender, EventArgs e)
	{
   if (!PendingChanges)
   {
 	 Close();
   }
   else
   {
       MessageBox.Show("Changes have not been Saved");
       MessageBox.Show("Save Changes, or Choose Cancel to Exit Window");


   }
	}

/// <summary>
/// Opens the report designer, preloading rdlfile only when set_rdlname was called.
/// </summary>
void PrintButton_Click(object sender, EventArgs e)
	{
	   fyiReporting.RdlDesign.RdlDesigner PrintForm = new RdlDesigner();
     if (SetRdl)
	   {
	     PrintForm.SetSourceFile(rdlfile);		                     
	   }
         PrintForm.Show();
  }

/// <summary>
/// The button's caption doubles as its state: "Add" starts a new entry, any other caption saves the
/// entry in progress.
/// </summary>
void Appendbutt_Click(object sender, EventArgs e)		
{
   if (Appendbutt.Text == "Add")
   {
      bAppend = true;
      bEdit = false;
      for (int k = 0; k < numtoscatter; k++ )
           {
               t[k].Text ="";
               t[k].Enabled = true;
           }
      t[0].Focus();
                Appendbutt.Text = "Save New Data";
                PendingChanges = true;
   }
   else
   {
     PendingChanges = false;
     Appendbutt.Text = "Add";
     // An appended record needs a full refresh to get a grid row; an edit only rewrites the active
     // row in place.
     if (bAppend)
     {
        Gather_Append();
        refresh_grid();
     }
     else
     {
       Gather();
     }
   }
}

/// <summary>
/// Keeps the scattered values in the boxes and switches the add button to save mode with bAppend
/// false, so the next press goes to Gather.
/// </summary>
void Editbutt_Click(object sender, EventArgs e)
	{
	  bAppend = false;
      bEdit = true;
      for (int k = 0; k < numtoscatter; k++ )
           {
                    t[k].Enabled = true;
           }
      Appendbutt.Text = "Save Changes";
      t[0].Focus();
	}

/// <summary>
/// Deletes the record behind the last scattered row, then reloads the grid so its row disappears.
/// </summary>
void Deletebutt_Click(object sender, EventArgs e)
	{
	if (GenDB.num_records > 0)
	{
	   GenDB.delete(currentrecord);
	   refresh_grid();
	}
	}
/// <summary>
/// Row 0 is the header, so Rows.Count - 1 is the last data row and row 1 the first; the boxes
/// follow through Control_RowChngd when the grid raises FocusRowEntered.
/// </summary>
void LastButton_Click(object sender, EventArgs e)
	{
	   Position position = new Position(grid1.Rows.Count - 1, 1);
	   grid1.Selection.Focus(position);
	}
void FirstButton_Click(object sender, EventArgs e)
	{
	   Position position = new Position(1, 1);
	   grid1.Selection.Focus(position);
 
	}
/// <summary>
/// Moves one row down from the active cell, keeping its column; a negative row or column (no active
/// cell) falls back to 0. E.g. active (3,2) becomes (4,2).
/// </summary>
void NextButton_Click(object sender, EventArgs e)
	{
	   SourceGrid3.Position gridpos = grid1.Selection.ActivePosition;
       int Row = gridpos.Row;
       int Column = gridpos.Column;
       if (Column < 0)
       {
          Column = 0;
       }
       if (Row < 0)
       {
        Row = 0;
       }
       else
       {
          Row++;
       }
       Position position = new Position(Row, Column);
       grid1.Selection.Focus(position);
	}
	
/// <summary>
/// Moves one row up; any row below 1, including no active cell, goes to row 0, the header.
/// </summary>
void PreviousButton_Click(object sender, EventArgs e)
	{
	   SourceGrid3.Position gridpos = grid1.Selection.ActivePosition;
       int Row = gridpos.Row;
       int Column = gridpos.Column;
       if (Column < 0)
       {
          Column = 0;
       }
       if (Row < 1)
       {
        Row = 0;
       }
       else
       {
          Row--;
       }
       Position position = new Position(Row, Column);
       grid1.Selection.Focus(position);
       grid1.Refresh();
	}
    void Cancelbutt_Click(object sender, EventArgs e)
	{
	
 	 Close();	
	}

public void SimpleWin_xxx()
		{
			Text = "Simple Data Screen";
		}




/// <summary>
/// Handler for the grid's focused-row change; keeps the boxes and currentrecord in step with the
/// grid.
/// </summary>
void Control_RowChngd (object sender,RowEventArgs e)
		{
		int Row = e.Row;
        Scatter(Row);
		}
/// <summary>
/// Fills each box from the cell at its field's column with Convert.ToString, e.g. a bool cell gives
/// "True", which Convert.ToBoolean in Gather_Typed reads back. Row must be a data row whose Tag
/// refresh_grid set.
/// </summary>
void Scatter(int Row)
{
        for (int i = 0; i < numtoscatter; i++)
         {
               t[i].Text = Convert.ToString(grid1[Row, fldnumscatter[i]].Value);
         }
        currentrecord = Convert.ToInt32(grid1.Rows[Row].Tag);
}

/// <summary>
/// Builds the new record's values from the boxes, then hands them to write_file.
/// </summary>
void Gather_Append()
        {
        Gather_Typed();
	    GenDB.write_file();
}
/// <summary>
/// Converts each box's text to its field's type and stores it in aFieldValues at that field's
/// number; fields without a box keep whatever aFieldValues already holds. Convert throws
/// FormatException on text it cannot parse, such as an empty box for an N, I, D or L field, and
/// then the caller's write is never reached.
/// </summary>
void Gather_Typed()
        {
        double vnumber;
        int vint;
        DateTime vdate;
        bool vbool;
        SourceGrid3.Position gridpos = grid1.Selection.ActivePosition;
       int Row = gridpos.Row;
       int Column = gridpos.Column;
       if (Row < 0)
       {
          Row = 1;
       }
       if (Column < 0)
       {
        Column = 0;
       }
        for (int i = 0; i < numtoscatter; i++)
        
         {
           
          switch (Convert.ToString(GenDB.DBM.fspec[fldnumscatter[i]].get_field_type()))
          {
					case "C":
					  GenDB.aFieldValues[fldnumscatter[i]].setValue(t[i].Text);
					break;
					case "N":
					  vnumber = 0;
					  vnumber = Convert.ToDouble(t[i].Text);
					  GenDB.aFieldValues[fldnumscatter[i]].setValue(vnumber);	
					break;
					case "I":
					   vint = 0;
					   vint = Convert.ToInt32(t[i].Text);
					   GenDB.aFieldValues[fldnumscatter[i]].setValue(vint);
					break;
					case "D":
					  vdate = System.DateTime.Now;
					  vdate = Convert.ToDateTime(t[i].Text);
					  GenDB.aFieldValues[fldnumscatter[i]].setValue(vdate );
					break;
					case "L":
					  vbool = false;
					  vbool = Convert.ToBoolean(t[i].Text);
					  GenDB.aFieldValues[fldnumscatter[i]].setValue(vbool);	
					break;
		}
		
	  }
}
/// <summary>
/// Rewrites the record behind currentrecord: reads the stored record, overlays the box values,
/// mirrors the box text into the active grid row as left-aligned string cells, then writes with
/// write_edited_file.
/// </summary>
void Gather()  
        {
       Position position = grid1.Selection.ActivePosition;
       int Row = position.Row;
       int Column = position.Column;
       if (Row < 0)
       {
          Row = 1;
       }
       if (Column < 0)
       {
        Column = 0;
       }
       GenDB.set_record_position(currentrecord + 1);
       GenDB.read_file();
       // Copying the stored values first lets fields without a box keep their contents, and
       // Gather_Typed then overwrites only the edited fields.
       GenDB.aReadFieldValues.CopyTo(GenDB.aFieldValues, 0);
       Gather_Typed();
       for (int i = 0; i < numtoscatter; i++)
       {
               grid1[Row, fldnumscatter[i]] = new SourceGrid3.Cells.Real.Cell(t[i].Text, typeof(string));
               SourceGrid3.Cells.Views.Cell textcell = (SourceGrid3.Cells.Views.Cell)grid1[Row, fldnumscatter[i]].View.Clone();
               textcell.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
               grid1[Row, fldnumscatter[i]].View= textcell;

       }
         GenDB.set_record_position(currentrecord);
	        GenDB.write_edited_file(currentrecord);
}
}
}
