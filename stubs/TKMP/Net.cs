// スタブ: 入手できない外部メールコンポーネント TKMP の TKMP.Net 名前空間の代わりです。
// RMMail が呼ぶメンバーだけを持ち、POP3/SMTP の通信は MailKit に任せます。
using System;
using System.IO;
using System.Net;
using System.Text;
using MailKit.Net.Pop3;

namespace TKMP.Net
{
	/// <summary>POPのログオン方式</summary>
	public interface IPopLogon
	{
		void Logon(Pop3Client client);
	}

	/// <summary>USER/PASS によるログオン</summary>
	public class BasicPopLogon : IPopLogon
	{
		private NetworkCredential _credential;
		public BasicPopLogon(string user, string password){ _credential = new NetworkCredential(user, password); }
		public void Logon(Pop3Client client){
			client.Capabilities &= ~Pop3Capabilities.Apop;
			client.AuthenticationMechanisms.Clear();
			client.Authenticate(_credential);
		}
	}

	/// <summary>APOP によるログオン</summary>
	public class APopLogon : IPopLogon
	{
		private NetworkCredential _credential;
		public APopLogon(string user, string password){ _credential = new NetworkCredential(user, password); }
		public void Logon(Pop3Client client){
			if((client.Capabilities & Pop3Capabilities.Apop) == 0) throw new NotSupportedException("APOP is not offered by the server");
			client.Authenticate(_credential);
		}
	}

	/// <summary>POPサーバーとのセッション</summary>
	public class PopClient
	{
		private IPopLogon _logon;
		private IPAddress _address;
		private int _port;
		private Pop3Client _client;
		private MailData[] _mailDatas;

		public PopClient(IPopLogon logon, IPAddress address, int port){
			_logon = logon;
			_address = address;
			_port = port;
		}

		public bool Connected{
			get{ return _client != null && _client.IsAuthenticated; }
		}

		/// <summary>接続してログオンします。失敗すると false を返します。</summary>
		public bool Connect(){
			Close();
			try{
				_client = new Pop3Client();
				_client.Connect(_address.ToString(), _port, MailKit.Security.SecureSocketOptions.None);
				_logon.Logon(_client);
				var uids = _client.GetMessageUids();
				_mailDatas = new MailData[uids.Count];
				for(int i = 0; i < uids.Count; i++) _mailDatas[i] = new MailData(_client, i, uids[i]);
				return true;
			}catch(Exception){
				return false;
			}
		}

		/// <summary>セッションを終了します(削除はここで確定します)。</summary>
		public void Close(){
			Quit(_client);
			_client = null;
		}

		/// <summary>POP/SMTP のセッションを QUIT で終えて破棄します。</summary>
		internal static void Quit(MailKit.MailService client){
			if(client == null) return;
			try{
				if(client.IsConnected) client.Disconnect(true);
			}finally{
				client.Dispose();
			}
		}

		public MailData[] MailDatas{
			get{ return Connected ? _mailDatas : new MailData[0]; }
		}
	}

	/// <summary>サーバー上の1通のメール</summary>
	public class MailData
	{
		private Pop3Client _client;
		private int _index;
		private string _uid;

		internal MailData(Pop3Client client, int index, string uid){
			_client = client;
			_index = index;
			_uid = uid;
		}

		public string UID{ get{ return _uid; } }
		public MemoryStream HeaderStream{ get; private set; }
		public MemoryStream DataStream{ get; private set; }

		public bool ReadHeader(){
			HeaderStream = Read(true);
			return HeaderStream != null;
		}

		public bool ReadBody(){
			DataStream = Read(false);
			return DataStream != null;
		}

		private MemoryStream Read(bool headersOnly){
			try{
				MemoryStream ms = new MemoryStream();
				using(Stream s = _client.GetStream(_index, headersOnly)) s.CopyTo(ms);
				return ms;
			}catch(Exception){
				return null;
			}
		}

		public void Delete(){
			_client.DeleteMessage(_index);
		}
	}

	/// <summary>SMTPのログオン方式</summary>
	public interface ISmtpLogon
	{
		void Logon(MailKit.Net.Smtp.SmtpClient client);
	}

	/// <summary>サーバーが提供する方式で SMTP AUTH を行います</summary>
	public class AuthAuto : ISmtpLogon
	{
		private NetworkCredential _credential;
		public AuthAuto(string user, string password){ _credential = new NetworkCredential(user, password); }
		public void Logon(MailKit.Net.Smtp.SmtpClient client){
			client.Authenticate(Encoding.UTF8, _credential);
		}
	}

	/// <summary>送信の前に POP へログオンします</summary>
	public class PopBeforeSMTP : ISmtpLogon
	{
		private PopClient _popClient;
		public PopBeforeSMTP(PopClient popClient){ _popClient = popClient; }
		public void Logon(MailKit.Net.Smtp.SmtpClient client){
			bool ok = _popClient.Connect();
			_popClient.Close();
			if(!ok) throw new InvalidOperationException("POP before SMTP logon failed");
		}
	}

	/// <summary>SMTPサーバーとのセッション</summary>
	public class SmtpClient
	{
		private IPAddress _address;
		private int _port;
		private ISmtpLogon _logon;
		private MailKit.Net.Smtp.SmtpClient _client;

		public SmtpClient(IPAddress address, int port, ISmtpLogon logon){
			_address = address;
			_port = port;
			_logon = logon;
		}

		/// <summary>接続してログオンします。失敗すると false を返します。</summary>
		public bool Connect(){
			Close();
			try{
				_client = new MailKit.Net.Smtp.SmtpClient();
				_client.Connect(_address.ToString(), _port, MailKit.Security.SecureSocketOptions.None);
				if(_logon != null) _logon.Logon(_client);
				return true;
			}catch(Exception){
				return false;
			}
		}

		public void SendMail(TKMP.Writer.MailWriter writer){
			_client.Send(writer.ToMessage(), MimeKit.MailboxAddress.Parse(writer.FromAddress), writer.Recipients());
		}

		public void Close(){
			PopClient.Quit(_client);
			_client = null;
		}
	}
}
