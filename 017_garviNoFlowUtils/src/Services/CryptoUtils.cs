/*
 * Encrypts and decrypts text with Triple DES, passing keys and ciphertext around as uppercase hex
 * strings. It also converts between hex and bytes, generates keys and combines two keys into one.
 * GetKey creates a key, and GetSecretKey merges a client key with a host id into one. Encode and
 * Decode turn that hex back into bytes, derive the IV from the key's first bytes, and run
 * EncryptBytes or DecryptBytes through a CryptoStream. GetKey, Encode and Decode each replace the
 * static _TDES provider with a new instance, so no key state carries over between calls. Failures
 * are logged through a logger resolved on first use, and most of them become sentinel return
 * values rather than exceptions.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
namespace garviNo.FlowUtils.Services
{
    public static class CryptoUtils
    {
        /// <summary>
        /// Decode strips this newline from the ciphertext, so hex that has been wrapped over
        /// several lines still decodes.
        /// </summary>
        public const string VbLf = "\n";
       /// <summary>
       /// Shared by GetKey, Encode and Decode; each of them overwrites it with a fresh provider
       /// before use.
       /// </summary>
       private static TripleDESCryptoServiceProvider _TDES;
       private static ILog log = null;
       /// <summary>
       /// Resolves the logger from ApplicationContainer on the first call and caches it in log for
       /// every later call.
       /// </summary>
       public static ILog GetLog()
        {
            if (log == null)
            {
                log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(CryptoUtils));
            }
            return log;
        }
        
        
        /// <summary>
        /// create hash for an URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetUrlHexHash(string url)
        {
            string urlHash = string.Empty;

            url = url.ToUpper();
            int pos = url.IndexOf("HTTPS://");
            if (pos > -1)
                url = url.Substring(pos+8);
            pos = url.IndexOf("HTTP://");
            if (pos > -1)
                url = url.Substring(pos+7);

            foreach(char ch in url)
            {
                 pos = (int)ch;
                 pos = pos % 16;
                if (pos < 10)
                    urlHash = urlHash + (char)((int)'0' + pos);
                else
                    urlHash = urlHash + (char)((int)'A' + pos - 10);
            }

          
            return urlHash;
        }



		/// <summary>
		/// Genera una key a la medida necesaria para encriptar TDES
		/// </summary>
		/// <returns>Key HEX String value</returns>
		public static string GetKey(int keylen)
		{
			// "ERROR" is returned when the provider rejects the size, and it does not decode as a
			// hex key.
			string key = "ERROR";
			try
			{
				//create the krypto service provider
				//Create the symmetric algorithm namespace as a new instance of the TripleDES crypto provider (will be a 24 byte Key).
				_TDES = new TripleDESCryptoServiceProvider();

                // Reading Key after setting KeySize makes the provider generate a random key of
                // that many bits. TripleDES accepts 128 or 192 bits; for example, 192 gives 24
                // bytes and a 48-character hex string.
                _TDES.KeySize = keylen; // in Java generated that way: KeyGenerator kgen = KeyGenerator.getInstance("DESede");
                                        // kgen.Init(168)

				byte[] keyval = _TDES.Key;
				key = ByteArrayToHexString(keyval);
                GetLog().Debug("Key genereada, longitud: Hex=" + key.Length + " Bin=" + keyval.Length);
            }
			catch (Exception e)
			{
				GetLog().Debug("Key generation FAILED, Exception=" + e.ToString());
			}

			return key;
		}


		/// <summary>
		/// Encripta un string usando algoritmo TDES
		/// </summary>
		/// <param name="key">Llave expresada en texto HEXa</param>
		/// <param name="source">string para encriptar</param>
		/// <returns></returns>
		public static string Encode(string key, string source)
		{
            _TDES = new TripleDESCryptoServiceProvider();
            string resultEnc;
			// Nothing in Encode catches exceptions, so a key that is not hex or not 16 or 24 bytes
			// long throws to the caller.
			byte[] keyval = HexStringToByteArray(key);
			GetLog().Debug("Encoding, binary len key= " + keyval.Length +" hex= " +key.Length);
			_TDES.Key = keyval;
            // The IV is the first BlockSize/8 bytes of the key (8 for Triple DES). Decode applies
            // the same rule, so both sides agree without an IV being sent.
            _TDES.IV = _getIVFromKey(keyval, _TDES.BlockSize);
            GetLog().Debug("Block size =" + _TDES.BlockSize);
            GetLog().Debug("Secure key =" + !TripleDES.IsWeakKey(keyval));

            //prepare the data, make sure it doesn't get truncated
            byte[] data = System.Text.Encoding.UTF8.GetBytes(source);

            //encrypt
            byte[] bts_enc = EncryptBytes(_TDES.CreateEncryptor(), data);
			// The provider's default padding makes the output a whole number of 8-byte blocks: a
			// 5-byte UTF-8 source gives 16 hex characters, and an 8-byte source gives 32.
			resultEnc = ByteArrayToHexString(bts_enc);
			 
			GetLog().Debug("After encoding, data=" + resultEnc);

            // check decoding
			byte[] bts_dec = HexStringToByteArray(resultEnc); 
			// This round trip only feeds the log line below; the returned value never depends on
			// it.
			data = DecryptBytes(_TDES.CreateDecryptor(), bts_dec);
            string decryptedStr = System.Text.Encoding.UTF8.GetString(data); 
			GetLog().Debug("ClearStr matches source: " + (decryptedStr == source));

            return resultEnc;
		}


        /// <summary>
        /// Takes the IV length in bits and copies that many bytes' worth from the start of the key;
        /// for example, 64 bits copies key bytes 0 to 7.
        /// </summary>
        private static byte[] _getIVFromKey(byte[] key, int iVLen)
        {
            byte[] IV = new byte[iVLen / 8];
            if(iVLen/8 > key.Length)
                iVLen = key.Length;
            Buffer.BlockCopy(key, 0, IV, 0, iVLen / 8);  // De esta forma genero el IV unico por Key
            return IV;
        }


        public static string Decode(string key, string encrypted)
		{
			// Any failure, such as bad hex or a wrong key length, is logged and returns an empty
			// string, so an empty result can also mean a failed decode.
			string strOutput = string.Empty;
			try
			{
                encrypted = encrypted.Replace(VbLf, string.Empty);
                _TDES = new TripleDESCryptoServiceProvider();
				//turn our hex encoded 3des key back into a byte array
				byte[] keyval = HexStringToByteArray(key);
				// Key and IV are derived exactly as in Encode, so only text encoded with the same
				// hex key decodes.
				_TDES.Key = keyval;
				_TDES.IV = _getIVFromKey(keyval, _TDES.BlockSize);

				//temporary container for our decrypted bytes
				byte[] buffer;

				//hex decode our byte array
				byte[] bts_enc = HexStringToByteArray(encrypted);

				//perform decryption
				
				buffer = DecryptBytes(_TDES.CreateDecryptor(), bts_enc);
				
				
				strOutput = System.Text.Encoding.UTF8.GetString(buffer);
			}
			catch (Exception e)
			{
				GetLog().Error("Error decoding. Exception: " + e.ToString());
			}

			return strOutput;
		}


		public static byte[] EncryptBytes(ICryptoTransform encryptor, byte[] bytes)
		{
            byte[] cypherBytes;
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);

			cs.Write(bytes, 0, bytes.Length);
			// FlushFinalBlock pads and writes the last block. Without it, the final partial block
			// would never reach ms, and ToArray would return a truncated ciphertext.
			cs.FlushFinalBlock();
            cypherBytes = ms.ToArray();

			
			return cypherBytes;
		}


		public static byte[] DecryptBytes(ICryptoTransform decryptor, byte[] encryptedBytes)
		{
			MemoryStream ms = new MemoryStream(encryptedBytes);
			CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
			// Plaintext after padding removal is never longer than the ciphertext, so a buffer of
			// the ciphertext's length always fits.
			byte[] decryptedBytes = new byte[encryptedBytes.Length];
			byte[] result = new byte[decryptedBytes.Length];
            try
            {
                // The output is trimmed to the count Read returns; for example, 16 cipher bytes
                // holding 5 plain bytes yield a 5-byte array.
                int numBytes = cs.Read(decryptedBytes, 0, decryptedBytes.Length);
                if (numBytes < decryptedBytes.Length)
                {
                    byte[] tmp = new byte[numBytes];
                    Buffer.BlockCopy(decryptedBytes, 0, tmp, 0, numBytes);
                    result = tmp;
                }
            }
            catch (Exception e)
			{
				// On failure the caller receives result as allocated above: zero-filled and sized
				// to the input.
				GetLog().Error("Error decrypting. Exception: " + e.ToString());
			}

			return result;
		}

		/// <summary>
		/// Covert a byte array to string
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string ByteArrayToHexString(byte[] data)
		{
			// BitConverter yields pairs such as "0A-FF". Dropping the dashes gives "0AFF": always
			// uppercase, with two characters per byte.
			return BitConverter.ToString(data).Replace("-", string.Empty);
		}


		/// <summary>
		/// Convert a hex string to a byte array
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static byte[] HexStringToByteArray(string data)
		{
            byte[] bytearray = null;
            try
            {
                // Null, empty and whitespace input give an empty array, not null.
                if (string.IsNullOrWhiteSpace(data))
                {
                    bytearray = new byte[0];
                    return bytearray;
                }
                // Odd lengths are padded on the left, so "ABC" is read as "0ABC" and gives { 0x0A,
                // 0xBC }.
                if (data.Length % 2 > 0)
                {
                    data = "0" + data;
                }

                string[] strTemp = _splitString(data);

                byte[] byteTemp = new byte[data.Length / 2];
                for (int i = 0; i < strTemp.Length; i++)
                {
                    byteTemp[i] = Convert.ToByte(strTemp[i], 16); // Convert los bytes individuales en Hex a binario.
                }
                bytearray = byteTemp;
            }
            catch (Exception e)
            {
                // A non-hex pair makes Convert.ToByte throw, and the method then returns null,
                // which GetSecretKey tests for.
                GetLog().Error("Error HexStringToByteArray. Exception: " + e.ToString());
            }
            return bytearray;
        }

        private static string[] _splitString(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return new string[0];
            }
            // Cuts the string into two-character pairs. Callers pass even lengths; with an odd
            // length the last character would be dropped.
            string[] strTemp = new string[data.Length / 2];
            for (int i = 0; i < (data.Length) / 2; i++)
            { strTemp[i] = data.Substring((2 * i), 2); }

            return strTemp; // asi debiera funcionar (tratar arreglo recibido como HEXa)
        }

        // Get secret key using the Session Key from the client and the HostId
        // This same code need to be in FLOW MOBILE
        public static string GetSecretKey(string clientKey, string hostId)
        {
            // The longer input becomes the base only if it is more than 7 bytes longer than the
            // other; the other is then XORed into the base starting at offset 7. Example: with a
            // 24-byte clientKey and an 8-byte hostId, 8 is not over 31, so clientKey is the base
            // and hostId changes its bytes 7 to 14. Each HexStringToByteArray call returns a new
            // array, so the caller's strings are untouched.
            byte[] secretKey, otherKey;

            // A key or host id that is no hex string derives no key, so nothing decodes with it.
            if (HexStringToByteArray(hostId) == null || HexStringToByteArray(clientKey) == null)
                return null;

            // We not assume hostId is greater that clientKey
            if (HexStringToByteArray(hostId).Length > HexStringToByteArray(clientKey).Length+7)
            {
                secretKey = HexStringToByteArray(hostId);
                otherKey = HexStringToByteArray(clientKey);
            }
            else
            {
                secretKey = HexStringToByteArray(clientKey);
                otherKey = HexStringToByteArray(hostId);
            }
            // Xor key
            for (int i = 0; i < otherKey.Length; i++)
            {
                // Bytes that would land past the end of the base are skipped, so the result keeps
                // the base's length; a 24-byte base stays a valid Triple DES key.
                if (i + 7 < secretKey.Length)
                    secretKey[i + 7] = (byte)(secretKey[i + 7] ^ otherKey[i]);
            }

            string key = ByteArrayToHexString(secretKey);
            return key;
        }

        public static string getValidHex(string data)
        {

            // Empty input is returned unchanged.
            if (data.Length == 0)
            {
                return data;
            }
            int i = 0;
            string fb = null;
            string vf = null;

            data = data.ToUpper();

            // Each uppercased character is compared as a one-character string with CompareTo. One
            // that sorts before "0" becomes "0" and one that sorts after "F" becomes "F", so "1g"
            // yields "1F".
            for (i = 0; i <= data.Length - 1; i++)
            {
                fb = data.Substring(i, 1);

                if (fb.CompareTo("0") < 0)
                {
                    fb = "0";
                }

                if (fb.CompareTo("F") > 0)
                {
                    fb = "F";
                }
                vf = vf + fb;
            }

            return vf;

        }


    }
}
