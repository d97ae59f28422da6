/*
 * Public-field record that XmlSerializer writes and reads for AppSetting; its initializers supply
 * the defaults written to a new file.
 */
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;

namespace RMMailUtil
{
	public class AppSettingClass
	{
		public bool _closeMinimize;
		public bool _password;
		public string _passwordString="";
		public bool _runMinimize;
		public bool _extApp;
		public string _extAppPath="";
		public bool _roundCheck;
		public int _roundCheckTime=10;
		public bool _runReceive;
		public bool _wav;
		public string _wavPath="";
		public bool _popup;
		public string _fontFamily="";
		public int _fontSize=11;
		public bool _remainder;
		public AppSettingClass(){
		}
	}
}
