/*
 * Builds a sorted in-memory index of one field over the records of DBBaseFile and looks records up
 * in it by value. LoadArray reads the field from each record as a string key paired with its
 * one-based record number, closes the files and sorts the list by key; LookFor then
 * binary-searches that list, so it needs LoadArray first and IFldValNum.Sort still set to fld.
 */
using System;
using System.Collections;
namespace SimpleFile
{
	/// <summary>
	/// Description of DB_ScanArray.
	/// </summary>
	public class DB_ScanArray:DB_utilities
	{
        public ArrayList FieldData;
        public IFldValNum iFldArray;
		public DB_ScanArray()
		{
            FieldData = new ArrayList();
		}
        /// <summary>
        /// Returns the one-based record number of an entry whose key equals val, or -1 when none
        /// matches; with duplicate keys any one of them may be returned. Keys compare as strings,
        /// so val must be formatted the way LoadArray formats the field.
        /// </summary>
        public int LookFor(string val)
        {
            IFldValNum SearchFor = new IFldValNum(val, 0);
            int index = FieldData.BinarySearch(SearchFor);
            if (index < 0)
                return -1;                
            IFldValNum f = (IFldValNum)(FieldData[index]);            
            return f.DollarVariance;
        }
        public void LoadArray(int FieldNumber)
         {
             int num = (int)DBBaseFile.num_records;
             string val;            
             for (int recnum = 0; recnum < num; recnum++)
             {
                 DBBaseFile.set_record_position(recnum + 1);
                 DBBaseFile.read_file();
                 val = "";

                 string lookfor = "";
                 // Character values are used as read, numbers and logicals through ToString, and
                 // dates as MM/dd/yyyy; an empty date (DateTime.MinValue) or any other field type
                 // leaves the key an empty string.
                 switch (Convert.ToString(DBBaseFile.DBM.fspec[FieldNumber].get_field_type())) {
					case "C":
                    lookfor="temp";                 
                    lookfor=DBBaseFile.aReadFieldValues[FieldNumber].getValue(lookfor);                    
                    val = val+'"'+lookfor+'"';
					
					break;
					case "I":
					int vali=0;
					vali= DBBaseFile.aReadFieldValues[FieldNumber].getValue(vali);
					lookfor = vali.ToString();					
					break;
					case "N":
					double valn=0;
                    valn= DBBaseFile.aReadFieldValues[FieldNumber].getValue(valn);
                    lookfor = valn.ToString();					
					break;
					case "D":
					DateTime valdt=System.DateTime.Now;                    
					valdt = DBBaseFile.aReadFieldValues[FieldNumber].getValue(valdt);
                    if (valdt.Equals(System.DateTime.MinValue))
                    {
                       
                        val = val + '"' + '"';//empty date field
                    }
                    else
                    {
                    lookfor = valdt.ToString("MM/dd/yyyy");
                    }

					break;
					case "L":
					bool b=false;
					b= DBBaseFile.aReadFieldValues[FieldNumber].getValue(b);
					lookfor = b.ToString();                    
					break;
                 }
              IFldValNum iFldArray = new IFldValNum(  lookfor,  recnum + 1  );
              FieldData.Add(iFldArray);
              // DoEvents lets the window keep handling messages during a long scan.
              System.Windows.Forms.Application.DoEvents();
             }
             // The sort mode is static, so this setting governs every IFldValNum comparison,
             // including the one LookFor's BinarySearch makes.
             IFldValNum.Sort = IFldValNum.SortBy.fld;
             DBBaseFile.CloseFiles();
             FieldData.Sort();
         }
    }
}
