/*
 * Exercises PopAccess, SmtpAccess and MailReader end to end. Each network test starts its own
 * MailServer, puts raw messages into its mailbox or sends them through SMTP, then reads them back
 * over POP3 and checks decoded headers, body text and attachments. The last test needs no server
 * and parses the shared multipart message from memory.
 */
using System;
using System.Collections;
using System.IO;
using RMMailDataCtrl;
using TKMP.Net;
using TKMP.Reader;
using Xunit;

namespace RMMail.Tests
{
	public class MailAccessTests
	{
		/// <summary>
		/// Raw multipart message with an encoded-word Subject, a UTF-8 text part and one base64
		/// attachment named a.bin; WindowTests delivers it too.
		/// </summary>
		internal const string Multipart = @"From: 差出人 <from@example.com>
To: test@localhost
Subject: =?ISO-2022-JP?B?GyRCRnxLXDhsGyhC?=
Date: Mon, 01 Jan 2024 09:05:00 +0900
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""XX""

--XX
Content-Type: text/plain; charset=utf-8

本文です
--XX
Content-Type: application/octet-stream
Content-Disposition: attachment; filename=a.bin
Content-Transfer-Encoding: base64

AAECAw==
--XX--
";

		/// <summary>
		/// Runs once with the last PopAccess argument false and once with it true, the value named
		/// apop.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PopAccessListsReadsAndDeletes(bool apop)
		{
			using(MailServer server = new MailServer()){
				server.Deliver("1.m", Multipart);
				server.Deliver("2.m", "Subject: two\n\nsecond\n");
				PopAccess pop = new PopAccess("127.0.0.1", server.PopPort, MailServer.User, MailServer.Password, apop);
				pop.Open();
				// After MailList(true, true) the test reads both HeaderStream and DataStream,
				// while after MailList(true, false) it reads only HeaderStream.
				MailData[] mails = pop.MailList(true, true);
				Assert.Equal(2, mails.Length);
				Assert.Equal("日本語", new MailReader(mails[0].HeaderStream, false).HeaderCollection["Subject"]);
				Assert.Equal("本文です", new MailReader(mails[0].DataStream, false).MainText.Trim());
				// Delete only marks the message; the second session seeing one mail shows that the
				// removal took effect when Close ended the first.
				mails[0].Delete();
				pop.Close();

				pop.Open();
				mails = pop.MailList(true, false);
				Assert.Single(mails);
				Assert.Equal("two", new MailReader(mails[0].HeaderStream, false).HeaderCollection["Subject"]);
				pop.Close();
			}
		}

		[Fact]
		public void WrongPasswordGivesOpenError()
		{
			using(MailServer server = new MailServer()){
				PopAccess pop = new PopAccess("127.0.0.1", server.PopPort, MailServer.User, "wrong", false);
				// Assert.Throws needs the exact type Exception, so a subclass thrown by Open would
				// fail the test.
				Exception e = Assert.Throws<Exception>(() => pop.Open());
				Assert.StartsWith("サーバに接続できません", e.Message);
			}
		}

		[Fact]
		public void NoReadMailListLeavesOutKnownUids()
		{
			using(MailServer server = new MailServer()){
				server.Deliver("1.m", "Subject: one\n\n1\n");
				server.Deliver("2.m", "Subject: two\n\n2\n");
				PopAccess pop = new PopAccess("127.0.0.1", server.PopPort, MailServer.User, MailServer.Password, false);
				pop.Open();
				MailData[] all = pop.MailList(false, false);
				// Passing the first UID as already known must leave only the other message, and
				// the test expects its header to be loaded.
				MailData[] unread = pop.NoReadMailList(new string[]{ all[0].UID }, true, false);
				pop.Close();
				Assert.Single(unread);
				Assert.Equal(all[1].UID, unread[0].UID);
				Assert.NotNull(unread[0].HeaderStream);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SmtpAccessSendsWithAuth(bool popBeforeSmtp)
		{
			using(MailServer server = new MailServer()){
				// Each Hashtable maps an address to a display name, or to null when there is none.
				Hashtable to = new Hashtable(){ { "test@localhost", "宛先" } };
				Hashtable cc = new Hashtable(){ { "cc@localhost", null } };
				Hashtable bcc = new Hashtable(){ { "bcc@localhost", null } };
				PopAccess pop = new PopAccess("127.0.0.1", server.PopPort, MailServer.User, MailServer.Password, false);
				new SmtpAccess("127.0.0.1", server.SmtpPort, MailServer.User, MailServer.Password, true, popBeforeSmtp, pop.GetPopClient())
					.Open("me@localhost", "自分", to, cc, bcc, "件名テスト", "こんにちは");

				pop.Open();
				// Index 0 is the sent mail because this server's folder is new and nothing else
				// was delivered to it.
				MailData mail = pop.MailList(true, true)[0];
				pop.Close();
				MailReader reader = new MailReader(mail.DataStream, false);
				Assert.Equal("件名テスト", reader.HeaderCollection["Subject"]);
				Assert.Equal("こんにちは", reader.MainText.Trim());
				Assert.Contains("自分", reader.HeaderCollection["From"]);
				Assert.Contains("宛先", reader.HeaderCollection["To"]);
				Assert.Contains("cc@localhost", reader.HeaderCollection["Cc"]);
				// The Bcc address must not appear as a header, yet it must have been an envelope
				// recipient, which the test reads from X-Envelope-To.
				Assert.Null(reader.HeaderCollection["Bcc"]);
				Assert.Contains("bcc@localhost", reader.HeaderCollection["X-Envelope-To"]);
			}
		}

		[Fact]
		public void MailReaderGivesAttachmentAndSavesIt()
		{
			MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Multipart));
			MailReader reader = new MailReader(stream, false);
			Assert.Equal(1, reader.FileCount);
			TKMP.Reader.File file = reader.FileCollection[0];
			Assert.Equal("a.bin", file.FileName);
			Assert.Equal(4, file.FileSize);
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			file.FileSave(folder);
			Assert.Equal(new byte[]{ 0, 1, 2, 3 }, System.IO.File.ReadAllBytes(Path.Combine(folder, "a.bin")));
			Directory.Delete(folder, true);
			// 同じストリームから作り直しても読める
			Assert.Equal("本文です", new MailReader(stream, false).MainText.Trim());
		}
	}
}
