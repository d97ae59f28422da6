/*
 * Loads and saves application options as an XML-serialized AppSettingClass, encrypted with Crypt
 * and stored beside the assembly that contains this code. The constructor resolves the path,
 * writes a default file if none exists, then reads the file back, so a first run loads defaults
 * from a freshly written file. The properties change only the in-memory object, and changes
 * persist only when SaveConfigurationFile runs.
 */
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace RMMailUtil
{
	public class AppSetting
	{
		private AppSettingClass _appSetting;
		private string _filePath;
		private Crypt _crypt;
		/// <summary>
		/// The same array is passed to encryption and decryption, so a file reads back only with
		/// the key that wrote it.
		/// </summary>
		private byte[] _key=new byte[]{0,0,0,0,0,0,0,0};
		public AppSetting(string filename){
			_crypt=new Crypt(_key);
			_appSetting=new AppSettingClass();
			/*	起動しているアセンブリILのファイルパスを取得し
				同じフォルダの中にある設定ファイルを提供する	*/
			_filePath=GetConfigurationFilePath(filename);
			// The save must come first, because ReadConfigurationFile opens with FileMode.Open,
			// which throws when the file is missing.
			if(!File.Exists(_filePath)){
				//	存在しなければ	設定ファイルを作る
				SaveConfigurationFile();
			}
			//　存在するならばファイルから読み込み
			ReadConfigurationFile(_filePath);
		}
		/*	読み込み関数	*/
		private void ReadConfigurationFile(string fp){
			//	作成
			XmlSerializer x=new XmlSerializer(typeof(AppSettingClass));
			//	ファイルを開く
			FileStream stream=new FileStream(fp,FileMode.Open);
			// The whole file is read into memory, then decrypted to XML text.
			byte[] buff=new byte[stream.Length];
			stream.Read(buff,0,(int)stream.Length);
			stream.Close();

			// A file that fails to decrypt or deserialize throws out of the constructor, and
			// Program shows that error in a message box.
			StringReader sw=new StringReader(Crypt.SimpleDecryptToString(buff,_key));
			//デシリアライズする
			_appSetting=(AppSettingClass)x.Deserialize(sw);
		}
		/*	コンフィグレーションファイルのパスを取得	*/
		private string GetConfigurationFilePath(string filename){
			// GetExecutingAssembly returns the assembly containing this code, so with that DLL in
			// C:\App and filename "RMMailApp.config", the result is C:\App\RMMailApp.config.
			Assembly asmbly=Assembly.GetExecutingAssembly();
			/*	起動しているアセンブリILのファイルパスを取得し
				同じフォルダの中にある"filename"を提供する	*/
			return Path.GetDirectoryName(asmbly.Location)+"\\"+filename;
		}
		/*	セーブ用関数	*/
		public void SaveConfigurationFile(){
			XmlSerializer x=new XmlSerializer(typeof(AppSettingClass));

			StringWriter sw=new StringWriter();

			//シリアライズする
			x.Serialize(sw,_appSetting);
			byte[] enc=Crypt.SimpleEncryptToBinary(sw.ToString(),_key);
			// FileMode.Create creates the file or truncates an existing one, so each save replaces
			// the whole file.
			FileStream stream=new FileStream(_filePath,FileMode.Create);

			stream.Write(enc,0,enc.Length);
			stream.Close();
		}
		/*	指定したファイルがあるか調べる	*/
		public bool Exists(string filename){
			// Checks the same folder as the config path; the file is not opened.
			if(File.Exists(GetConfigurationFilePath(filename))){
				return true;
			}else{
				return false;
			}
		}
		/*	定周期処理の実行の可否	*/
		public bool RoundCheck{
			get{return _appSetting._roundCheck;}
			set{_appSetting._roundCheck=value;}
		}
		/*	定周期処理の処理間隔(分)	*/
		public int RoundCheckTime{
			// In minutes; a fresh file starts at 10, from AppSettingClass.
			get{return _appSetting._roundCheckTime;}
			set{_appSetting._roundCheckTime=value;}
		}
		/*	終了で最小化	*/
		public bool CloseMinimize{
			get{return _appSetting._closeMinimize;}
			set{_appSetting._closeMinimize=value;}
		}
		/*	起動時に受信するか	*/
		public bool RunReceive{
			get{return _appSetting._runReceive;}
			set{_appSetting._runReceive=value;}
		}
		/*	フォント	*/
		public string FontFamily{
			get{return _appSetting._fontFamily;}
			set{_appSetting._fontFamily=value;}
		}
		/*	フォントサイズ	*/
		public int FontSize{
			get{return _appSetting._fontSize;}
			set{_appSetting._fontSize=value;}
		}
		/*	備忘録用の付箋	*/
		public bool Remainder{
			get{return _appSetting._remainder;}
			set{_appSetting._remainder=value;}
		}
		/*	パスワードの格納	*/
		public bool Password{
			// When true, Program compares PasswordString with the dialog input before running the
			// main form.
			get{return _appSetting._password;}
			set{_appSetting._password=value;}
		}
		public string PasswordString{
			get{return _appSetting._passwordString;}
			set{_appSetting._passwordString=value;}
		}
		/*	起動時に最小化するか	*/
		public bool RunMinimize{
			get{return _appSetting._runMinimize;}
			set{_appSetting._runMinimize=value;}
		}
		/*	外部アプリケーションで確認するか	*/
		public bool ExtApp{
			get{return _appSetting._extApp;}
			set{_appSetting._extApp=value;}
		}
		/*	外部アプリケーションのAppのパス	*/
		public string ExtAppPath{
			get{return _appSetting._extAppPath;}
			set{_appSetting._extAppPath=value;}
		}
		/*	新規メールが届いたときにサウンドを鳴らするか	*/
		public bool Wav{
			get{return _appSetting._wav;}
			set{_appSetting._wav=value;}
		}
		/*	新規メールが届いたときにサウンド再生するファイルのパス	*/
		public string WavPath{
			get{return _appSetting._wavPath;}
			set{_appSetting._wavPath=value;}
		}
		/*	新規メールが届いたときにポップアップするか	*/
		public bool PopUp{
			get{return _appSetting._popup;}
			set{_appSetting._popup=value;}
		}
	}
}
