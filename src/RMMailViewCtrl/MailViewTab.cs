/*
 * A Windows Forms control for one POP mail account that lists the account's messages, shows the
 * focused message's body and attachment names, and lets the user mark messages for deletion and
 * save bodies or attachments. Receiving and deleting run on two BackgroundWorkers whose progress
 * handlers update the list on the UI thread. Progress 0 carries a UID list used to flag list
 * items, and each later progress value carries one message. The completion handlers then drop the
 * flagged items. The popAccess connection created by a worker is reused by the UI handlers that
 * read a message body. The integer State property tracks the account's activity.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Threading;

using TKMP.Net;
using TKMP.Reader;

using RMMailUtil;
using RMMailDataCtrl;


namespace RMMailViewCtrl
{
	public class MailViewTab : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Values held by _state and exposed through State; NEWMAIL is set only when a receive run
		/// fetched at least one message.
		/// </summary>
		public const int ACCOUNT_STATE_NONE			= 0;
		public const int ACCOUNT_STATE_RECEIVING	= 1;
		public const int ACCOUNT_STATE_DELETING		= 2;
		public const int ACCOUNT_STATE_NEWMAIL		= 3;

		/// <summary>
		/// 必要なデザイナ変数。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ColumnHeader columnHeaderSubject;
		private System.Windows.Forms.ColumnHeader columnHeaderFrom;
		private System.Windows.Forms.ColumnHeader columnHeaderDate;
		private System.Windows.Forms.ImageList imageListMailState;
		public System.Windows.Forms.ListView listViewMail;
		private System.Windows.Forms.RichTextBox textBoxMessage;
		private System.Windows.Forms.Label labelStatusText;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ImageList imageListFiles;
		private System.Windows.Forms.Timer timerReaded;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.ComponentModel.BackgroundWorker backgroundWorkerReceive;
		private System.ComponentModel.BackgroundWorker backgroundWorkerDelete;
		private ContextMenuStrip contextMenuStripMailView;
		private ToolStripMenuItem toolStripMenuItemFileSave;
		private ToolStripMenuItem toolStripMenuItemBodySave;
		private ToolStripMenuItem toolStripMenuItemDelete;
		private ToolStripMenuItem toolStripMenuItemUnDelete;
		/// <summary>
		/// Assigned inside each worker's DoWork on the worker thread, and later used on the UI
		/// thread to read bodies, so it is whichever connection a worker created last.
		/// </summary>
		private PopAccess popAccess;
		private AccountSetting _accountSetting;
		private AppSetting _appSetting;

		/// <summary>
		/// Per-message states that also serve as image indexes into imageListMailState, so setting
		/// ImageIndex to the same value shows the matching icon.
		/// </summary>
		private int MAIL_STATE_RECEIVE = 0;
		private int MAIL_STATE_READED = 1;
		private int MAIL_STATE_DELETED = 2;

		/// <summary>
		/// Set to RECEIVING or DELETING when a worker starts and reset by the completion handlers.
		/// </summary>
		private int _state;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailViewTab));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.listViewMail = new System.Windows.Forms.ListView();
			this.columnHeaderSubject = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFrom = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStripMailView = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemBodySave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemFileSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUnDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.imageListMailState = new System.Windows.Forms.ImageList(this.components);
			this.imageListFiles = new System.Windows.Forms.ImageList(this.components);
			this.labelStatusText = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.textBoxMessage = new System.Windows.Forms.RichTextBox();
			this.timerReaded = new System.Windows.Forms.Timer(this.components);
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.backgroundWorkerReceive = new System.ComponentModel.BackgroundWorker();
			this.backgroundWorkerDelete = new System.ComponentModel.BackgroundWorker();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.contextMenuStripMailView.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.listViewMail);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.labelStatusText);
			this.splitContainer.Panel2.Controls.Add(this.progressBar);
			this.splitContainer.Panel2.Controls.Add(this.textBoxMessage);
			this.splitContainer.Size = new System.Drawing.Size(449, 334);
			this.splitContainer.SplitterDistance = 153;
			this.splitContainer.SplitterWidth = 2;
			this.splitContainer.TabIndex = 0;
			// 
			// listViewMail
			// 
			this.listViewMail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listViewMail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listViewMail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSubject,
            this.columnHeaderFrom,
            this.columnHeaderDate});
			this.listViewMail.ContextMenuStrip = this.contextMenuStripMailView;
			this.listViewMail.FullRowSelect = true;
			this.listViewMail.Location = new System.Drawing.Point(0, 3);
			this.listViewMail.Name = "listViewMail";
			this.listViewMail.Size = new System.Drawing.Size(449, 150);
			this.listViewMail.SmallImageList = this.imageListMailState;
			this.listViewMail.StateImageList = this.imageListFiles;
			this.listViewMail.TabIndex = 0;
			this.listViewMail.UseCompatibleStateImageBehavior = false;
			this.listViewMail.View = System.Windows.Forms.View.Details;
			this.listViewMail.SelectedIndexChanged += new System.EventHandler(this.listViewMail_SelectedIndexChanged);
			this.listViewMail.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewMail_ColumnClick);
			// 
			// columnHeaderSubject
			// 
			this.columnHeaderSubject.Text = "Subject";
			this.columnHeaderSubject.Width = 240;
			// 
			// columnHeaderFrom
			// 
			this.columnHeaderFrom.Text = "From";
			this.columnHeaderFrom.Width = 130;
			// 
			// columnHeaderDate
			// 
			this.columnHeaderDate.Text = "Date";
			this.columnHeaderDate.Width = 110;
			// 
			// contextMenuStripMailView
			// 
			this.contextMenuStripMailView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.contextMenuStripMailView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemBodySave,
            this.toolStripMenuItemFileSave,
            this.toolStripMenuItemDelete,
            this.toolStripMenuItemUnDelete});
			this.contextMenuStripMailView.Name = "contextMenuStripMailView";
			this.contextMenuStripMailView.ShowImageMargin = false;
			this.contextMenuStripMailView.Size = new System.Drawing.Size(128, 114);
			this.contextMenuStripMailView.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMailView_Opening);
			// 
			// toolStripMenuItemBodySave
			// 
			this.toolStripMenuItemBodySave.Name = "toolStripMenuItemBodySave";
			this.toolStripMenuItemBodySave.Size = new System.Drawing.Size(127, 22);
			this.toolStripMenuItemBodySave.Text = "ファイルへ保存";
			this.toolStripMenuItemBodySave.Click += new System.EventHandler(this.toolStripMenuItemBodySave_Click);
			// 
			// toolStripMenuItemFileSave
			// 
			this.toolStripMenuItemFileSave.Name = "toolStripMenuItemFileSave";
			this.toolStripMenuItemFileSave.Size = new System.Drawing.Size(127, 22);
			this.toolStripMenuItemFileSave.Text = "添付ファイル保存";
			this.toolStripMenuItemFileSave.Click += new System.EventHandler(this.toolStripMenuItemFileSave_Click);
			// 
			// toolStripMenuItemDelete
			// 
			this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
			this.toolStripMenuItemDelete.Size = new System.Drawing.Size(127, 22);
			this.toolStripMenuItemDelete.Text = "削除チェック";
			this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
			// 
			// toolStripMenuItemUnDelete
			// 
			this.toolStripMenuItemUnDelete.Name = "toolStripMenuItemUnDelete";
			this.toolStripMenuItemUnDelete.Size = new System.Drawing.Size(127, 22);
			this.toolStripMenuItemUnDelete.Text = "削除チェック取消";
			this.toolStripMenuItemUnDelete.Click += new System.EventHandler(this.toolStripMenuItemUnDelete_Click);
			// 
			// imageListMailState
			// 
			this.imageListMailState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMailState.ImageStream")));
			this.imageListMailState.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListMailState.Images.SetKeyName(0, "mail_normal_y.gif");
			this.imageListMailState.Images.SetKeyName(1, "mail_read_w.gif");
			this.imageListMailState.Images.SetKeyName(2, "mail_del_w.gif");
			// 
			// imageListFiles
			// 
			this.imageListFiles.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFiles.ImageStream")));
			this.imageListFiles.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListFiles.Images.SetKeyName(0, "bookmark_bl_b.gif");
			this.imageListFiles.Images.SetKeyName(1, "bookmark_bl_b.gif");
			this.imageListFiles.Images.SetKeyName(2, "bookmark_num_bl_b2.gif");
			this.imageListFiles.Images.SetKeyName(3, "bookmark_num_bl_b3.gif");
			this.imageListFiles.Images.SetKeyName(4, "bookmark_num_bl_b4.gif");
			this.imageListFiles.Images.SetKeyName(5, "bookmark_num_bl_b5.gif");
			this.imageListFiles.Images.SetKeyName(6, "bookmark_num_bl_b6.gif");
			this.imageListFiles.Images.SetKeyName(7, "bookmark_num_bl_b7.gif");
			this.imageListFiles.Images.SetKeyName(8, "bookmark_num_bl_b8.gif");
			this.imageListFiles.Images.SetKeyName(9, "bookmark_num_bl_b9.gif");
			// 
			// labelStatusText
			// 
			this.labelStatusText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelStatusText.AutoSize = true;
			this.labelStatusText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.labelStatusText.Location = new System.Drawing.Point(126, 167);
			this.labelStatusText.Name = "labelStatusText";
			this.labelStatusText.Size = new System.Drawing.Size(0, 12);
			this.labelStatusText.TabIndex = 2;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.progressBar.Location = new System.Drawing.Point(0, 164);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(120, 15);
			this.progressBar.TabIndex = 1;
			// 
			// textBoxMessage
			// 
			this.textBoxMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxMessage.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxMessage.Location = new System.Drawing.Point(0, 0);
			this.textBoxMessage.Name = "textBoxMessage";
			this.textBoxMessage.ReadOnly = true;
			this.textBoxMessage.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
			this.textBoxMessage.ShowSelectionMargin = true;
			this.textBoxMessage.Size = new System.Drawing.Size(449, 165);
			this.textBoxMessage.TabIndex = 0;
			this.textBoxMessage.Text = "";
			this.textBoxMessage.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.textBoxMessage_LinkClicked);
			// 
			// timerReaded
			// 
			this.timerReaded.Interval = 3000;
			this.timerReaded.Tick += new System.EventHandler(this.timerReaded_Tick);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "添付ファイル保存";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "txt";
			this.saveFileDialog.Filter = "テキストファイル|*.txt";
			this.saveFileDialog.SupportMultiDottedExtensions = true;
			this.saveFileDialog.Title = "メール保存";
			// 
			// backgroundWorkerReceive
			// 
			this.backgroundWorkerReceive.WorkerReportsProgress = true;
			this.backgroundWorkerReceive.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerReceive_DoWork);
			this.backgroundWorkerReceive.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerReceive_RunWorkerCompleted);
			this.backgroundWorkerReceive.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerReceive_ProgressChanged);
			// 
			// backgroundWorkerDelete
			// 
			this.backgroundWorkerDelete.WorkerReportsProgress = true;
			this.backgroundWorkerDelete.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDelete_DoWork);
			this.backgroundWorkerDelete.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDelete_RunWorkerCompleted);
			this.backgroundWorkerDelete.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDelete_ProgressChanged);
			// 
			// MailViewTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "MailViewTab";
			this.Size = new System.Drawing.Size(449, 334);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			this.splitContainer.ResumeLayout(false);
			this.contextMenuStripMailView.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public MailViewTab( AccountSetting accountSetting, AppSetting appSetting )
		{
			InitializeComponent();

			_accountSetting = accountSetting;
			_appSetting = appSetting;

			this.Dock = DockStyle.Fill;
			// Column index Columns.Count-1 is 2, the Date column, so the list starts sorted by
			// date in descending order.
			this.listViewMail.Sorting = SortOrder.Descending;
			this.listViewMail.ListViewItemSorter = new ListViewItemComparer(
					this.listViewMail.Columns.Count-1, SortOrder.Descending);
			// The message pane uses the font family and size from the application settings.
			System.Drawing.Font font = new System.Drawing.Font( _appSetting.FontFamily, _appSetting.FontSize );
			this.textBoxMessage.Font = font;

			_state = ACCOUNT_STATE_NONE;
		}


		/// <summary>
		/// start receive mail
		/// </summary>
		public void ReceiveMail()
		{
			// A receive already in progress makes this call a no-op.
			if( this.backgroundWorkerReceive.IsBusy != true ){

				_state = ACCOUNT_STATE_RECEIVING;

				InitReceive();
				// The UIDs are gathered here on the UI thread, so the worker never reads the list
				// view itself.
				this.backgroundWorkerReceive.RunWorkerAsync( GetUIDList() );
			}
		}
		

		/// <summary>
		/// start delete mail
		/// </summary>
		public void DeleteMail()
		{
			// A null or empty result means no item is in the deleted state, and nothing is
			// started.
			string[] uid = GetDeleteUIDList();
			if( uid == null || uid.Length == 0 ){
				return;
			}
			if( this.backgroundWorkerDelete.IsBusy != true ){

				_state = ACCOUNT_STATE_DELETING;

				labelStatusText.Text = "[" + _accountSetting.AccountName + "] 接続中...";
				labelStatusText.Refresh();
				this.backgroundWorkerDelete.RunWorkerAsync( uid );
			}
		}
		

		private string[] GetUIDList()
		{
			// The result has one UID per list item, in list order; an empty list gives an empty
			// array, which DoWork treats like null.
			string[] uidList = new string[this.listViewMail.Items.Count];
			for( int i = 0; i < this.listViewMail.Items.Count; i++ ){
				MailItem item = (MailItem)this.listViewMail.Items[i];
				uidList[i] = item.MailData.UID;
			}
			return uidList;
		}


		/// <summary>
		/// Collects UIDs of items in the deleted state, growing the array by one per match. With
		/// two such items it is first length 1 and then length 2. The result is null, not empty,
		/// when nothing matches.
		/// </summary>
		private string[] GetDeleteUIDList()
		{
			string[] uidList = null;

			int count = 0;
			foreach( ListViewItem lvitem in this.listViewMail.Items ){
				MailItem item = (MailItem)lvitem;
				if( item.State == MAIL_STATE_DELETED ){
					if( uidList == null ){
						uidList = new string[1];
					}
					else {
						string[] newUidList = new string[uidList.Length + 1];
						uidList.CopyTo(newUidList, 0);
						uidList = newUidList;
					}
					uidList[count] = item.MailData.UID;
					count ++;
				}
			}
			return uidList;
		}



		private void DeleteMailList()
		{
			// The items are copied into an ArrayList first, so removing them does not change the
			// collection being enumerated.
			foreach( ListViewItem lvitem in new System.Collections.ArrayList( this.listViewMail.Items ) ){
				MailItem item = (MailItem)lvitem;
				if( item.DeleteFlag == true ){
					item.Remove();
				}
			}
		}

		#region Event

		/// <summary>
		/// Loads the focused message's body through popAccess, then shows the main text followed by
		/// a list of attachment names and sizes.
		/// </summary>
		private void listViewMail_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListViewItem lvitem = this.listViewMail.FocusedItem;
			if( lvitem == null ) return;
			MailItem item = (MailItem)lvitem;
			popAccess.ReadBody( item.MailData );

			TKMP.Reader.MailReader mReader = new TKMP.Reader.MailReader( item.MailData.DataStream, false);

			string filesAttach = string.Empty;
			if( 0 != mReader.FileCount ){
				filesAttach = filesAttach + "-------------------------添付ファイル---------------------\r\n";
				foreach( TKMP.Reader.File file in mReader.FileCollection ){
					filesAttach = filesAttach + file.FileName + "   (" + file.FileSize.ToString() + "byte)\r\n";
				}
			}
			
			// Moves the caret to the start before the text is replaced.
			this.textBoxMessage.SelectionStart = 0;
			this.textBoxMessage.ScrollToCaret();

			this.textBoxMessage.Text = mReader.MainText + "\r\n" + filesAttach;

			this.textBoxMessage.Refresh();
			// Stop then Start restarts the 3000 ms interval, so a message is marked read only
			// after it stays focused for the full three seconds.
			timerReaded.Enabled = true;
			timerReaded.Stop(); //再設定
			timerReaded.Start();


			// CountMail(1) counts items still in the receive state, which are the unread ones.
			this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] 未読：" + CountMail(1).ToString();
			this.labelStatusText.Refresh();
		}

		private void listViewMail_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Any order other than Ascending, including None, becomes Ascending, so each click on
			// a column flips the direction.
			SortOrder order = this.listViewMail.Sorting;
			if( order == SortOrder.Ascending ){
				order = SortOrder.Descending;
			}
			else {
				order = SortOrder.Ascending;
			}

			this.listViewMail.Sorting = order;
			this.listViewMail.ListViewItemSorter = new ListViewItemComparer(e.Column, order);
		}


		public void ExecuteDelete()
		{
			toolStripMenuItemDelete_Click(null, null);
		}
		/// <summary>
		/// Only changes the local state and icon of the selected items; the server copy is removed
		/// later by DeleteMail.
		/// </summary>
		private void toolStripMenuItemDelete_Click(object sender, EventArgs e)
		{
			foreach( ListViewItem lvitem in this.listViewMail.SelectedItems ){
				MailItem item = (MailItem)lvitem;
				item.State = MAIL_STATE_DELETED;
				item.ImageIndex = MAIL_STATE_DELETED;
			}
		}


		public void ExecuteUnDelete()
		{
			toolStripMenuItemUnDelete_Click(null, null);
		}
		/// <summary>
		/// Items not marked for deletion are left as they are, and unmarked items go back to the
		/// read state, not to unread.
		/// </summary>
		private void toolStripMenuItemUnDelete_Click(object sender, EventArgs e)
		{
			foreach( ListViewItem lvitem in this.listViewMail.SelectedItems ){
				MailItem item = (MailItem)lvitem;
				if( item.State == MAIL_STATE_DELETED ){
					item.State = MAIL_STATE_READED;
					item.ImageIndex = MAIL_STATE_READED;
				}
			}
		}


		private void textBoxMessage_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			Uri uri;
			if( !Uri.TryCreate( e.LinkText, UriKind.Absolute, out uri ) ){
				if( !Uri.TryCreate( "http://" + e.LinkText, UriKind.Absolute, out uri ) ){
					return;
				}
			}
			if( uri.Scheme != Uri.UriSchemeHttp &&
				uri.Scheme != Uri.UriSchemeHttps &&
				uri.Scheme != Uri.UriSchemeMailto ){
				return;
			}
			System.Diagnostics.Process.Start( uri.AbsoluteUri );
		}

		#endregion


		/// <summary>
		/// 状態ごとのメール数
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public int CountMail( int mode )
		{
			int count = 0;
			// Mode 0 is the total count, 1 unread, 2 read and 3 marked for deletion; any other
			// mode returns 0.
			switch( mode ){
				case 0:
					count = this.listViewMail.Items.Count;
					break;
				case 1:
					foreach( ListViewItem lvitem in this.listViewMail.Items ){
						MailItem item = (MailItem)lvitem;
						if( item.State == MAIL_STATE_RECEIVE ) count++;
					}
					break;
				case 2:
					foreach( ListViewItem lvitem in this.listViewMail.Items ){
						MailItem item = (MailItem)lvitem;
						if( item.State == MAIL_STATE_READED ) count++;
					}
					break;
				case 3:
					foreach( ListViewItem lvitem in this.listViewMail.Items ){
						MailItem item = (MailItem)lvitem;
						if( item.State == MAIL_STATE_DELETED ) count++;
					}
					break;

			}

			return count;
		}

		/// <summary>
		/// 最後のメールにループして表示するかどうかのアクセス
		/// </summary>
		public bool RoundCheck
		{
			// Reads the flag straight from the account settings each time.
			get{ return _accountSetting.RoundCheck; }
		}



		/// <summary>
		/// Fires once, 3 seconds after a selection. It marks the item focused at that moment as
		/// read if it is still unread, then disables itself.
		/// </summary>
		private void timerReaded_Tick(object sender, EventArgs e)
		{
			ListViewItem lvitem = this.listViewMail.FocusedItem;
			if( lvitem != null ){
				MailItem item = (MailItem)lvitem;
				if( item.State == MAIL_STATE_RECEIVE ){
					item.State = MAIL_STATE_READED;
					item.ImageIndex = MAIL_STATE_READED;
				}
			}
			timerReaded.Enabled = false;
		}

		public void ExecuteFileSave()
		{
			toolStripMenuItemFileSave_Click(null, null);
		}
		/// <summary>
		/// Reads the focused message's body and saves every attachment into the chosen folder;
		/// without attachments no dialog is shown.
		/// </summary>
		private void toolStripMenuItemFileSave_Click(object sender, EventArgs e)
		{

			ListViewItem lvitem = this.listViewMail.FocusedItem;
			if( lvitem == null ) return;
			MailItem item = (MailItem)lvitem;
			popAccess.ReadBody( item.MailData );

			TKMP.Reader.MailReader mReader = new TKMP.Reader.MailReader( item.MailData.DataStream, false);

			if( 0 != mReader.FileCount ){
				if( this.folderBrowserDialog.ShowDialog() == DialogResult.OK ){

					foreach( TKMP.Reader.File file in mReader.FileCollection ){
						file.FileSave( folderBrowserDialog.SelectedPath );
					}
				}
			}
		}


		public void ExecuteBodySave()
		{
			toolStripMenuItemBodySave_Click(null, null);
		}
		private void toolStripMenuItemBodySave_Click(object sender, EventArgs e)
		{

			ListViewItem lvitem = this.listViewMail.FocusedItem;
			if( lvitem == null ) return;
			MailItem item = (MailItem)lvitem;

			// The body is fetched only after the user confirms a file name.
			if( this.saveFileDialog.ShowDialog() == DialogResult.OK ){	

				popAccess.ReadBody( item.MailData );
				TKMP.Reader.MailReader hReader = new TKMP.Reader.MailReader( item.MailData.HeaderStream, false);
				TKMP.Reader.MailReader mReader = new TKMP.Reader.MailReader( item.MailData.DataStream, false);

				// File.Create replaces any existing file at that path; the raw MainData bytes are
				// written as they are.
				System.IO.FileStream stream = System.IO.File.Create( this.saveFileDialog.FileName );
				stream.Write( mReader.MainData, 0, mReader.MainData.Length );
				stream.Close();

			}

		}

		private void contextMenuStripMailView_Opening(object sender, CancelEventArgs e)
		{
			ListViewItem lvitem = this.listViewMail.FocusedItem;
			if( lvitem == null ) return;
			MailItem item = (MailItem)lvitem;

			// AddMailList sets StateImageIndex between 1 and 9 only for messages with attachments,
			// so an index above 0 enables attachment saving. With no focused item the menu items
			// keep their previous state.
			if( item.StateImageIndex > 0 ){
				contextMenuStripMailView.Items.Find("toolStripMenuItemFileSave", true)[0].Enabled = true;
			} else {
				contextMenuStripMailView.Items.Find("toolStripMenuItemFileSave", true)[0].Enabled = false;
			}
		}

		public void InitReceive()
		{
			// Resets the progress bar and shows the connecting text before a worker starts.
			progressBar.Value = 0;
			this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] 接続中...";
			this.labelStatusText.Refresh();
		}

		public void FinishReceive()
		{
			// Runs after each worker finishes. It clears the message pane, shows the unread count
			// and resets the progress bar.
			this.textBoxMessage.Clear();
			this.textBoxMessage.Refresh();

			this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] 未読：" + CountMail(1).ToString();
			this.labelStatusText.Refresh();
			
			progressBar.Value = 0;
		}

		/// <summary>
		/// Each new message enters the list unread and unflagged, gets a numbered attachment icon,
		/// and has its Subject header shown in the status label.
		/// </summary>
		public void AddMailList( TKMP.Net.MailData mailData )
		{
			MailItem mailItem = new MailItem(mailData);

			mailItem.State = MAIL_STATE_RECEIVE;
			mailItem.ImageIndex = MAIL_STATE_RECEIVE;
			mailItem.DeleteFlag = false;

			
			this.listViewMail.Items.Add(mailItem);
			this.listViewMail.Refresh();

			TKMP.Reader.MailReader mReader = new TKMP.Reader.MailReader( mailData.DataStream, false);
			if( mReader.FileCount > 0 ){

				int fileIndex = 0;
				// The file image list holds indexes 0 to 9, so a count of 1 to 9 selects its
				// numbered icon. More than 9 attachments shows the icon for 9.
				if( mReader.FileCount > 9 ){
					fileIndex = 9;
				} else {
					fileIndex = mReader.FileCount;
				}
				mailItem.StateImageIndex = fileIndex;
			}
			
			TKMP.Reader.MailReader hReader = new TKMP.Reader.MailReader( mailData.HeaderStream, false);
			this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] " + hReader.HeaderCollection["Subject"];
			this.labelStatusText.Refresh();

		}

		#region for backgroundWorkerReceive

		/// <summary>
		/// The worker's argument is the UID array from GetUIDList. Its result is either a message
		/// count or an error string for the completion handler.
		/// </summary>
		private void backgroundWorkerReceive_DoWork(object sender, DoWorkEventArgs e)
		{
			try {
				// A new connection replaces popAccess on every run.
				this.popAccess = new PopAccess( 
											_accountSetting.PopServer,
											_accountSetting.PopPort,
											_accountSetting.PopUserId,
											_accountSetting.PopUserPassword,
											_accountSetting.Apop);

				popAccess.Open();

				// The full server list is reported at progress 0, so the UI thread can flag every
				// list item whose UID is no longer on the server.
				TKMP.Net.MailData[] savedMailList = popAccess.MailList(false, false);
				if( savedMailList != null ){
					this.backgroundWorkerReceive.ReportProgress( 0, savedMailList);
				}
				
				TKMP.Net.MailData[] arrMailData = null;
				// With no known UIDs the full list is fetched; otherwise the known UIDs are passed
				// to NoReadMailList.
				if( e.Argument == null ){
					arrMailData = popAccess.MailList(false, false);
				}
				else {
					string[] curMailList = (string[])e.Argument; 
					if( curMailList.Length == 0 ){
						arrMailData = popAccess.MailList(false, false);
					}
					else {
						arrMailData = popAccess.NoReadMailList( curMailList, false, false );
					}
				}

				if( arrMailData != null ){ 

					int max = arrMailData.Length;
					for( int i = 0; i < arrMailData.Length; i++ ){
						popAccess.ReadHeader( arrMailData[i] );
						popAccess.ReadBody( arrMailData[i] );

						// Math.Max keeps every message report above 0, which is reserved for the
						// server list. With 3 messages the values are 33, 66 and 100. With 200
						// messages the first gives (1*100)/200 = 0, which becomes 1.
						this.backgroundWorkerReceive.ReportProgress( Math.Max( 1, (i+1)*100/max ), arrMailData[i] );
					}
					
					// The result is the count of messages fetched. The completion handler treats
					// any count above zero as new mail, and a failure reports its message.
					e.Result = arrMailData.Length;
				}
				else {
					e.Result = 0;
				}

				popAccess.Close();
			} 
			catch( System.Exception ex ) {
				// A failure returns its message as a string, which the completion handler shows in
				// the status label.
				e.Result = "[" + _accountSetting.AccountName + "] " + ex.Message;
				popAccess.Close();
			}
		}

		private void backgroundWorkerReceive_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try {
				// Progress above 0 carries one fetched message; progress 0 carries the server's
				// MailData array.
				if( e.ProgressPercentage > 0 ){

					this.AddMailList( (TKMP.Net.MailData)e.UserState );
					progressBar.Value = e.ProgressPercentage;

				}
				else {
					// 削除フラグ
					foreach( ListViewItem lvitem in this.listViewMail.Items ){
						MailItem item = (MailItem)lvitem;
						item.DeleteFlag = true;
					}

					// Each item first gets the flag set, and any item whose UID matches a server
					// entry has it cleared again, so only messages gone from the server stay
					// flagged.
					TKMP.Net.MailData[] curMailList = (TKMP.Net.MailData[])e.UserState;

					for( int i = 0; i < curMailList.Length; i++ ){
						foreach( ListViewItem lvitem in this.listViewMail.Items ){
							MailItem item = (MailItem)lvitem;
							if( item.MailData.UID == curMailList[i].UID ){
								item.DeleteFlag = false;
							}
						}
					}

				}
			} 
			catch( System.Exception ex ) {
				this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] " + ex.Message;
			}
		}

		private void backgroundWorkerReceive_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Flagged items are dropped before FinishReceive counts the unread mail.
			DeleteMailList();
			this.FinishReceive();
			if( e.Result is string ){
				this.labelStatusText.Text = (string)e.Result;
			}
			//未読ありでアカウントの状態変更
			if( e.Result is int && (int)e.Result > 0 ){
				_state = ACCOUNT_STATE_NEWMAIL;
			} else {
				_state = ACCOUNT_STATE_NONE;
			}
		}
		#endregion

		#region for backgroundWorkerDelete

		/// <summary>
		/// The argument is the UID array from GetDeleteUIDList. A null result means success, and a
		/// string carries an error.
		/// </summary>
		private void backgroundWorkerDelete_DoWork(object sender, DoWorkEventArgs e)
		{
			try{
				string[] deleteUIDList = (string[])e.Argument;

				int count = 0;
				// Progress 0 is sent before connecting, so the items to remove are flagged on the
				// UI thread. If the deletion fails, the completion handler clears the flags again.
				this.backgroundWorkerDelete.ReportProgress( 0, deleteUIDList );

				this.popAccess = new PopAccess( 
											_accountSetting.PopServer,
											_accountSetting.PopPort,
											_accountSetting.PopUserId,
											_accountSetting.PopUserPassword,
											_accountSetting.Apop );

				popAccess.Open();

				TKMP.Net.MailData[] mailDataList = popAccess.MailList(false, false);

				// Every server message whose UID appears in the argument is deleted. Server
				// messages not in the list are skipped.
				for( int i = 0; i < mailDataList.Length; i++ ){
					

					bool isMatch = false;
					foreach( string uid in deleteUIDList){
						if( mailDataList[i].UID.Equals(uid) == true ){
							isMatch = true;
							break;
						}
					}

					if( isMatch == true ){
						mailDataList[i].Delete();
						// count tracks the deletions done so far. With 4 UIDs the reports are 25,
						// 50, 75 and 100, and Math.Max keeps them above 0.
						this.backgroundWorkerDelete.ReportProgress( Math.Max( 1, (count+1)*100/deleteUIDList.Length ), mailDataList[i] );
						count++;
					}
				}
				
				popAccess.Close();

				// Null tells the completion handler to remove the flagged items from the list.
				e.Result = null;
			}
			catch ( System.Exception ex ){
				e.Result = "[" + _accountSetting.AccountName + "] " + ex.Message;
				popAccess.Close();
			}
		}

		private void backgroundWorkerDelete_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try {
				// Progress above 0 shows the deleted message's UID; progress 0 flags the items to
				// be removed.
				if( e.ProgressPercentage > 0 ){
					progressBar.Value = e.ProgressPercentage;
					this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] " + ((TKMP.Net.MailData)e.UserState).UID;
					this.labelStatusText.Refresh();
				}
				else {
					// 削除フラグ解除
					foreach( ListViewItem lvitem in this.listViewMail.Items ){
						MailItem item = (MailItem)lvitem;
						item.DeleteFlag = false; 

						// An item is flagged only if its UID is in the delete list, so items left
						// unflagged here are kept after a successful run.
						foreach( string uid in (string[])e.UserState ){
							if( item.MailData.UID == uid ){
								item.DeleteFlag = true; 
								break;
							}
						}
					}
				}
			} 
			catch( System.Exception ex ) {
				this.labelStatusText.Text = "[" + _accountSetting.AccountName + "] " + ex.Message;
			}
		}

		private void backgroundWorkerDelete_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A null result means the deletions succeeded, so the flagged items are removed from
			// the list.
			if( e.Result == null ){
				DeleteMailList();
			}
			else {
				// 削除に失敗したメールはサーバーに残っているので、一覧にも残す
				foreach( ListViewItem lvitem in this.listViewMail.Items ){
					((MailItem)lvitem).DeleteFlag = false;
				}
			}
			this.FinishReceive();
			// After FinishReceive has written the unread count, an error message replaces it.
			if( e.Result != null ){
				this.labelStatusText.Text = (string)e.Result;
			}
			// Unlike receiving, a delete run never leaves the account in the new-mail state.
			_state = ACCOUNT_STATE_NONE;
		}
		#endregion


		/// <summary>
		/// アカウントの状態を表すプロパティ
		/// </summary>
		public int State
		{
			// Readable and writable from outside, so callers can reset the state, for example
			// after handling new mail.
			get{ return _state; }
			set{ _state = value; }
		}

	}
}
