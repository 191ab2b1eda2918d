/*
 * Converts strings to Base64 AES ciphertext and back, with a fixed key taken from the UTF-8 bytes
 * of AesKey, 128-bit blocks, ECB mode and PKCS7 padding; Decrypt can only reverse output made with
 * these same settings.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System;

public class DCrypt
{
    static readonly string AesKey = "AES_KEY_16_BYTES";
	
	public static string Encrypt(string text)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.ECB;
		aes.Key = System.Text.Encoding.UTF8.GetBytes(AesKey);
		
		//暗号化
		ICryptoTransform encryptor = aes.CreateEncryptor();
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
		byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(text);
		cs.Write(plainBytes, 0, plainBytes.Length);
		// Writes the final padded block; without it the last block would be missing from ms.
		cs.FlushFinalBlock();
		byte[] cipherBytes = ms.ToArray();
		return Convert.ToBase64String(cipherBytes);
	}
	
	public static string Decrypt(string cryptText)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Padding = PaddingMode.PKCS7;
		aes.Mode = CipherMode.ECB;
		aes.Key = System.Text.Encoding.UTF8.GetBytes(AesKey);
		
		//復号化
		ICryptoTransform decryptor = aes.CreateDecryptor();
		byte[] cipherBytes = Convert.FromBase64String(cryptText);
		// Padding only adds bytes, so the ciphertext length bounds the plaintext: a 5-byte text
		// encrypts to 16 bytes and reads back as 5.
		byte[] plainBytes = new byte[cipherBytes.Length];
		MemoryStream ms = new MemoryStream(cipherBytes);
		CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
		int length = cs.ReadAtLeast(plainBytes, plainBytes.Length, false);
		return System.Text.Encoding.UTF8.GetString(plainBytes, 0, length);
	}
}
