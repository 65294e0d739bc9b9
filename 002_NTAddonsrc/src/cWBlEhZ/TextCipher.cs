/*
 * Provides stateless string transforms: an alphabet shift with a ROT13 wrapper, a repeating-key
 * Vigenère over letters and digits, alphanumeric filtering, whole and blockwise reversal, dash
 * grouping, and uppercase hex digests from MD5 and SHA-256. The cipher methods uppercase their
 * input first and copy any character outside their alphabet unchanged. Because of this, the output
 * has the same length as the input, and punctuation stays in place. Rot13 calls Shift and
 * ReverseBlocks calls Reverse; the other methods stand alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace cWBlEhZ
{
    internal class TextCipher
    {
        #region private properties

        private static string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		/// <summary>
		/// A 36-symbol alphabet used by Vigenere, and by Shift when useDigits is set. The order of
		/// its symbols decides what each shift maps to.
		/// </summary>
		private static string LettersAndDigits = "ABCD0EF1GH2IJ3KL4MN5OP6QR7ST8UV9WXYZ";
		#endregion

		/// <summary>
		/// Works by index arithmetic modulo the alphabet length. For example, with letters and
		/// shift 3, 'Y' has index 24 and maps to (24+3)%26=1, which is 'B'. Decoding 'B' gives
		/// (1+26-3)%26=24, which is 'Y'.
		/// </summary>
		public static string Shift(string text, int shift, bool useDigits, bool decode)
		{
			string alphabet = useDigits ? LettersAndDigits : Letters;
			text = text.ToUpper();
			StringBuilder stringBuilder = new StringBuilder(text.Length);
			int position = -1;
			while ((position = position + 1) <= text.Length - 1)
			{
				int index = alphabet.IndexOf(text[position]);
				if (index == -1)
				{
					stringBuilder.Append(text[position]);
				}
				else if (decode)
				{
					stringBuilder.Append(alphabet[(index + alphabet.Length - shift) % alphabet.Length]);
				}
				else
				{
					stringBuilder.Append(alphabet[(index + shift) % alphabet.Length]);
				}
			}
			return stringBuilder.ToString();
		}
		public static string Rot13(string text)
		{
			// A shift of 13 on the 26-letter alphabet is its own inverse, so applying it twice
			// returns the uppercased input.
			string result = TextCipher.Shift(text, 13, false, false);
			return result;
		}
		public static string Vigenere(string text, string key, bool decode)
		{
			string result;
			if (!(key == string.Empty) && !(text == string.Empty))
			{
                string alphabet = LettersAndDigits;
				StringBuilder stringBuilder = new StringBuilder(text.Length);
				text = text.ToUpper();
				key = key.ToUpper();
				int position = -1;
				while ((position = position + 1) < text.Length)
				{
					int textIndex = alphabet.IndexOf(text[position]);
					// The key cycles by position modulo its length. Position also advances over
					// pass-through characters, so they still use up a key character.
					int keyIndex = alphabet.IndexOf(key[position % key.Length]);
					if (textIndex == -1 || keyIndex == -1)
					{
						stringBuilder.Append(text[position]);
					}
					else if (decode)
					{
						stringBuilder.Append(alphabet[(textIndex + alphabet.Length - keyIndex) % alphabet.Length]);
					}
					else
					{
						stringBuilder.Append(alphabet[(textIndex + keyIndex) % alphabet.Length]);
					}
				}
				result = stringBuilder.ToString();
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}
		public static string KeepAlphanumeric(string text)
		{
			// Walks backward so that removing a character does not shift the indices still to be
			// visited. The uppercase copy is only used to test each character, so kept characters
			// keep their original case.
			int i = text.Length - 1;
			while (i >= 0)
			{
				char c = char.ToUpper(text[i]);
				if (!((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')))
				{
					text = text.Remove(i, 1);
				}
				i--;
			}
			return text;
		}
		public static string Reverse(string text)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int position = text.Length - 1;
			while (position >= 0)
			{
				stringBuilder.Append(text[position]);
				position--;
			}
			return stringBuilder.ToString();
		}
		public static string ReverseBlocks(string text, int blockSize)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				int length;
				// Only a final partial block comes out shorter. For example, "ABCDEFG" with size 3
				// gives "CBA"+"FED"+"G".
				if (i + blockSize > text.Length - 1)
				{
					length = text.Length - i;
				}
				else
				{
					length = blockSize;
				}
				stringBuilder.Append(TextCipher.Reverse(text.Substring(i, length)));
				i += blockSize;
			}
			return stringBuilder.ToString();
		}
		public static string Group(string text, int groupSize)
		{
			string result;
			// A text no longer than groupSize is returned unchanged. Otherwise a dash goes between
			// groups, so "ABCDEFGH" with size 3 gives "ABC-DEF-GH".
			if (text.Length <= groupSize)
			{
				result = text;
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				while (text.Length > 0)
				{
					stringBuilder.Append(text.Substring(0, Math.Min(groupSize, text.Length)));
					text = text.Substring(Math.Min(groupSize, text.Length));
					if (text.Length > 0)
					{
						stringBuilder.Append("-");
					}
				}
				result = stringBuilder.ToString();
			}
			return result;
		}
        /// <summary>
        /// Tries the CNG implementation first and falls back to MD5.Create if the platform rejects
        /// it. The UTF-8 bytes of the text are hashed, and each byte becomes two uppercase hex
        /// digits, giving 32 characters.
        /// </summary>
        public static string Md5Hex(string text)
		{
			MD5 md5;
			try
			{
				md5 = new MD5Cng();
			}
			catch (PlatformNotSupportedException)
			{
				md5 = MD5.Create();
			}
			string result;
			// Returns an empty string if no hasher could be obtained.
			if (md5 == null)
			{
				result = string.Empty;
			}
			else
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				bytes = md5.ComputeHash(bytes);
				StringBuilder stringBuilder = new StringBuilder();
				byte[] array = bytes;
				for (int i = 0; i < array.Length; i++)
				{
					byte b = array[i];
					stringBuilder.Append(b.ToString("x2").ToUpper());
				}
				result = stringBuilder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Uses the same fallback and formatting as Md5Hex, but gives 64 hex characters.
		/// </summary>
		public static string Sha256Hex(string text)
		{
			SHA256 sha;
			try
			{
				sha = new SHA256Cng();
			}
			catch (PlatformNotSupportedException)
			{
				sha = SHA256.Create();
			}
			string result;
			if (sha == null)
			{
				result = string.Empty;
			}
			else
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				bytes = sha.ComputeHash(bytes);
				StringBuilder stringBuilder = new StringBuilder();
				byte[] array = bytes;
				for (int i = 0; i < array.Length; i++)
				{
					byte b = array[i];
					stringBuilder.Append(b.ToString("x2").ToUpper());
				}
				result = stringBuilder.ToString();
			}
			return result;
		}
    }
}
