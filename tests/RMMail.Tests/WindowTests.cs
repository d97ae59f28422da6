/*
 * Drives the WinForms parts of RMMail: encrypted settings, the column comparer, the main window's
 * account tabs, a MailViewTab receiving, reading and deleting mail against a MailServer, the
 * password dialog and the send window. Config files are written beside the assembly that defines
 * AppSetting, and several tests delete them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using RMMailDataCtrl;
using RMMailUtil;
using RMMailViewCtrl;
using Xunit;

namespace RMMail.Tests
{
	public class WindowTests
	{
		/// <summary>
		/// Key bytes used only to encrypt the account file in MainWindowHoldsAccountTabsByPriority.
		/// </summary>
		private static readonly byte[] Key = new byte[8];

		private static string ConfigPath(string name){
			return Path.Combine(Path.GetDirectoryName(typeof(AppSetting).Assembly.Location), name);
		}

		internal static AccountSetting Account(MailServer server, string name, int priority){
			AccountSetting a = new AccountSetting();
			a.AccountName = name;
			a.Priority = priority;
			a.EmailAddress = "test@localhost";
			a.PersonalName = "テスト";
			a.PopServer = a.SmtpServer = "127.0.0.1";
			// A null server gives the standard POP3 and SMTP ports, 110 and 25, for tests that
			// never connect.
			a.PopPort = server == null ? 110 : server.PopPort;
			a.SmtpPort = server == null ? 25 : server.SmtpPort;
			a.PopUserId = a.SmtpUserId = MailServer.User;
			a.PopUserPassword = a.SmtpUserPassword = MailServer.Password;
			return a;
		}

		private static T Find<T>(Control parent, string name) where T : Control {
			// Searches all nested controls; a missing name throws on the [0] index instead of
			// returning null.
			return (T)parent.Controls.Find(name, true)[0];
		}

		private static void WaitWhile(Func<bool> busy){
			DateTime end = DateTime.Now.AddSeconds(30);
			while(busy() && DateTime.Now < end){
				// DoEvents pumps the message loop so work that reports back to the UI thread can
				// finish. The loop gives up after 30 seconds, and the assertion then fails instead
				// of hanging.
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.False(busy());
		}

		[Fact]
		public void AppSettingIsStoredEncrypted()
		{
			AppSetting setting = new AppSetting("RMMailApp.config");
			setting.RoundCheckTime = 25;
			setting.PasswordString = "パスワード";
			setting.Password = true;
			setting.SaveConfigurationFile();
			AppSetting read = new AppSetting("RMMailApp.config");
			string path = ConfigPath("RMMailApp.config");
			byte[] raw = File.ReadAllBytes(path);
			File.Delete(path);
			Assert.Equal(25, read.RoundCheckTime);
			Assert.Equal("パスワード", read.PasswordString);
			Assert.True(read.Password);
			// The class name would show in plain XML, so its absence shows the file was not
			// written as plain text.
			Assert.DoesNotContain("AppSettingClass", Encoding.UTF8.GetString(raw));
		}

		[Fact]
		public void ComparerSortsColumnBothWays()
		{
			ListViewItem a = new ListViewItem(new[]{ "b", "2024/01/02 10:00:00" });
			ListViewItem b = new ListViewItem(new[]{ "a", "2023/12/31 10:00:00" });
			// Column 1 holds date text, which string comparison orders by time; column 0 compares
			// "b" with "a".
			Assert.True(new ListViewItemComparer(1, SortOrder.Ascending).Compare(a, b) > 0);
			Assert.True(new ListViewItemComparer(1, SortOrder.Descending).Compare(a, b) < 0);
			Assert.True(new ListViewItemComparer(0, SortOrder.Ascending).Compare(a, b) > 0);
		}

		[Fact]
		public void MainWindowHoldsAccountTabsByPriority()
		{
			// The accounts are written in priority order 2 then 1, so the expected tab order comes
			// from Priority and not from file order.
			AccountSettingClass[] accounts = { Account(null, "二番", 2).AccountSettingClass, Account(null, "一番", 1).AccountSettingClass };
			StringWriter sw = new StringWriter();
			new XmlSerializer(typeof(AccountSettingClass[])).Serialize(sw, accounts);
			// The account file is the XML-serialized array, encrypted with Crypt.
			File.WriteAllBytes(ConfigPath("RMMailAccount.config"), Crypt.SimpleEncryptToBinary(sw.ToString(), Key));
			try{
				// global:: is needed because inside RMMail.Tests the name RMMail resolves to the
				// enclosing namespace.
				using(global::RMMail.RMMail form = new global::RMMail.RMMail(new AppSetting("RMMailApp.config"))){
					TabControl tabs = form.Controls.OfType<TabControl>().Single();
					Assert.Equal(new[]{ "一番", "二番" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
					Assert.IsType<MailViewTab>(tabs.TabPages[0].Controls[0]);
				}
			}finally{
				File.Delete(ConfigPath("RMMailAccount.config"));
				File.Delete(ConfigPath("RMMailApp.config"));
			}
		}

		[Fact]
		public void MailViewTabReceivesAndDeletes()
		{
			using(MailServer server = new MailServer())
			using(Form form = new Form()){
				server.Deliver("1.m", MailAccessTests.Multipart);
				server.Deliver("2.m", "From: two@example.com\nSubject: two\nDate: Tue, 02 Jan 2024 09:00:00 +0000\n\n2\n");
				AccountSetting account = Account(server, "a", 0);
				MailViewTab tab = new MailViewTab(account, new AppSetting("RMMailApp.config"));
				form.Controls.Add(tab);
				form.Show();
				tab.ReceiveMail();
				WaitWhile(() => tab.State == MailViewTab.ACCOUNT_STATE_RECEIVING);
				Assert.Equal(MailViewTab.ACCOUNT_STATE_NEWMAIL, tab.State);
				MailItem first = tab.listViewMail.Items.Cast<MailItem>().Single(i => i.Text == "日本語");
				Assert.Contains("from@example.com", first.SubItems[1].Text);
				// The test expects image index 1 on the new mail and two mails counted for state
				// 1.
				Assert.Equal(1, first.StateImageIndex);
				Assert.Equal(2, tab.CountMail(1));

				// 選択したメールの本文と添付ファイルを表示し、3秒後に既読にする
				first.Focused = true;
				first.Selected = true;
				string text = Find<RichTextBox>(tab, "textBoxMessage").Text;
				Assert.Contains("本文です", text);
				Assert.Contains("a.bin", text);
				WaitWhile(() => tab.CountMail(1) == 2);
				Assert.Equal(1, first.State);

				// 2回目の受信は新しいメールだけを加え、サーバーから消えたメールを外す
				File.Delete(Directory.GetFiles(Path.Combine(server.Folder, "Maildir", "cur"), "1.m*")[0]);
				server.Deliver("3.m", "Subject: three\n\n3\n");
				server.Deliver("4.m", "Subject: four\n\n4\n");
				tab.ReceiveMail();
				WaitWhile(() => tab.State == MailViewTab.ACCOUNT_STATE_RECEIVING);
				// The texts are sorted before comparing because the list's row order is not under
				// test.
				Assert.Equal(new[]{ "four", "three", "two" }, tab.listViewMail.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s).ToArray());

				// 並んだ2通に削除チェックを付けてサーバーから削除する
				foreach(ListViewItem item in tab.listViewMail.Items){
					// Every row except "two" is selected before ExecuteDelete and DeleteMail, so
					// one message should remain on the server.
					item.Selected = item.Text != "two";
				}
				tab.ExecuteDelete();
				tab.DeleteMail();
				WaitWhile(() => tab.State == MailViewTab.ACCOUNT_STATE_DELETING);
				Assert.Equal("two", tab.listViewMail.Items.Cast<ListViewItem>().Single().Text);
				Assert.Single(server.Messages());

				// 削除に失敗したときはチェックしたメールを一覧に残し、エラーを表示する
				tab.listViewMail.Items[0].Selected = true;
				tab.ExecuteDelete();
				// The password is changed, after marking, on the account object the tab was built
				// with, so the test expects DeleteMail's logon to fail.
				account.PopUserPassword = "wrong";
				tab.DeleteMail();
				WaitWhile(() => tab.State == MailViewTab.ACCOUNT_STATE_DELETING);
				Assert.Equal("two", tab.listViewMail.Items.Cast<ListViewItem>().Single().Text);
				Assert.Contains("接続できません", Find<Label>(tab, "labelStatusText").Text);
			}
			// Removed after both using blocks end, so only once the form and the server are
			// disposed.
			File.Delete(ConfigPath("RMMailApp.config"));
		}

		[Fact]
		public void PasswordDialogGivesTypedPassword()
		{
			using(RMMailPassword pw = new RMMailPassword()){
				pw.Show();
				Find<TextBox>(pw, "textBoxPassword").Text = "abc";
				Find<Button>(pw, "buttonConfirm").PerformClick();
				// PerformClick runs the confirm handler synchronously, so the property is set when
				// it is read.
				Assert.Equal("abc", pw.PasswordString);
			}
		}

		[Fact]
		public void SendWindowSendsMail()
		{
			using(MailServer server = new MailServer())
			using(RMMailSend send = new RMMailSend(Account(server, "a", 0))){
				send.Show();
				// Mixes a "name<address>" entry and a bare address, separated by a comma.
				Find<TextBox>(send, "textBoxTo").Text = "宛先一<a@localhost>, b@localhost";
				Find<TextBox>(send, "textBoxCc").Text = "c@localhost";
				Find<TextBox>(send, "textBoxBcc").Text = "d@localhost";
				Find<TextBox>(send, "textBoxSubject").Text = "日本語の件名";
				Find<TextBox>(send, "textBoxBody").Text = "本文";
				Find<Button>(send, "buttonSend").PerformClick();

				// Single expects exactly one stored copy, although the mail has four recipients.
				string message = server.Messages().Single();
				TKMP.Reader.MailReader reader = new TKMP.Reader.MailReader(new MemoryStream(Encoding.UTF8.GetBytes(message)), false);
				Assert.Equal("日本語の件名", reader.HeaderCollection["Subject"]);
				Assert.Contains("宛先一", reader.HeaderCollection["To"]);
				Assert.Contains("b@localhost", reader.HeaderCollection["To"]);
				Assert.Contains("c@localhost", reader.HeaderCollection["Cc"]);
				Assert.Null(reader.HeaderCollection["Bcc"]);
				Assert.Contains("d@localhost", reader.HeaderCollection["X-Envelope-To"]);
				// The window must be disposed or hidden once sending finishes.
				Assert.True(send.IsDisposed || !send.Visible);
			}
		}
	}
}
