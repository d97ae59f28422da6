/*
 * Wraps one TKMP PopClient for one POP account. GetPopClient builds the client lazily from the
 * stored credentials, Open connects it, and the list methods return server messages, optionally
 * reading each header and body first. The list methods throw unless a client exists, so Open must
 * come first. Close drops the client, so the next Open builds a fresh one.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

using TKMP.Net;

namespace RMMailDataCtrl
{
	/// <summary>
	/// POPサーバーへの接続、メール取得、切断などを行います。
	/// </summary>
	public class PopAccess
	{
		/// <summary>
		/// The field has the same name as its type; in `new PopClient(...)` the name still binds to
		/// the type.
		/// </summary>
		private PopClient PopClient=null;	//	POPクライアント
		private string _popServer;	//	POPサーバー
		private int _popPort;		//	POPサーバーのポート番号(通常110)
		private string _userId;		//	ユーザーid
		private string _password;	//	ユーザーパスワード
		private bool _aPop;			//	APOP認証

		/// <summary>
		/// POPアクセス
		/// </summary>
		public PopAccess(string PopServer,int PopPort,string UserId,string Password,bool APop){
			_popServer=PopServer;
			_popPort=PopPort;
			_userId=UserId;
			_password=Password;
			_aPop=APop;
		}

		/// <summary>
		/// PopClientを取得します
		/// </summary>
		/// <returns></returns>
		public PopClient GetPopClient(){
			if(PopClient==null){
				IPopLogon logon;
				// APOP selects APopLogon; otherwise the user id and password go to BasicPopLogon.
				if(_aPop){
					logon=new APopLogon(_userId,_password);
				}else{
					logon=new BasicPopLogon(_userId,_password);
				}
				// Only the first address that DNS returns is used.
				IPAddress popServer=Dns.GetHostEntry(_popServer).AddressList[0];
				PopClient=new PopClient(logon,popServer,_popPort);
			}
			return PopClient;
		}

		/// <summary>
		/// POPサーバーに接続する
		/// </summary>
		public void Open(){
			try{
				if(PopClient == null){
					PopClient=GetPopClient();
				}
				// When the client is already connected, Connect is skipped, so repeated Open calls
				// reuse the session; a failed connect closes and discards the client.
				if(!PopClient.Connected && !PopClient.Connect()){
					PopClient.Close();
					PopClient=null;
					throw new Exception("接続に失敗しました");
				}
			}catch(Exception e){
				// Every failure, including the one thrown just above, is rewrapped with a fixed
				// prefix, and the inner text is appended after a newline.
				throw new Exception("サーバに接続できません\n"+e.Message);
			}
		}

		public void Close(){
			if(PopClient != null){
				PopClient.Close();
				PopClient=null;
			}
		}

		/// <summary>
		/// メールリストを取得します
		/// </summary>
		public MailData[] MailList(bool bHeader,bool bBody){
			if(PopClient !=null){
				// ReadHeader and ReadBody skip data already loaded, so passing true again does not
				// refetch.
				MailData[] mds=PopClient.MailDatas;
				for(int i=0;i<mds.Length;i++){
					if(bHeader){
						ReadHeader(mds[i]);
					}
					if(bBody){
						ReadBody(mds[i]);
					}
				}
				return mds;
			}else{
				throw new Exception("メールサーバに接続していません");
			}
		}

		public MailData[] NoReadMailList(string[] UIDList,bool bHeader,bool bBody){
			if(PopClient !=null){
				MailData[] mds=NoReadMails(PopClient,UIDList);
				for(int i=0;i<mds.Length;i++){
					if(bHeader){
						ReadHeader(mds[i]);
					}
					if(bBody){
						ReadBody(mds[i]);
					}
				}
				return mds;
			}else{
				throw new Exception("メールサーバに接続していません");
			}
		}

		/// <summary>
		/// The parameter shadows the field. Each server mail is checked against every read UID, and
		/// mails with no match are kept in server order: server UIDs {a,b,c} with read list {b}
		/// give [a,c]; an empty read list gives all mails.
		/// </summary>
		private MailData[] NoReadMails(PopClient PopClient,string[] ReadUIDList){
			//	UID(ユーザーが見たメールのIDリスト)に含まれないメールを抽出する
			ArrayList NoReadMailDataList=new ArrayList();
			foreach(MailData element in PopClient.MailDatas){
				bool flag=false;
				foreach(string ss in ReadUIDList){
					if(element.UID.Equals(ss)){
						flag=true;
						break;
					}
				}
				if(!flag){
					NoReadMailDataList.Add(element);
				}
			}
			MailData[] md=(MailData[])NoReadMailDataList.ToArray(typeof(MailData));
			return md;
		}
		
		/// <summary>
		/// メールの本文の取得
		/// </summary>
		/// <param name="data">MailData</param>
		public bool ReadBody(MailData data){
			// A non-null DataStream counts as already loaded and returns true without a server
			// call; with no client the result is false.
			if(data.DataStream==null){
				if(PopClient != null){
					return data.ReadBody();
				}else{
					return false;
				}
			}else{
				return true;
			}
		}

		/// <summary>
		/// メールのヘッダ部の取得
		/// </summary>
		/// <param name="data">MailData</param>
		public bool ReadHeader(MailData data){
			if(data.HeaderStream == null){
				if(PopClient != null){
					return data.ReadHeader();
				}else{
					return false;
				}
			}else{
				return true;
			}
		}
	}
}
