/*
 * Runs a Python script as the POP3 and SMTP server for one test. The constructor starts it on two
 * free loopback ports with its own temp folder, Deliver and Messages reach the Maildir there
 * directly, and Dispose stops the script before deleting the folder. The assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RMMail.Tests
{
	/// <summary>stubs/mailserver で起動するテスト用のPOP3/SMTPサーバー(1テスト1つ)</summary>
	public sealed class MailServer : IDisposable
	{
		public const string User = "test", Password = "secret";
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "rmmail-" + Guid.NewGuid().ToString("N"));
		public readonly int PopPort = FreePort(), SmtpPort = FreePort();

		public MailServer(){ Run("start " + Folder + " " + PopPort + " " + SmtpPort); }

		public void Dispose(){
			Run("stop " + Folder);
			Directory.Delete(Folder, true);
		}

		/// <summary>生のメールをメールボックスへ直接置きます</summary>
		public void Deliver(string name, string message){
			System.IO.File.WriteAllText(Path.Combine(Folder, "Maildir", "new", name), message.Replace("\n", "\r\n"));
		}

		/// <summary>メールボックスにあるメールの全文</summary>
		public string[] Messages(){
			string[] files = Directory.GetFiles(Path.Combine(Folder, "Maildir"), "*", SearchOption.AllDirectories);
			// Matching "/new/" and "/cur/" relies on "/" as the path separator, as does launching
			// /usr/bin/python3.
			return Array.ConvertAll(Array.FindAll(files, f => f.Contains("/new/") || f.Contains("/cur/")), System.IO.File.ReadAllText);
		}

		private static int FreePort(){
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private static void Run(string args){
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while(!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
			Process p = Process.Start(new ProcessStartInfo("/usr/bin/python3", Path.Combine(dir, "stubs", "mailserver", "mailserver") + " " + args){ UseShellExecute = false });
			p.WaitForExit();
			// The call waits for the script to exit, so start and stop have finished when the
			// constructor or Dispose returns, and a non-zero exit code becomes an exception.
			if(p.ExitCode != 0) throw new Exception("mailserver " + args + " failed");
		}
	}
}
