/*
 * Orders ListView rows by the text of one column using string.Compare, negating the result for
 * Descending so one comparer serves both directions. Any other SortOrder sorts ascending, and
 * column 0 is the row's own Text.
 */
using System.Collections;
using System.Windows.Forms;

namespace RMMailViewCtrl
{
	/// <summary>
	/// 指定した列の文字列でメール一覧を並べ替えます。
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private int _column;
		private SortOrder _order;

		public ListViewItemComparer( int column, SortOrder order )
		{
			_column = column;
			_order = order;
		}

		public int Compare( object x, object y )
		{
			int result = string.Compare( ((ListViewItem)x).SubItems[_column].Text, ((ListViewItem)y).SubItems[_column].Text );
			return _order == SortOrder.Descending ? -result : result;
		}
	}
}
