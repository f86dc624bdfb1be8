/*
 * Sorts ListView rows by the text of one column, acting as an IComparer. Right-aligned columns are
 * parsed and compared as integers, others as strings. SortColIndex and Ascending must be set
 * before each sort.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ProxyAnalyzer
{
	public class HeaderCompare : IComparer 
	{
		public int SortColIndex = 0;
		public bool Ascending = true;

		public int Compare(object x, object y)
		{
			ListViewItem item_a = (ListViewItem) x;
			ListViewItem item_b = (ListViewItem) y;

			string a = item_a.SubItems[SortColIndex].Text;
			string b = item_b.SubItems[SortColIndex].Text;

			if(item_a.ListView.Columns[SortColIndex].TextAlign == HorizontalAlignment.Right)
			{
				// Every cell in a right-aligned column must parse as an integer, or int.Parse
				// throws.
				int intA = int.Parse(a);
				int intB = int.Parse(b);
				// In columns 5 and 9, rows whose ImageIndex is not 0 are sent to the end in either
				// direction. In column 5, zero values are too. They become MaxValue when
				// ascending, or -1 (below any non-negative value) when descending.
				if(SortColIndex==5 || SortColIndex==9)
				{
					bool zeroSortsLast = (SortColIndex == 5);
					if(Ascending)
					{
						if(zeroSortsLast && intA == 0 || item_a.ImageIndex != 0) intA = int.MaxValue;
						if(zeroSortsLast && intB == 0 || item_b.ImageIndex != 0) intB = int.MaxValue;
					}
					else
					{
						if(zeroSortsLast && intA == 0 || item_a.ImageIndex != 0) intA = -1;
						if(zeroSortsLast && intB == 0 || item_b.ImageIndex != 0) intB = -1;
					}
				}
				if(intA==intB) return 0;
				else if(intA>intB) return Ascending ? 1 : -1;
				else return Ascending ? -1 : 1;
			}

			return Ascending ? a.CompareTo(b) : b.CompareTo(a);
		}
	}
}
