/*
 * Holds one mail account's settings. AccountSettingClass is a plain class of public fields with a
 * parameterless constructor, the shape XmlSerializer can write and read. AccountSetting wraps one
 * instance, and its properties read and write those fields directly with no copy or check.
 * Replacing the instance through the AccountSettingClass property therefore redirects every other
 * property at once.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace RMMailUtil
{
	/// <summary>
	/// No initializers, so until set, strings are null, numbers 0 and flags false.
	/// </summary>
	public class AccountSettingClass{
		public string _accountName;
		public int	_priority;
		public string _personalName;
		public string _emailAddress;
		public string _popServer;
		public int _popPort;
		public string _popUserId;
		public string _popUserPassword;
		public bool	_apop;
		public bool	_roundCheck;
		public string _smtpServer;
		public int _smtpPort;
		public string _smtpUserId;
		public string _smtpUserPassword;
		public bool _smtpAuth;
		public bool _popBeforeSmtp;
		public AccountSettingClass(){}
	}

	public class AccountSetting
	{
		/// <summary>
		/// Every property dereferences this field, so assigning null through the setter makes each
		/// later property access throw NullReferenceException.
		/// </summary>
		private AccountSettingClass _accountSetting;
		public AccountSetting(){
			_accountSetting=new AccountSettingClass();
		}

		/// <summary>
		/// アカウント設定クラスのPropertyを返します
		/// </summary>
		public AccountSettingClass AccountSettingClass{
			// Returns the live instance, not a copy, so edits made through it show up in the
			// properties and the reverse.
			get{return _accountSetting;}
			set{_accountSetting=value;}
		}

		/// <summary>
		/// Account名
		/// </summary>
		public string AccountName{
			get{return _accountSetting._accountName;}
			set{_accountSetting._accountName=value;}
		}
		/// <summary>
		/// アカウントの優先度
		/// </summary>
		public int Priority{
			// No range or uniqueness is enforced; the value is stored as given.
			get{return _accountSetting._priority;}
			set{_accountSetting._priority=value;}
		}
		/// <summary>
		/// 差出人名
		/// </summary>
		public string PersonalName{
			get{return _accountSetting._personalName;}
			set{_accountSetting._personalName=value;}
		}
		/// <summary>
		/// 自分のメールアドレス
		/// </summary>
		public string EmailAddress{
			get{return _accountSetting._emailAddress;}
			set{_accountSetting._emailAddress=value;}
		}
		/// <summary>
		/// POPサーバのIPアドレス
		/// </summary>
		public string PopServer{
			get{return _accountSetting._popServer;}
			set{_accountSetting._popServer=value;}
		}
		/// <summary>
		/// POPサーバのポート番号
		/// </summary>
		public int PopPort{
			// No port check is made; an unset port stays 0.
			get{return _accountSetting._popPort;}
			set{_accountSetting._popPort=value;}
		}
		/// <summary>
		/// POPサーバに登録しているユーザーID	
		/// </summary>
		public string PopUserId{
			get{return _accountSetting._popUserId;}
			set{_accountSetting._popUserId=value;}
		}
		/// <summary>
		/// POPサーバに登録しているユーザーのパスワード
		/// </summary>
		public string PopUserPassword{
			get{return _accountSetting._popUserPassword;}
			set{_accountSetting._popUserPassword=value;}
		}
		/// <summary>
		/// APOP認証
		/// </summary>
		public bool Apop{
			get{return _accountSetting._apop;}
			set{_accountSetting._apop=value;}
		}
		/// <summary>
		/// 定周期処理の実行の可否
		/// </summary>
		public bool RoundCheck{
			// A per-account flag, separate from AppSetting.RoundCheck.
			get{return _accountSetting._roundCheck;}
			set{_accountSetting._roundCheck=value;}
		}
		/// <summary>
		/// SMTPサーバのIPアドレス
		/// </summary>
		public string SmtpServer{
			get{return _accountSetting._smtpServer;}
			set{_accountSetting._smtpServer=value;}
		}
		/// <summary>
		/// SMTPサーバのポート番号
		/// </summary>
		public int SmtpPort{
			get{return _accountSetting._smtpPort;}
			set{_accountSetting._smtpPort=value;}
		}
		/// <summary>
		/// SMTPサーバに登録しているユーザーID
		/// </summary>
		public string SmtpUserId{
			get{return _accountSetting._smtpUserId;}
			set{_accountSetting._smtpUserId=value;}
		}
		/// <summary>
		/// SMTPサーバに登録しているユーザーのパスワード
		/// </summary>
		public string SmtpUserPassword{
			get{return _accountSetting._smtpUserPassword;}
			set{_accountSetting._smtpUserPassword=value;}
		}
		/// <summary>
		/// SMTP認証設定
		/// </summary>
		public bool SmtpAuth{
			get{return _accountSetting._smtpAuth;}
			set{_accountSetting._smtpAuth=value;}
		}

		public bool PopBeforeSmtp{
			// SmtpAccess reads this flag only when SmtpAuth is also true.
			get{return _accountSetting._popBeforeSmtp;}
			set{_accountSetting._popBeforeSmtp=value;}
		}
	}
}
