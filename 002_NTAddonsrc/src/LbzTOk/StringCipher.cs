/*
 * Provides small string transforms: fixed and keyed alphabet shifts, stripping to letters and
 * digits, whole and block-wise reversal, dash grouping, and uppercase hex MD5 and SHA-256 digests.
 * The shift methods uppercase their input and copy characters outside the chosen alphabet
 * unchanged, so decoding restores only uppercase alphabet characters.
 */
namespace LbzTOk
{
	public static class StringCipher
	{
		private static string	Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		/// <summary>
		/// Thirty-six characters with the digits interleaved among the letters. It is used when
		/// useDigits is true, so shifts wrap modulo 36 instead of 26.
		/// </summary>
		private static string	LettersAndDigits = "ABCD0EF1GH2IJ3KL4MN5OP6QR7ST8UV9WXYZ";

		/// <summary>
		/// Decoding adds codifier.Length before subtracting, which keeps the index non-negative for
		/// shifts from 0 up to the alphabet length. With letters, 'Z' (25) shifted by 3 gives
		/// (25+3)%26=2, which is 'C'. Decoding 'C' gives (2+26-3)%26=25, which is 'Z' again.
		/// </summary>
		public static string Shift(string text, int shift, bool useDigits, bool decode)
		{
			if(string.IsNullOrEmpty(text))
				return string.Empty;

			string codifier = useDigits ? LettersAndDigits : Letters;
			
			text = text.ToUpper();

			System.Text.StringBuilder	strB = new System.Text.StringBuilder(text.Length);   
			int	index_current= -1;

			while((++index_current) <= text.Length-1)
			{   
				int	codifierIdx = codifier.IndexOf(text[index_current]);
                
				if(codifierIdx == -1)
					strB.Append(text[index_current]);
				else if(decode)
					strB.Append(codifier[(codifierIdx + codifier.Length - shift) % codifier.Length]);
				else
					strB.Append(codifier[(codifierIdx + shift) % codifier.Length]);
			}
      
			return strB.ToString();
		}

		public static string Rot13(string	text)
		{
			return Shift(text, 13, false, false);
		}

		/// <summary>
		/// Each text character is shifted by the alphabet index of the key character at the same
		/// position, and the key repeats cyclically. For example, text 'C' with key 'B' encodes to
		/// (2+1)%26=3, which is 'D'. A character missing from the alphabet, in either the text or
		/// the key, is copied unchanged, but its key position is still used up. Empty text or an
		/// empty key returns empty.
		/// </summary>
		public static string ShiftByKey(string text, string key, bool useDigits, bool decode)
		{
			if(key != string.Empty && text != string.Empty)
			{
				string		codifier = useDigits ? LettersAndDigits : Letters;
				System.Text.StringBuilder	strB = new System.Text.StringBuilder(text.Length);
				
				text = text.ToUpper();
				key = key.ToUpper();

				int	index_current = -1;

				while((++index_current) < text.Length)
				{   
					int	codifierIdx_1 = codifier.IndexOf(text[index_current]),
						codifierIdx_2 = codifier.IndexOf(key[index_current % key.Length]);

					if(codifierIdx_1 != -1 && codifierIdx_2 != -1)
					{
						if(decode)
							strB.Append(codifier[(codifierIdx_1 + codifier.Length - codifierIdx_2) % codifier.Length]);
						else
							strB.Append(codifier[(codifierIdx_1 + codifierIdx_2) % codifier.Length]);
					}
					else
						strB.Append(text[index_current]);
				}
      
				return strB.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// The walk starts at the end so that removing a character does not shift the indexes still
		/// to be visited. Letters are tested case-insensitively but keep their original case.
		/// </summary>
		public static string StripNonAlphanumeric(string text)
		{
			for(int i = text.Length - 1; i >= 0; i--)
			{
				char	ichar = char.ToUpper(text[i]);

				if(ichar < 'A' || ichar > 'Z')
				{
					if(ichar < '0' || ichar > '9')
					   text = text.Remove(i, 1);
				}
			}
                        
			return text;
		}

		public static string Reverse(string text)
		{
			System.Text.StringBuilder	sb = new System.Text.StringBuilder();

			for(int i = text.Length-1; i >= 0; i--)
				sb.Append(text[i]);

			return sb.ToString();
		}

		/// <summary>
		/// Reverses each consecutive chunk of blockSize characters while keeping the chunks in
		/// order. For example, "ABCDEFG" with size 3 gives "CBAFEDG", and the short tail "G" is
		/// reversed on its own.
		/// </summary>
		public static string ReverseBlocks(string text, int blockSize)
		{
			System.Text.StringBuilder	sb = new System.Text.StringBuilder();
      
			{
				int	length;

				for(int i = 0; i < text.Length; i += blockSize)
				{
					if(i + blockSize > text.Length - 1)
                        length = (text.Length - i);
					else
						length = blockSize;

					sb.Append(Reverse(text.Substring(i, length)));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Splits from the left into dash-separated groups. For example, "ABCDEFGH" with size 3
		/// gives "ABC-DEF-GH". Text no longer than groupSize comes back unchanged.
		/// </summary>
		public static string FormatGroups(string text,  int groupSize)
		{
			if(text.Length <= groupSize)
				return text;

			System.Text.StringBuilder	sb = new System.Text.StringBuilder();

			while(text.Length > 0)
			{
				int	length = System.Math.Min(groupSize, text.Length);

				sb.Append(text.Substring(0, length));
				text = text.Substring(length);
				                
				if(text.Length > 0)
					sb.Append("-");
			}
                                        
			return sb.ToString();
		}

		/// <summary>
		/// The CNG implementation is tried first, and MD5.Create is used when the platform rejects
		/// it. The digest of the UTF-8 bytes is written as two uppercase hex digits per byte, 32
		/// characters in all.
		/// </summary>
		public static string GetMd5Hash(string text)
		{
			System.Security.Cryptography.MD5	md5;

			try
			{
				md5 = new System.Security.Cryptography.MD5Cng();
			}
			catch(System.PlatformNotSupportedException)
			{
				md5 = System.Security.Cryptography.MD5.Create();
			}

			if(md5 == null)
				return string.Empty;

			byte[] hash = System.Text.Encoding.UTF8.GetBytes(text);
			hash = md5.ComputeHash(hash);
			System.Text.StringBuilder	sb = new System.Text.StringBuilder();

			foreach(byte	value in hash)
				sb.Append(value.ToString("X2").ToUpper());

			return sb.ToString();
		}

		/// <summary>
		/// Built the same way as GetMd5Hash, with SHA-256 instead, giving 64 hex characters.
		/// </summary>
		public static string GetSha256Hash(string text)
		{
			System.Security.Cryptography.SHA256	sha256;

			try
			{
				sha256 = new System.Security.Cryptography.SHA256Cng();
			}
			catch(System.PlatformNotSupportedException)
			{
				sha256 = System.Security.Cryptography.SHA256.Create();
			}

			if(sha256 == null)
				return string.Empty;

			byte[] hash = System.Text.Encoding.UTF8.GetBytes(text);
			hash = sha256.ComputeHash(hash);
			System.Text.StringBuilder	sb = new System.Text.StringBuilder();

			foreach(byte	value in hash)
				sb.Append(value.ToString("X2").ToUpper());

			return sb.ToString();
		}
	}
}
