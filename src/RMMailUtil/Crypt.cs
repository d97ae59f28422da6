/*
 * Encrypts a string to bytes with AES and decrypts it back, deriving the AES key and IV by hashing
 * the caller's key bytes. A key of any length is accepted, and equal key bytes always give an
 * equal key and IV. Each static call builds and disposes its own algorithm.
 */
using System.Text;
using System.Security.Cryptography;

namespace RMMailUtil
{
	/// <summary>
	/// 設定ファイルの暗号化・復号を行います。
	/// 鍵からAESの鍵と初期化ベクタを作るので、DESの弱い鍵(全て0)もそのまま使えます。
	/// </summary>
	public class Crypt
	{
		private byte[] _key;
		public Crypt(byte[] key){
			_key=key;
		}
		/*	文字列を暗号化してバイト列にする	*/
		public static byte[] SimpleEncryptToBinary(string text,byte[] key){
			byte[] data=Encoding.UTF8.GetBytes(text);
			using(SymmetricAlgorithm aes=CreateAlgorithm(key)){
				return aes.CreateEncryptor().TransformFinalBlock(data,0,data.Length);
			}
		}
		/*	バイト列を復号して文字列にする	*/
		public static string SimpleDecryptToString(byte[] data,byte[] key){
			using(SymmetricAlgorithm aes=CreateAlgorithm(key)){
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data,0,data.Length));
			}
		}
		/*	鍵のハッシュからAESを作る	*/
		private static SymmetricAlgorithm CreateAlgorithm(byte[] key){
			Aes aes=Aes.Create();
			using(SHA256 sha=SHA256.Create()){
				// SHA-256 yields 32 bytes, so AES runs with a 256-bit key; MD5 yields the 16 bytes
				// an AES IV must have.
				aes.Key=sha.ComputeHash(key);
			}
			using(MD5 md5=MD5.Create()){
				aes.IV=md5.ComputeHash(key);
			}
			return aes;
		}
	}
}
