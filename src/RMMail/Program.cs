/*
 * Runs the mail application as a single instance, and lets the main form open only after an
 * optional password check. A named mutex that the process takes without waiting lets only the
 * first process continue; later processes show a message and exit. Settings come from
 * RMMailApp.config, any exception ends in an error box, and the mutex is closed on every path.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using RMMailUtil;

namespace RMMail
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのエントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Mutex mt = new Mutex(false,Application.ProductName);
			try{
				// A timeout of 0 returns at once, and the result is false while another process
				// holds a mutex with the same name.
				if(mt.WaitOne(0,false)){
					//	アプリケーション設定
					AppSetting appSetting=new AppSetting("RMMailApp.config");

					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
					if(appSetting.Password){
						RMMailPassword pw=new RMMailPassword();
						bool flag=false;
						if(pw.ShowDialog()==DialogResult.OK){
							// CompareTo returns 0 only for equal strings, so the main form starts
							// only when the typed text matches the stored PasswordString.
							if(appSetting.PasswordString.CompareTo(pw.PasswordString)==0){
								flag=true;
							}else{
								flag=false;
								//	パスワードが異なります
								MessageBox.Show("パスワードが異なります","警告",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
							}
						}else{
							flag=false;
						}
						// A form shown with ShowDialog is not disposed when it closes, so the
						// dialog is disposed here before the message loop starts.
						pw.Dispose();
						if(!flag){
							return;
						}
					}
					Application.Run(new RMMail(appSetting));
				}else{
					//	既に起動しています
					MessageBox.Show("既に起動されています","実行",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				}
			}
			catch(Exception e){
				MessageBox.Show(e.Message,"エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally{
				// Keeps the mutex object reachable until the end of Main, so it cannot be
				// collected and release the name while the app runs.
				GC.KeepAlive(mt);
				mt.Close();
			}
		}
	}
}
