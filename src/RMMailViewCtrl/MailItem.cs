/*
 * Builds one mail-list row from a message's header stream: Subject becomes the row text, and From
 * and Date become the next two columns. A missing header gives an empty cell. The row keeps its
 * MailData for later reads, and State and DeleteFlag only store what callers set.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RMMailViewCtrl
{
	/// <summary>
	/// メール一覧の1行です。Subject、From、Date の列をヘッダから作ります。
	/// </summary>
	public class MailItem : ListViewItem
	{
		private TKMP.Net.MailData _mailData;
		private int _state;
		private bool _deleteFlag;

		public MailItem( TKMP.Net.MailData mailData )
		{
			_mailData = mailData;
			// The header stream must already be loaded, as by ReadHeader, before a row is built.
			TKMP.Reader.MailReader hReader = new TKMP.Reader.MailReader( mailData.HeaderStream, false );
			this.Text = hReader.HeaderCollection["Subject"] ?? "";
			this.SubItems.Add( hReader.HeaderCollection["From"] ?? "" );
			// 日付は文字列のまま並べ替えても時刻順になる形にする
			string date = hReader.HeaderCollection["Date"] ?? "";
			DateTimeOffset dt;
			// A trailing parenthesised comment such as " (JST)" is cut off before parsing; a value
			// that still fails to parse is shown as written.
			if( DateTimeOffset.TryParse( Regex.Replace( date, @"\s*\(.*\)\s*$", "" ), CultureInfo.InvariantCulture, DateTimeStyles.None, out dt ) ){
				date = dt.LocalDateTime.ToString( "yyyy/MM/dd HH:mm:ss" );
			}
			this.SubItems.Add( date );
		}

		public TKMP.Net.MailData MailData
		{
			get{ return _mailData; }
		}

		/// <summary>
		/// メールの状態(未読、既読、削除チェック)
		/// </summary>
		public int State
		{
			get{ return _state; }
			set{ _state = value; }
		}

		/// <summary>
		/// 一覧から取り除くかどうか
		/// </summary>
		public bool DeleteFlag
		{
			get{ return _deleteFlag; }
			set{ _deleteFlag = value; }
		}
	}
}
