// スタブ: 入手できない外部メールコンポーネント TKMP の TKMP.Writer 名前空間の代わりです。
// RMMail が呼ぶメンバーだけを持ち、MIME の組み立ては MimeKit に任せます。
using System.Collections.Generic;
using MimeKit;

namespace TKMP.Writer
{
	/// <summary>送信するメール</summary>
	public class MailWriter
	{
		public string FromAddress;
		public HeaderList Headers = new HeaderList();
		public List<string> ToAddressList = new List<string>();
		public TextPart MainPart;

		/// <summary>MimeKit のメッセージにします。アドレスのヘッダは「名前&lt;addr&gt;」をカンマで区切ったものです。</summary>
		internal MimeMessage ToMessage(){
			MimeMessage message = new MimeMessage();
			foreach(Header header in Headers){
				InternetAddressList list = null;
				switch(header.Field.ToLowerInvariant()){
					case "from": list = message.From; break;
					case "to": list = message.To; break;
					case "cc": list = message.Cc; break;
					case "bcc": list = message.Bcc; break;
				}
				if(list == null){
					message.Headers.Replace(header.Field, header.Value);
					continue;
				}
				foreach(string item in header.Value.Split(',')){
					int lt = item.LastIndexOf('<');
					if(lt < 0){
						if(item.Trim().Length > 0) list.Add(MailboxAddress.Parse(item.Trim()));
					}else{
						list.Add(new MailboxAddress(item.Substring(0, lt).Trim(), item.Substring(lt + 1).TrimEnd(' ', '>')));
					}
				}
			}
			message.Body = new MimeKit.TextPart("plain"){ Text = MainPart == null ? "" : MainPart.Text };
			return message;
		}

		internal List<MailboxAddress> Recipients(){
			return ToAddressList.ConvertAll(MailboxAddress.Parse);
		}
	}

	/// <summary>本文のテキスト</summary>
	public class TextPart
	{
		internal string Text;
		public TextPart(string text){ Text = text; }
	}
}
