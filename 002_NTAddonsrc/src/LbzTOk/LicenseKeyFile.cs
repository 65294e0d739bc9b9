/*
 * Stores a licence key string in a disk file encrypted with TripleDES under the fixed key and iv
 * fields, reads it back, and deletes or moves that file. Most operations have an overload taking
 * an explicit path and a shorter overload that uses the static Path property; the one-argument
 * Move also updates Path after a successful move. Saving writes the key's ASCII bytes followed by
 * a zero byte, and reading stops at the first zero byte, so the two must stay in step. The file
 * operations swallow exceptions, so failure shows up only as a null or false result or a missing
 * file.
 */
namespace LbzTOk
{
	/// <summary>
	/// 授權識別碼檔案的讀寫工具。
	/// </summary>
	public static class LicenseKeyFile
	{
		/// <summary>
		/// 授權識別碼檔案的預設路徑。
		/// </summary>
		public static string Path { get; set; }

		/// <summary>
		/// 不執行任何動作，一律返回 true。
		/// </summary>
		public static bool WriteLicenseKeyToDiskFile(string file) { return true; }

		/// <summary>
		/// 以 Path 呼叫 WriteLicenseKeyToDiskFile，一律返回 true。
		/// </summary>
		public static bool WriteLicenseKeyToDiskFile() { return WriteLicenseKeyToDiskFile(Path); }

		/// <summary>
		/// 將指定的檔案（包含唯讀檔案）刪除，發生錯誤時略過。
		/// </summary>
		public static void DeleteLicenseKeyOnDiskFile(string file)
		{
			// A null or empty path is ignored, so the parameterless overload does nothing while
			// Path is unset.
			if (string.IsNullOrEmpty(file))
			{
				return;
			}
			try
			{
				var tmpfile = new System.IO.FileInfo(file);
				if (tmpfile != null && tmpfile.Exists)
				{
					// The read-only flag is cleared first because SaveLicenseKey marks the file
					// read-only, and deleting it with the flag set would throw; any remaining
					// failure is swallowed by the empty catch.
					tmpfile.Attributes &= ~System.IO.FileAttributes.ReadOnly;
					tmpfile.Delete();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// 將 Path 指定的檔案刪除。
		/// </summary>
		public static void DeleteLicenseKeyOnDiskFile() { DeleteLicenseKeyOnDiskFile(Path); }

		/// <summary>
		/// 將指定的檔案移動。
		/// </summary>
		/// <param name="ofile">來源檔案</param>
		/// <param name="nfile">目的檔案</param>
		/// <returns>如果指定檔案移至新的位置成功返回 true ，否則將返回 false。</returns>
		public static bool Move(string ofile, string nfile)
		{
			// Identical source and destination strings are rejected before the disk is touched.
			if (string.IsNullOrEmpty(ofile) || string.IsNullOrEmpty(nfile) || ofile == nfile)
			{
				return false;
			}
			try
			{
				var tmpfile = new System.IO.FileInfo(ofile);
				if (tmpfile != null && tmpfile.Exists)
				{
					// MoveTo throws if nfile already exists or its folder is missing; the catch
					// turns that into false, so the one-argument Move leaves Path unchanged.
					tmpfile.MoveTo(nfile);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// 將 Path 指定的檔案移動到新的位置，成功時將 Path 更新為新路徑。
		/// </summary>
		/// <param name="nfile">目的檔案</param>
		public static void Move(string nfile)
		{
			// Path is reassigned only after a successful move, so it keeps naming the file that
			// actually exists.
			if (Move(Path, nfile))
			{
				Path = nfile;
			}
		}

		/// <summary>
		/// 讀取以 TripleDES 加密的檔案並返還解密後的授權碼。
		/// </summary>
		/// <param name="file">欲讀取授權碼的檔案配置完整路徑。</param>
		/// <returns>返還授權碼明碼字串；檔案不存在或發生錯誤時返還 null。</returns>
		public static string ReadLicenseKeyByDiskFile(string file)
		{
			if (string.IsNullOrEmpty(file))
			{
				return null;
			}
			try
			{
				var tmpfile = new System.IO.FileInfo(file);
				if (tmpfile != null && tmpfile.Exists)
				{
					var _buf = new System.Text.StringBuilder();

					var _file = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					System.Security.Cryptography.TripleDES _tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
					System.Security.Cryptography.CryptoStream _stream = new System.Security.Cryptography.CryptoStream(_file, _tdes.CreateDecryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Read);
					// The loop is bounded by the encrypted file length, which is never shorter
					// than the decrypted bytes, and normally ends early at the zero byte
					// SaveLicenseKey appends. If the stream ends first, ReadByte returns -1,
					// Convert.ToChar throws, and the catch returns null.
					for (var i = 0; i < _file.Length; i++)
					{
						var j_ = _stream.ReadByte();
						if (j_ == 0) break;
						// Each byte becomes one char, matching the ASCII encoding used when
						// saving; for example, bytes 65, 66, 0 give "AB".
						_buf.Append(System.Convert.ToChar(j_));
					}
					_stream.Close();
					_file.Close();

					return _buf.ToString();
				}
				else return null;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// 讀取 Path 指定的檔案並返還解密後的授權碼。
		/// </summary>
		/// <returns>返還授權碼明碼字串；檔案不存在或發生錯誤時返還 null。</returns>
		public static string ReadLicenseKeyByDiskFile() { return ReadLicenseKeyByDiskFile(Path); }

		/// <summary>
		/// 以 TripleDES 加密授權碼並寫入指定檔案，完成後將檔案設為唯讀。
		/// </summary>
		public static void SaveLicenseKey(string file, string licenseKey)
		{
			if (!string.IsNullOrEmpty(file) && !string.IsNullOrEmpty(licenseKey))
			{
				try
				{
					// Deleting first clears any read-only flag left by an earlier save, so
					// FileMode.Create can create the file again.
					DeleteLicenseKeyOnDiskFile(file);
					var fileStream = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write);
					System.Security.Cryptography.TripleDES tripleDes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
					System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(fileStream, tripleDes.CreateEncryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Write);
					// Encoding.ASCII turns non-ASCII characters into '?', so such keys read back
					// differently from what was passed in.
					byte[] bytes = System.Text.Encoding.ASCII.GetBytes(licenseKey);
					cryptoStream.Write(bytes, 0, bytes.Length);
					// This zero byte marks the end of the key for ReadLicenseKeyByDiskFile.
					cryptoStream.WriteByte(0);
					// Closing the CryptoStream writes the final padded block before the file
					// stream is closed.
					cryptoStream.Close();
					fileStream.Close();
					var fileInfo = new System.IO.FileInfo(file);
					if (fileInfo != null && fileInfo.Exists)
					{
						// The read-only flag set here is why DeleteLicenseKeyOnDiskFile has to
						// clear it before deleting.
						fileInfo.Attributes |= System.IO.FileAttributes.ReadOnly;
						fileInfo.Attributes |= System.IO.FileAttributes.NotContentIndexed;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// 以 TripleDES 加密授權碼並寫入 Path 指定的檔案。
		/// </summary>
		public static void SaveLicenseKey(string licenseKey) { SaveLicenseKey(Path, licenseKey); }

		/// <summary>
		/// TripleDES 金鑰。
		/// </summary>
		private static byte[] key = new byte[24]{
			1,
			2,
			3,
			4,
			5,
			6,
			7,
			8,
			9,
			10,
			11,
			12,
			13,
			14,
			15,
			16,
			17,
			18,
			19,
			20,
			21,
			22,
			23,
			24
		};

		/// <summary>
		/// TripleDES 初始向量。
		/// </summary>
		private static byte[] iv = new byte[8]{
			0, 0, 0, 0, 0, 0, 0, 0
		};
	}
}
