/*
 * Runs the main window. At startup it loads the encrypted account list and gives each account a
 * tab holding a MailViewTab. Toolbar commands go to the selected tab or to every tab. Account
 * edits go through the RMMailSetting dialog; after that the tabs are re-sorted by Priority and the
 * whole list is written back to the account file. Two timers read the same tabs: one receives mail
 * on an interval for accounts with RoundCheck set, and the other checks the new-mail state every
 * second to drive the tray icon, balloon and sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using RMMailUtil;
using RMMailViewCtrl;

namespace RMMail
{
	/// <summary>
	/// メインウィンドウです。アカウントごとのタブとツールバー、通知アイコンを持ちます。
	/// </summary>
	public class RMMail : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton toolStripButtonReceive;
		private System.Windows.Forms.ToolStripButton toolStripButtonReceiveAll;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
		private System.Windows.Forms.ToolStripButton toolStripButtonUnDelete;
		private System.Windows.Forms.ToolStripButton toolStripButtonDeleteMail;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton toolStripButtonBodySave;
		private System.Windows.Forms.ToolStripButton toolStripButtonFileSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton toolStripButtonNewMail;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton toolStripButtonSetting;
		private System.Windows.Forms.ToolStripButton toolStripButtonAccountAdd;
		private System.Windows.Forms.ToolStripButton toolStripButtonAccountEdit;
		private System.Windows.Forms.ToolStripButton toolStripButtonAccountDelete;
		private System.Windows.Forms.TabControl tabControlAccount;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripNotify;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
		private System.Windows.Forms.Timer timerRoundCheck;
		private System.Windows.Forms.Timer timerNotify;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/*	アカウント設定ファイル(RMMailApp.config と同じフォルダ)	*/
		private const string ACCOUNT_FILE="RMMailAccount.config";
		/// <summary>
		/// Key handed to Crypt both when LoadAccounts decrypts and when SaveAccounts encrypts, so a
		/// saved file loads again only with the same bytes.
		/// </summary>
		private byte[] _key=new byte[]{0,0,0,0,0,0,0,0};
		private AppSetting _appSetting;
		private bool _exit=false;		//	終了メニューで閉じる
		/// <summary>
		/// Holds the result of the previous timerNotify tick, so the balloon and sound fire only
		/// when the state goes from no new mail to new mail.
		/// </summary>
		private bool _notified=false;	//	新着を通知済み

		public RMMail(AppSetting appSetting)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Must be set before LoadAccounts, which asks _appSetting whether the account file
			// exists.
			_appSetting=appSetting;
			this.Icon=Properties.Resources.web;
			this.notifyIcon.Icon=Properties.Resources.web;
			LoadAccounts();
			SetRoundCheck();
			if(_appSetting.RunMinimize){
				this.WindowState=FormWindowState.Minimized;
			}
		}

		#region Windows フォーム デザイナ 生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonReceive = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonReceiveAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonUnDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDeleteMail = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonBodySave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFileSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonNewMail = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonSetting = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAccountAdd = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAccountEdit = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAccountDelete = new System.Windows.Forms.ToolStripButton();
			this.tabControlAccount = new System.Windows.Forms.TabControl();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStripNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this.timerRoundCheck = new System.Windows.Forms.Timer(this.components);
			this.timerNotify = new System.Windows.Forms.Timer(this.components);
			this.toolStrip.SuspendLayout();
			this.contextMenuStripNotify.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonReceive,
			this.toolStripButtonReceiveAll,
			this.toolStripSeparator1,
			this.toolStripButtonDelete,
			this.toolStripButtonUnDelete,
			this.toolStripButtonDeleteMail,
			this.toolStripSeparator2,
			this.toolStripButtonBodySave,
			this.toolStripButtonFileSave,
			this.toolStripSeparator3,
			this.toolStripButtonNewMail,
			this.toolStripSeparator4,
			this.toolStripButtonSetting,
			this.toolStripButtonAccountAdd,
			this.toolStripButtonAccountEdit,
			this.toolStripButtonAccountDelete});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(584, 25);
			this.toolStrip.TabIndex = 0;
			// 
			// toolStripButtonReceive
			// 
			this.toolStripButtonReceive.Name = "toolStripButtonReceive";
			this.toolStripButtonReceive.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonReceive.Image = Properties.Resources.play_right_w;
			this.toolStripButtonReceive.Text = "受信";
			this.toolStripButtonReceive.Click += new System.EventHandler(this.toolStripButtonReceive_Click);
			// 
			// toolStripButtonReceiveAll
			// 
			this.toolStripButtonReceiveAll.Name = "toolStripButtonReceiveAll";
			this.toolStripButtonReceiveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonReceiveAll.Image = Properties.Resources.fast_right_w;
			this.toolStripButtonReceiveAll.Text = "全アカウント受信";
			this.toolStripButtonReceiveAll.Click += new System.EventHandler(this.toolStripButtonReceiveAll_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// toolStripButtonDelete
			// 
			this.toolStripButtonDelete.Name = "toolStripButtonDelete";
			this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDelete.Image = Properties.Resources.mail_del_w;
			this.toolStripButtonDelete.Text = "削除チェック";
			this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
			// 
			// toolStripButtonUnDelete
			// 
			this.toolStripButtonUnDelete.Name = "toolStripButtonUnDelete";
			this.toolStripButtonUnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonUnDelete.Image = Properties.Resources.undo_w;
			this.toolStripButtonUnDelete.Text = "削除チェック取消";
			this.toolStripButtonUnDelete.Click += new System.EventHandler(this.toolStripButtonUnDelete_Click);
			// 
			// toolStripButtonDeleteMail
			// 
			this.toolStripButtonDeleteMail.Name = "toolStripButtonDeleteMail";
			this.toolStripButtonDeleteMail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDeleteMail.Image = Properties.Resources.delete_r;
			this.toolStripButtonDeleteMail.Text = "サーバから削除";
			this.toolStripButtonDeleteMail.Click += new System.EventHandler(this.toolStripButtonDeleteMail_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// toolStripButtonBodySave
			// 
			this.toolStripButtonBodySave.Name = "toolStripButtonBodySave";
			this.toolStripButtonBodySave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonBodySave.Image = Properties.Resources.copy_w;
			this.toolStripButtonBodySave.Text = "ファイルへ保存";
			this.toolStripButtonBodySave.Click += new System.EventHandler(this.toolStripButtonBodySave_Click);
			// 
			// toolStripButtonFileSave
			// 
			this.toolStripButtonFileSave.Name = "toolStripButtonFileSave";
			this.toolStripButtonFileSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFileSave.Image = Properties.Resources.bookmark_bl_b;
			this.toolStripButtonFileSave.Text = "添付ファイル保存";
			this.toolStripButtonFileSave.Click += new System.EventHandler(this.toolStripButtonFileSave_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// toolStripButtonNewMail
			// 
			this.toolStripButtonNewMail.Name = "toolStripButtonNewMail";
			this.toolStripButtonNewMail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonNewMail.Image = Properties.Resources.mail_new_w;
			this.toolStripButtonNewMail.Text = "新規メール";
			this.toolStripButtonNewMail.Click += new System.EventHandler(this.toolStripButtonNewMail_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			// 
			// toolStripButtonSetting
			// 
			this.toolStripButtonSetting.Name = "toolStripButtonSetting";
			this.toolStripButtonSetting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSetting.Image = Properties.Resources.property_w;
			this.toolStripButtonSetting.Text = "設定";
			this.toolStripButtonSetting.Click += new System.EventHandler(this.toolStripButtonSetting_Click);
			// 
			// toolStripButtonAccountAdd
			// 
			this.toolStripButtonAccountAdd.Name = "toolStripButtonAccountAdd";
			this.toolStripButtonAccountAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAccountAdd.Image = Properties.Resources.tab_new_w;
			this.toolStripButtonAccountAdd.Text = "アカウント追加";
			this.toolStripButtonAccountAdd.Click += new System.EventHandler(this.toolStripButtonAccountAdd_Click);
			// 
			// toolStripButtonAccountEdit
			// 
			this.toolStripButtonAccountEdit.Name = "toolStripButtonAccountEdit";
			this.toolStripButtonAccountEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAccountEdit.Image = Properties.Resources.mail_search_w;
			this.toolStripButtonAccountEdit.Text = "アカウント編集";
			this.toolStripButtonAccountEdit.Click += new System.EventHandler(this.toolStripButtonAccountEdit_Click);
			// 
			// toolStripButtonAccountDelete
			// 
			this.toolStripButtonAccountDelete.Name = "toolStripButtonAccountDelete";
			this.toolStripButtonAccountDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAccountDelete.Image = Properties.Resources.tab_del_w;
			this.toolStripButtonAccountDelete.Text = "アカウント削除";
			this.toolStripButtonAccountDelete.Click += new System.EventHandler(this.toolStripButtonAccountDelete_Click);
			// 
			// tabControlAccount
			// 
			this.tabControlAccount.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlAccount.Location = new System.Drawing.Point(0, 25);
			this.tabControlAccount.Name = "tabControlAccount";
			this.tabControlAccount.SelectedIndex = 0;
			this.tabControlAccount.Size = new System.Drawing.Size(584, 437);
			this.tabControlAccount.TabIndex = 1;
			this.tabControlAccount.SelectedIndexChanged += new System.EventHandler(this.tabControlAccount_SelectedIndexChanged);
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenuStrip = this.contextMenuStripNotify;
			this.notifyIcon.Text = "RMMail";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// contextMenuStripNotify
			// 
			this.contextMenuStripNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemExit});
			this.contextMenuStripNotify.Name = "contextMenuStripNotify";
			this.contextMenuStripNotify.ShowImageMargin = false;
			this.contextMenuStripNotify.Size = new System.Drawing.Size(76, 26);
			// 
			// toolStripMenuItemExit
			// 
			this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
			this.toolStripMenuItemExit.Size = new System.Drawing.Size(75, 22);
			this.toolStripMenuItemExit.Text = "終了";
			this.toolStripMenuItemExit.Click += new System.EventHandler(this.toolStripMenuItemExit_Click);
			// 
			// timerRoundCheck
			// 
			this.timerRoundCheck.Tick += new System.EventHandler(this.timerRoundCheck_Tick);
			// 
			// timerNotify
			// 
			this.timerNotify.Enabled = true;
			this.timerNotify.Interval = 1000;
			this.timerNotify.Tick += new System.EventHandler(this.timerNotify_Tick);
			// 
			// RMMail
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 462);
			this.Controls.Add(this.tabControlAccount);
			this.Controls.Add(this.toolStrip);
			this.Name = "RMMail";
			this.Text = "RMMail";
			this.Activated += new System.EventHandler(this.RMMail_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RMMail_FormClosing);
			this.Shown += new System.EventHandler(this.RMMail_Shown);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.contextMenuStripNotify.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region アカウント

		/*	アカウント設定ファイルのパス	*/
		private string GetAccountFilePath(){
			// Uses the folder of the assembly that defines AppSetting rather than the working
			// directory, so the path does not depend on where the program was started.
			return Path.Combine(Path.GetDirectoryName(typeof(AppSetting).Assembly.Location),ACCOUNT_FILE);
		}
		/*	アカウント設定ファイルを読み込みタブを作る	*/
		private void LoadAccounts(){
			// No file means no tabs are created; the toolbar handlers all cope with there being no
			// selected tab.
			if(!_appSetting.Exists(ACCOUNT_FILE)){
				return;
			}
			XmlSerializer x=new XmlSerializer(typeof(AccountSettingClass[]));
			byte[] buff=File.ReadAllBytes(GetAccountFilePath());
			// Decrypts the whole file to an XML string and deserializes an array; nothing here
			// catches, so any exception from decrypting or deserializing escapes the constructor.
			AccountSettingClass[] accounts=(AccountSettingClass[])x.Deserialize(new StringReader(Crypt.SimpleDecryptToString(buff,_key)));
			foreach(AccountSettingClass account in accounts){
				AccountSetting accountSetting=new AccountSetting();
				accountSetting.AccountSettingClass=account;
				// Tabs are added in file order; ArrangeTabs then sorts them by Priority.
				AddTab(accountSetting);
			}
			ArrangeTabs();
		}
		/*	アカウント設定ファイルへ保存	*/
		private void SaveAccounts(){
			List<AccountSettingClass> accounts=new List<AccountSettingClass>();
			// Collects accounts in the current tab order, which after ArrangeTabs is Priority
			// order; each page's Tag must be its AccountSetting.
			foreach(TabPage page in tabControlAccount.TabPages){
				accounts.Add(((AccountSetting)page.Tag).AccountSettingClass);
			}
			XmlSerializer x=new XmlSerializer(typeof(AccountSettingClass[]));
			StringWriter sw=new StringWriter();
			x.Serialize(sw,accounts.ToArray());
			// The file is overwritten as a whole each time, with no merge against what is on disk.
			File.WriteAllBytes(GetAccountFilePath(),Crypt.SimpleEncryptToBinary(sw.ToString(),_key));
		}
		/*	アカウントのタブを追加	*/
		private void AddTab(AccountSetting accountSetting){
			TabPage page=new TabPage(accountSetting.AccountName);
			page.Tag=accountSetting;
			// CurrentTab and AllTabs read Controls[0] of the page, so the MailViewTab must stay
			// the page's first control.
			page.Controls.Add(new MailViewTab(accountSetting,_appSetting));
			tabControlAccount.TabPages.Add(page);
		}
		/*	タブを優先度の順に並べ、タブ名をアカウント名にする	*/
		private void ArrangeTabs(){
			TabPage selected=tabControlAccount.SelectedTab;
			// OrderBy is stable, so equal priorities keep their present order: A=2, B=0, C=2 sorts
			// to B, A, C.
			TabPage[] pages=tabControlAccount.TabPages.Cast<TabPage>().OrderBy(p=>((AccountSetting)p.Tag).Priority).ToArray();
			//	Mono では選択中のタブを外すと例外になるので、先に選択を外す
			tabControlAccount.SelectedIndex=-1;
			tabControlAccount.TabPages.Clear();
			foreach(TabPage page in pages){
				// Titles are refreshed here because an edit may have renamed the account.
				page.Text=((AccountSetting)page.Tag).AccountName;
				tabControlAccount.TabPages.Add(page);
			}
			// The same TabPage objects are re-added, so the saved reference still matches and the
			// earlier selection comes back.
			if(selected!=null){
				tabControlAccount.SelectedTab=selected;
			}
		}
		/*	表示中のアカウントのタブ	*/
		private MailViewTab CurrentTab{
			get{
				if(tabControlAccount.SelectedTab==null){
					return null;
				}
				// The cast throws if the page's first control is not a MailViewTab.
				return (MailViewTab)tabControlAccount.SelectedTab.Controls[0];
			}
		}
		/*	全てのアカウントのタブ	*/
		private IEnumerable<MailViewTab> AllTabs{
			get{return tabControlAccount.TabPages.Cast<TabPage>().Select(p=>(MailViewTab)p.Controls[0]);}
		}
		/*	設定ダイアログで編集する	*/
		private bool EditSetting(object setting){
			using(RMMailSetting dlg=new RMMailSetting(setting)){
				// Only OK counts as accepted; on any other close the dialog rolls the object back,
				// so callers save only when this returns true.
				return dlg.ShowDialog(this)==DialogResult.OK;
			}
		}

		#endregion

		#region ツールバー

		private void toolStripButtonReceive_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.ReceiveMail();
		}

		private void toolStripButtonReceiveAll_Click(object sender, EventArgs e)
		{
			// Receives for every tab whatever its RoundCheck flag, unlike timerRoundCheck_Tick.
			foreach(MailViewTab tab in AllTabs) tab.ReceiveMail();
		}

		private void toolStripButtonDelete_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.ExecuteDelete();
		}

		private void toolStripButtonUnDelete_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.ExecuteUnDelete();
		}

		private void toolStripButtonDeleteMail_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.DeleteMail();
		}

		private void toolStripButtonBodySave_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.ExecuteBodySave();
		}

		private void toolStripButtonFileSave_Click(object sender, EventArgs e)
		{
			if(CurrentTab!=null) CurrentTab.ExecuteFileSave();
		}

		private void toolStripButtonNewMail_Click(object sender, EventArgs e)
		{
			if(tabControlAccount.SelectedTab!=null){
				// Opens a modeless composer owned by this form for the selected account, so
				// several can be open at once.
				new RMMailSend((AccountSetting)tabControlAccount.SelectedTab.Tag).Show(this);
			}
		}

		private void toolStripButtonSetting_Click(object sender, EventArgs e)
		{
			if(EditSetting(_appSetting)){
				// Saving and resetting the timer happen only after OK, so a changed interval takes
				// effect at once.
				_appSetting.SaveConfigurationFile();
				SetRoundCheck();
			}
		}

		private void toolStripButtonAccountAdd_Click(object sender, EventArgs e)
		{
			AccountSetting accountSetting=new AccountSetting();
			accountSetting.AccountName="新しいアカウント";
			// Priority is set to the current tab count, e.g. 3 with three tabs, so the new account
			// sorts after those numbered 0 to 2.
			accountSetting.Priority=tabControlAccount.TabCount;
			accountSetting.PopPort=110;
			accountSetting.SmtpPort=25;
			if(EditSetting(accountSetting)){
				// A cancelled dialog creates and saves nothing.
				AddTab(accountSetting);
				ArrangeTabs();
				SaveAccounts();
			}
		}

		private void toolStripButtonAccountEdit_Click(object sender, EventArgs e)
		{
			// Tag is the AccountSetting itself, so the dialog edits it in place; ArrangeTabs then
			// applies a changed name or Priority.
			if(tabControlAccount.SelectedTab!=null && EditSetting(tabControlAccount.SelectedTab.Tag)){
				ArrangeTabs();
				SaveAccounts();
			}
		}

		private void toolStripButtonAccountDelete_Click(object sender, EventArgs e)
		{
			TabPage page=tabControlAccount.SelectedTab;
			if(page==null){
				return;
			}
			if(MessageBox.Show("アカウント「"+page.Text+"」を削除しますか？","アカウント削除",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes){
				// Selection is cleared before the selected page is removed, as ArrangeTabs does
				// for the same reason.
				tabControlAccount.SelectedIndex=-1;
				tabControlAccount.TabPages.Remove(page);
				page.Dispose();
				if(tabControlAccount.TabCount>0){
					// Selects the first remaining tab, or leaves none selected after the last
					// account is deleted.
					tabControlAccount.SelectedIndex=0;
				}
				SaveAccounts();
			}
		}

		#endregion

		#region 定周期受信と通知

		/*	定周期処理の設定	*/
		private void SetRoundCheck(){
			// Stopped first so that a disabled setting or a time of zero leaves it off, and so a
			// new interval starts counting afresh.
			timerRoundCheck.Enabled=false;
			if(_appSetting.RoundCheck && _appSetting.RoundCheckTime>0){
				// RoundCheckTime is in minutes: 5 gives 300000 ms.
				timerRoundCheck.Interval=_appSetting.RoundCheckTime*60000;
				timerRoundCheck.Enabled=true;
			}
		}

		private void timerRoundCheck_Tick(object sender, EventArgs e)
		{
			foreach(MailViewTab tab in AllTabs){
				// Only accounts with their own RoundCheck flag set are polled.
				if(tab.RoundCheck) tab.ReceiveMail();
			}
		}

		/*	新着のあるアカウントがあれば通知アイコンを変え、ポップアップとサウンドで知らせる	*/
		private void timerNotify_Tick(object sender, EventArgs e)
		{
			// True while any tab is in the new-mail state.
			bool newMail=AllTabs.Any(tab=>tab.State==MailViewTab.ACCOUNT_STATE_NEWMAIL);
			// Balloon and sound happen only on the tick where new mail first appears, not on every
			// tick while it remains.
			if(newMail && !_notified){
				if(_appSetting.PopUp){
					notifyIcon.ShowBalloonTip(5000,"RMMail","新着メールがあります",ToolTipIcon.Info);
				}
				if(_appSetting.Wav){
					try{
						new System.Media.SoundPlayer(_appSetting.WavPath).Play();
					}catch(Exception){
						//	再生できないサウンドは無視する
					}
				}
			}
			// The icon is swapped only on a change: false to true shows the attention icon, and
			// true to false restores the normal one.
			if(newMail!=_notified){
				notifyIcon.Icon=newMail ? Properties.Resources.web_attention : Properties.Resources.web;
			}
			_notified=newMail;
		}

		/*	表示したアカウントの新着状態を解除	*/
		private void ResetState(){
			// Clears only the visible account's new-mail state; once no tab has it, the next
			// notify tick restores the normal icon.
			if(CurrentTab!=null && CurrentTab.State==MailViewTab.ACCOUNT_STATE_NEWMAIL){
				CurrentTab.State=MailViewTab.ACCOUNT_STATE_NONE;
			}
		}

		private void tabControlAccount_SelectedIndexChanged(object sender, EventArgs e)
		{
			ResetState();
		}

		private void RMMail_Activated(object sender, EventArgs e)
		{
			ResetState();
		}

		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			// With an external app configured, double-click launches it instead of restoring this
			// window, and a launch failure is shown as a message.
			if(_appSetting.ExtApp){
				try{
					System.Diagnostics.Process.Start(_appSetting.ExtAppPath);
				}catch(Exception ex){
					MessageBox.Show(ex.Message,"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				return;
			}
			// Show covers a hidden form; then the window is restored from minimized and brought to
			// the front.
			this.Show();
			this.WindowState=FormWindowState.Normal;
			this.Activate();
		}

		#endregion

		private void RMMail_Shown(object sender, EventArgs e)
		{
			if(_appSetting.RunReceive){
				// Reuses the receive-all handler, so receiving at startup covers every account.
				toolStripButtonReceiveAll_Click(sender,e);
			}
		}

		private void RMMail_FormClosing(object sender, FormClosingEventArgs e)
		{
			//	閉じるボタンでは最小化する
			if(_appSetting.CloseMinimize && !_exit && e.CloseReason==CloseReason.UserClosing){
				// Only a user close with CloseMinimize set and no exit flag is cancelled; other
				// close reasons and the tray exit go through.
				e.Cancel=true;
				this.WindowState=FormWindowState.Minimized;
			}
		}

		private void toolStripMenuItemExit_Click(object sender, EventArgs e)
		{
			// Must be set before Close so that RMMail_FormClosing lets the close proceed.
			_exit=true;
			Close();
		}
	}
}
