/*
 * Composes one message for the account given at construction and sends it through SmtpAccess when
 * the send button is clicked. GetAddressList parses each of the To, Cc and Bcc boxes into a table
 * that maps address to display name. A POP client built from the same account is passed to
 * SmtpAccess together with the PopBeforeSmtp flag. The window closes only after the send returns
 * without an exception.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using RMMailUtil;
using RMMailDataCtrl;

namespace RMMail
{
	/// <summary>
	/// 新規メールの作成・送信部です。
	/// </summary>
	public class RMMailSend : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelTo;
		private System.Windows.Forms.TextBox textBoxTo;
		private System.Windows.Forms.Label labelCc;
		private System.Windows.Forms.TextBox textBoxCc;
		private System.Windows.Forms.Label labelBcc;
		private System.Windows.Forms.TextBox textBoxBcc;
		private System.Windows.Forms.Label labelSubject;
		private System.Windows.Forms.TextBox textBoxSubject;
		private System.Windows.Forms.TextBox textBoxBody;
		private System.Windows.Forms.Button buttonSend;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private AccountSetting _accountSetting;

		public RMMailSend(AccountSetting accountSetting)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			_accountSetting=accountSetting;
			this.Icon=Properties.Resources.web;
			this.Text="新規メール - "+accountSetting.AccountName;
		}

		#region Windows フォーム デザイナ 生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.labelTo = new System.Windows.Forms.Label();
			this.textBoxTo = new System.Windows.Forms.TextBox();
			this.labelCc = new System.Windows.Forms.Label();
			this.textBoxCc = new System.Windows.Forms.TextBox();
			this.labelBcc = new System.Windows.Forms.Label();
			this.textBoxBcc = new System.Windows.Forms.TextBox();
			this.labelSubject = new System.Windows.Forms.Label();
			this.textBoxSubject = new System.Windows.Forms.TextBox();
			this.textBoxBody = new System.Windows.Forms.TextBox();
			this.buttonSend = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelTo
			// 
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new System.Drawing.Point(12, 15);
			this.labelTo.Name = "labelTo";
			this.labelTo.Size = new System.Drawing.Size(23, 12);
			this.labelTo.TabIndex = 0;
			this.labelTo.Text = "宛先";
			// 
			// textBoxTo
			// 
			this.textBoxTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxTo.Location = new System.Drawing.Point(60, 12);
			this.textBoxTo.Name = "textBoxTo";
			this.textBoxTo.Size = new System.Drawing.Size(412, 19);
			this.textBoxTo.TabIndex = 1;
			// 
			// labelCc
			// 
			this.labelCc.AutoSize = true;
			this.labelCc.Location = new System.Drawing.Point(12, 40);
			this.labelCc.Name = "labelCc";
			this.labelCc.Size = new System.Drawing.Size(19, 12);
			this.labelCc.TabIndex = 2;
			this.labelCc.Text = "Cc";
			// 
			// textBoxCc
			// 
			this.textBoxCc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxCc.Location = new System.Drawing.Point(60, 37);
			this.textBoxCc.Name = "textBoxCc";
			this.textBoxCc.Size = new System.Drawing.Size(412, 19);
			this.textBoxCc.TabIndex = 3;
			// 
			// labelBcc
			// 
			this.labelBcc.AutoSize = true;
			this.labelBcc.Location = new System.Drawing.Point(12, 65);
			this.labelBcc.Name = "labelBcc";
			this.labelBcc.Size = new System.Drawing.Size(25, 12);
			this.labelBcc.TabIndex = 4;
			this.labelBcc.Text = "Bcc";
			// 
			// textBoxBcc
			// 
			this.textBoxBcc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxBcc.Location = new System.Drawing.Point(60, 62);
			this.textBoxBcc.Name = "textBoxBcc";
			this.textBoxBcc.Size = new System.Drawing.Size(412, 19);
			this.textBoxBcc.TabIndex = 5;
			// 
			// labelSubject
			// 
			this.labelSubject.AutoSize = true;
			this.labelSubject.Location = new System.Drawing.Point(12, 90);
			this.labelSubject.Name = "labelSubject";
			this.labelSubject.Size = new System.Drawing.Size(29, 12);
			this.labelSubject.TabIndex = 6;
			this.labelSubject.Text = "件名";
			// 
			// textBoxSubject
			// 
			this.textBoxSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSubject.Location = new System.Drawing.Point(60, 87);
			this.textBoxSubject.Name = "textBoxSubject";
			this.textBoxSubject.Size = new System.Drawing.Size(412, 19);
			this.textBoxSubject.TabIndex = 7;
			// 
			// textBoxBody
			// 
			this.textBoxBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxBody.Location = new System.Drawing.Point(12, 112);
			this.textBoxBody.Multiline = true;
			this.textBoxBody.Name = "textBoxBody";
			this.textBoxBody.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBody.Size = new System.Drawing.Size(460, 290);
			this.textBoxBody.TabIndex = 8;
			// 
			// buttonSend
			// 
			this.buttonSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSend.Location = new System.Drawing.Point(316, 410);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new System.Drawing.Size(75, 22);
			this.buttonSend.TabIndex = 9;
			this.buttonSend.Text = "送　信";
			this.buttonSend.UseVisualStyleBackColor = true;
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(397, 410);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 22);
			this.buttonCancel.TabIndex = 10;
			this.buttonCancel.Text = "取　消";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// RMMailSend
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(484, 441);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSend);
			this.Controls.Add(this.textBoxBody);
			this.Controls.Add(this.textBoxSubject);
			this.Controls.Add(this.labelSubject);
			this.Controls.Add(this.textBoxBcc);
			this.Controls.Add(this.labelBcc);
			this.Controls.Add(this.textBoxCc);
			this.Controls.Add(this.labelCc);
			this.Controls.Add(this.textBoxTo);
			this.Controls.Add(this.labelTo);
			this.Name = "RMMailSend";
			this.Text = "新規メール";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/*	「名前<addr>」または「addr」をカンマで区切った宛先を、アドレスをキー・名前(無ければ null)を値にした表にする	*/
		private Hashtable GetAddressList(string text){
			// The address is the key, so a duplicate collapses to one entry and the later name
			// wins: "Ann <a@x>, a@x" yields a@x mapped to null.
			Hashtable list=new Hashtable();
			foreach(string s in text.Split(',')){
				string address=s.Trim();
				string name=null;
				int lt=address.IndexOf('<');
				if(lt>=0){
					name=address.Substring(0,lt).Trim();
					// The name is the text before '<'; the address is the text after it, with
					// trailing '>' and spaces removed.
					address=address.Substring(lt+1).TrimEnd('>',' ');
					if(name==""){
						name=null;
					}
				}
				// Empty pieces, from an empty box or a trailing comma, are skipped, so an empty
				// box gives an empty table.
				if(address!=""){
					list[address]=name;
				}
			}
			return list;
		}

		private void buttonSend_Click(object sender, System.EventArgs e)
		{
			try{
				// A POP client is always built and handed to SmtpAccess, which also receives the
				// PopBeforeSmtp flag.
				PopAccess popAccess=new PopAccess(_accountSetting.PopServer,_accountSetting.PopPort,_accountSetting.PopUserId,_accountSetting.PopUserPassword,_accountSetting.Apop);
				SmtpAccess smtpAccess=new SmtpAccess(_accountSetting.SmtpServer,_accountSetting.SmtpPort,_accountSetting.SmtpUserId,_accountSetting.SmtpUserPassword,_accountSetting.SmtpAuth,_accountSetting.PopBeforeSmtp,popAccess.GetPopClient());
				smtpAccess.Open(_accountSetting.EmailAddress,_accountSetting.PersonalName,GetAddressList(textBoxTo.Text),GetAddressList(textBoxCc.Text),GetAddressList(textBoxBcc.Text),textBoxSubject.Text,textBoxBody.Text);
				// Reached only when Open returns normally, so a failed send keeps the window and
				// what was typed.
				Close();
			}catch(Exception ex){
				//	送信できなければ入力を残したまま知らせる
				MessageBox.Show(ex.Message,"送信エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
