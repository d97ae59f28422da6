/*
 * Sends one message through a TKMP SmtpClient. Open builds a MailWriter with From, To, Cc and
 * Subject headers and a text body, then gets or creates the client, connects, sends, and closes
 * the connection whether or not sending succeeds. GetSmtpClient builds the client lazily with a
 * logon chosen from the auth flags and caches it in a field; Close discards it.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

using TKMP.Net;
using TKMP.Writer;

namespace RMMailDataCtrl
{
	/// <summary>
	/// SMTPサーバーへの接続、送信、切断などを行います。
	/// </summary>
	public class SmtpAccess
	{
		private SmtpClient SmtpClient=null;
		private string _smtpServer;	//	SMTPサーバー
		private int _smtpPort;		//	SMTPサーバーのポート番号(通常25)
		private string _userId;		//	SMTP認証のユーザーid
		private string _password;	//	SMTP認証のユーザーパスワード
		private bool _smtpAuth;		//	SMTP認証の使用
		private bool _popBeforeSmtp;//	POP before SMTP 認証の使用
		/// <summary>
		/// Used only when both SmtpAuth and PopBeforeSmtp are true.
		/// </summary>
		private PopClient _popClient;	//	POP Client

		/// <summary>
		/// SMTPアクセス
		/// </summary>
		/// <param name="SmtpServer">SMTPサーバーのアドレス</param>
		/// <param name="SmtpPort">SMTPサーバーのポート番号</param>
		/// <param name="UserId">SMTPサーバーに接続するためのユーザーid</param>
		/// <param name="Password">SMTPサーバーに接続するためのユーザーパスワード</param>
		/// <param name="SmtpAuth">SMTP認証</param>
		/// <param name="PopBeforeSmtp">POP before SMTP</param>
		/// <param name="PopClient">POP before SMTP認証の場合に使用します</param>
		public SmtpAccess(string SmtpServer,int SmtpPort,string UserId,string Password,bool SmtpAuth,bool PopBeforeSmtp,PopClient PopClient){
			_smtpServer=SmtpServer;
			_smtpPort=SmtpPort;
			_userId=UserId;
			_password=Password;
			_smtpAuth=SmtpAuth;
			_popBeforeSmtp=PopBeforeSmtp;
			_popClient=PopClient;
		}

		/// <summary>
		/// SmtpClientを取得します。
		/// </summary>
		/// <returns></returns>
		public SmtpClient GetSmtpClient(){
			if(SmtpClient == null){
				//	接続先のSMTPサーバー
				IPAddress smtpServer=Dns.GetHostEntry(_smtpServer).AddressList[0];
				ISmtpLogon logon;
				// With auth off, the logon is null and PopBeforeSmtp is ignored; with auth on,
				// PopBeforeSmtp selects the stored PopClient, and otherwise AuthAuto gets the user
				// id and password.
				if(_smtpAuth){	//　SMTP認証を利用する場合のみログインオブジェクトを作成
					if(_popBeforeSmtp){	//	POP Before SMTP認証の場合
						logon=new PopBeforeSMTP(_popClient);
					}else{
						logon=new AuthAuto(_userId,_password);
					}
				}else{
					logon=null;
				}
				SmtpClient=new SmtpClient(smtpServer,_smtpPort,logon);
			}
			return SmtpClient;
		}

		/// <summary>
		/// SMTPサーバーに接続してメールを送信する
		/// </summary>
		/// <param name="From">送信者のメールアドレス</param>
		/// <param name="FromName">送信者の名前</param>
		/// <param name="To">受信者のメールアドレス</param>
		/// <param name="Cc">CCのメールアドレス</param>
		/// <param name="Bcc">BCCのメールアドレス</param>
		/// <param name="Subject">件名</param>
		/// <param name="Message">本文</param>
		public void Open(string From,string FromName,Hashtable To,Hashtable Cc,Hashtable Bcc,string Subject,string Message){
			MailWriter mw=new MailWriter();

			mw.FromAddress=From;
			// Name and address are joined with no space: FromName "A" and From "x" give "A<x>".
			mw.Headers.Add("From",FromName+"<"+From+">");
			string ss="";
			// Keys are addresses and values are display names, and a null name falls back to the
			// address: {a:"X", b:null} gives "X<a>,b<b>". The order follows Hashtable enumeration,
			// not insertion, and commas go only between entries.
			foreach(string s in To.Keys){
				mw.ToAddressList.Add(s);
				if(ss !=""){
					ss=ss + ",";
				}
				if(To[s]==null){
					ss=ss+s+"<"+s+">";
				}else{
					ss=ss+To[s]+"<"+s+">";
				}
			}
			mw.Headers.Add("To",ss);
			ss="";
			foreach(string s in Cc.Keys){
				// Cc and Bcc addresses also go into ToAddressList, the envelope recipient list, so
				// each one receives the message.
				mw.ToAddressList.Add(s);
				if(ss !=""){
					ss=ss + ",";
				}
				if(Cc[s]==null){
					ss=ss+s+"<"+s+">";
				}else{
					ss=ss+Cc[s]+"<"+s+">";
				}
			}
			// An empty Cc table still adds a Cc header, with an empty value.
			mw.Headers.Add("Cc",ss);
			ss="";
			foreach(string s in Bcc.Keys){
				mw.ToAddressList.Add(s);
				if(ss !=""){
					ss=ss + ",";
				}
				if(Bcc[s]==null){
					ss=ss+s+"<"+s+">";
				}else{
					ss=ss+Bcc[s]+"<"+s+">";
				}
			}
			mw.Headers.Add("Subject",Subject);
			mw.MainPart=new TextPart(Message);
			SmtpClient=GetSmtpClient();
			// On a failed connect the cached client is discarded, so the next Open builds a new
			// one; after a send it stays cached and is reconnected next time.
			if(!SmtpClient.Connect()){
				SmtpClient.Close();
				SmtpClient=null;
				throw new Exception("接続に失敗しました");
			}
			try{
				SmtpClient.SendMail(mw);
			}finally{
				SmtpClient.Close();
			}
		}

		/// <summary>
		/// SMTPサーバーを切断する
		/// </summary>
		public void Close(){
			if(SmtpClient != null){
				SmtpClient.Close();
				SmtpClient=null;
			}
		}
	}
}
