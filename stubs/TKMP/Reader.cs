// スタブ: 入手できない外部メールコンポーネント TKMP の TKMP.Reader 名前空間の代わりです。
// RMMail が呼ぶメンバーだけを持ち、MIME の解析は MimeKit に任せます。
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;

namespace TKMP.Reader
{
	/// <summary>受信したメールの読み取り</summary>
	public class MailReader
	{
		private MimeMessage _message;
		private List<File> _files = new List<File>();

		/// <summary>ストリームを先頭から読みます(同じストリームで何度でも作れます)。</summary>
		public MailReader(Stream stream, bool unused){
			stream.Position = 0;
			_message = MimeMessage.Load(stream);
			stream.Position = 0;
			foreach(MimeEntity entity in _message.Attachments){
				if(entity is MimePart) _files.Add(new File((MimePart)entity));
			}
		}

		public string MainText{ get{ return _message.TextBody ?? _message.HtmlBody ?? ""; } }
		public byte[] MainData{ get{ return Encoding.UTF8.GetBytes(MainText); } }
		/// <summary>ヘッダ名から復号した値を返します(無ければ null)。</summary>
		public HeaderList HeaderCollection{ get{ return _message.Headers; } }
		public int FileCount{ get{ return _files.Count; } }
		public List<File> FileCollection{ get{ return _files; } }
	}

	/// <summary>添付ファイル</summary>
	public class File
	{
		private byte[] _data;
		public string FileName{ get; private set; }
		public long FileSize{ get{ return _data.Length; } }

		internal File(MimePart part){
			FileName = Path.GetFileName(part.FileName ?? "attachment");
			MemoryStream ms = new MemoryStream();
			part.Content.DecodeTo(ms);
			_data = ms.ToArray();
		}

		public void FileSave(string folder){
			System.IO.File.WriteAllBytes(Path.Combine(folder, FileName), _data);
		}
	}
}
