/*
 * Pairs a string key with an integer, which DB_ScanArray uses as field value and record number,
 * and orders pairs for Sort and BinarySearch by key or by integer, depending on one static mode
 * shared by all instances.
 */
using System;
namespace SimpleFile
{

public class IFldValNum : IComparable
{
    public enum SortBy { fld, AMOUNT }
    private static SortBy m_SortBy = SortBy.fld;
    private string m_fld;
    private int m_amount;
    public IFldValNum(string fldvalue, int record)
    {
        m_fld = fldvalue;
        m_amount = record;
    }
    public static SortBy Sort
    {
        get { return m_SortBy; }
        set { m_SortBy = value; }
    }
    public string CostCenter
    {
        get { return m_fld; }
        set { m_fld = value; }
    }
    public int DollarVariance
    {
        get { return m_amount; }
        set { m_amount = value; }
    }
    public void  Addto(int varamnt)
    {
        m_amount += varamnt;
    }
    /// <summary>
    /// Against another IFldValNum, compares the keys with culture-sensitive string.CompareTo or the
    /// integers, per Sort; against any other object the key is compared to it directly, which
    /// throws ArgumentException for a non-null object that is not a string.
    /// </summary>
    public int CompareTo(Object obj)
    {
        int comparison;
        if (!(obj is IFldValNum))
        {
            comparison = CostCenter.CompareTo(obj);
        }
        else
        {
            IFldValNum other = (IFldValNum)obj;
            switch (m_SortBy)
            {
                case SortBy.fld:
                    comparison = CostCenter.CompareTo(other.CostCenter);
                    break;
                case SortBy.AMOUNT:
                    comparison = DollarVariance.CompareTo(other.DollarVariance);
                    break;
                default:
                    comparison = CostCenter.CompareTo(other.CostCenter);
                    break;
            }
        }
        return comparison;
    }
}
}
