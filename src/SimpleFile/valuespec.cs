using System;
using System.Collections;
using SimpleFile;
namespace SimpleFile
{
   public class valuespec
   {
      string stringValue;
      bool boolValue;
      DateTime datetimeValue;
      int intValue;
      double dbl;
      string tpe;
      BitArray bitarray;
      public valuespec(char x)
      {
          
         // The initial letter comes from the field's type char, so getType works before any value
         // is set.
         tpe = Convert.ToString(x);
      }


      public string getString()
      {
         return stringValue;
      }
      public valuespec setValue(Int32 x)
      {
          intValue = x;
          tpe = "I";
         return this;
      }
      public valuespec setValue(double f)
      {
          dbl = f;
          tpe = "N";
          return this;
      }
      public valuespec setValue(BitArray bArray)
      {
      bitarray = bArray;
      return this;
      }
      public valuespec setValue(byte[] bArray)
      {
      // Bits are taken from the bytes, eight per byte.
      bitarray = new BitArray(bArray);
      return this;
      }
      public valuespec setValue(bool x)
      {
         boolValue = x;
          tpe = "L";
         return this;
      }
      public valuespec setValue(DateTime x)
      {
          datetimeValue =x;
          tpe = "D";
         return this;
      }
      public valuespec setValue(string x)
      {
          stringValue = x;
          tpe = "C";
         return this;
      }
      public string getType()
      {
         return tpe;
      }
      public string getValue(string x)
      {
         return stringValue;
      }
      public double getValue(double f)
      {
          return dbl;
      }
      public bool getValue(bool x)
      {
         return boolValue;
      }
      public DateTime getValue(DateTime x)
      {
         return datetimeValue;
      }
      public Int32 getValue(Int32 x)
      {
         return intValue;
      }
      public BitArray getValue(BitArray b)
      {
      return bitarray;
      }
   }
}
