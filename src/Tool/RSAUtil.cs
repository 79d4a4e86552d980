/*
 * Signs and verifies data with RSA using keys given as Base64 DER text. Sign parses a private key
 * by walking its ASN.1 bytes by hand: DecodePrivateKeyInfo checks and strips the outer wrapper,
 * DecodePrivateKey reads the version and eight key integers, and GetIntegerSize reads each
 * integer's length. CheckSign instead copies modulus and exponent from fixed offsets of the public
 * key bytes. Both build an RSACryptoServiceProvider in the machine key store and hash with SHA-1,
 * or MD5 when asked.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace VelviNix.Tool
{
    public class RSAUtil
    {

        #region 签名验签方法

        /// <summary>
        /// charset picks how content is encoded before hashing; "MD5" selects MD5 and any other
        /// hashAlgorithm keeps SHA-1. SignData hashes and signs with PKCS#1 v1.5 padding, and the
        /// signature bytes come back as Base64.
        /// </summary>
        public static string Sign(string privateKey, string content, string charset = "UTF-8", string hashAlgorithm = "SHA1")
        {
            RSACryptoServiceProvider rsa = DecodePrivateKeyInfo(privateKey);

            HashAlgorithm sha = new SHA1CryptoServiceProvider();
            if (hashAlgorithm == "MD5")
            {
                sha = new MD5CryptoServiceProvider();
            }
            var dataBytes = System.Text.Encoding.GetEncoding(charset).GetBytes(content);
            return Convert.ToBase64String(rsa.SignData(dataBytes, sha));
        }

        /// <summary>
        /// Any failure, from bad Base64 in sign or publicKey to a key shorter than 162 bytes,
        /// returns false instead of throwing.
        /// </summary>
        public static bool CheckSign(string publicKey, string content, string sign, string charset = "UTF-8", string hashAlgorithm = "SHA1")
        {
            try
            {
                RSACryptoServiceProvider rsa = DecodePublicKey(publicKey);
                HashAlgorithm sha = new SHA1CryptoServiceProvider();
                if (hashAlgorithm == "MD5")
                {
                    sha = new MD5CryptoServiceProvider();
                }
                var dataBytes = System.Text.Encoding.GetEncoding(charset).GetBytes(content);
                var signBytes = Convert.FromBase64String(sign);

                var verifyResult = rsa.VerifyData(dataBytes, sha, signBytes);

                return verifyResult;

            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region 解析Java私钥

        private static RSACryptoServiceProvider DecodePrivateKeyInfo(string privateKey)
        {
            // Null or empty key text throws here; malformed Base64 throws FormatException on the
            // next line.
            if (string.IsNullOrEmpty(privateKey)) throw new Exception("传入私钥不能为空！");

            var data = Convert.FromBase64String(privateKey);

            // --------- Set up stream to read the asn.1 encoded SubjectPublicKeyInfo blob ------
            byte[] seqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seq = new byte[seqOID.Length];

            var mem = new MemoryStream(data);

            // The total length is kept so that everything after the wrapper can be read in one
            // step at the end.
            var lenstream = (int)mem.Length;
            var binr = new BinaryReader(mem);    //wrap Memory Stream with BinaryReader for easy reading
            byte bt = 0;
            ushort twobytes = 0;

            try
            {

                //
                //data read as little endian order (actual data order for Sequence is 30 81)
                twobytes = binr.ReadUInt16();
                // The outer sequence must use a long-form length of one (0x81) or two (0x82)
                // bytes; those length bytes are skipped unchecked, and any other header returns
                // null.
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                {
                    binr.ReadByte();    //advance 1 byte
                }
                else if (twobytes == 0x8230)
                {
                    binr.ReadInt16();   //advance 2 bytes
                }
                else
                {
                    return null;
                }


                // version number
                bt = binr.ReadByte();
                // Expects the version as an integer of length 1 and value 0, bytes 02 01 00, the
                // last two read little-endian as 0x0001.
                if (bt != 0x02)
                {
                    return null;
                }

                twobytes = binr.ReadUInt16();
                if (twobytes != 0x0001)
                {
                    return null;
                }

                // The next 15 bytes must equal seqOID exactly; anything else returns null.
                seq = binr.ReadBytes(seqOID.Length);
                //read the Sequence OID
                if (!CompareBytearrays(seq, seqOID)) //make sure Sequence for OID is correct
                {
                    return null;
                }

                bt = binr.ReadByte();
                // 0x04 is the DER octet string tag; its contents are the inner key.
                if (bt != 0x04) //expect an Octet string 
                {
                    return null;
                }

                // After 0x81 one length byte follows and after 0x82 two; any other value is itself
                // the length and nothing more is skipped.
                bt = binr.ReadByte();       //read next byte, or next 2 bytes is      0x81 or 0x82; otherwise bt is the byte count
                if (bt == 0x81)
                {
                    binr.ReadByte();
                }
                else
                {
                    if (bt == 0x82)
                    {
                        binr.ReadUInt16();
                    }
                }

                // The rest of the buffer is taken as the inner key rather than the declared octet
                // length; with two-byte lengths the position here is 26, so a 634-byte key yields
                // 608 bytes.
                var rsaprivkey = binr.ReadBytes((int)(lenstream - mem.Position));

                // A null from the inner parse is returned to Sign unchanged.
                return DecodePrivateKey(rsaprivkey);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { binr.Close(); }
        }

        private static RSACryptoServiceProvider DecodePrivateKey(byte[] privateKey)
        {
            byte[] MODULUS, E, D, P, Q, DP, DQ, IQ;


            // ---------  Set up stream to decode the asn.1 encoded RSA private key  ------
            var binr = new BinaryReader(new MemoryStream(privateKey));  //wrap Memory Stream with BinaryReader for easy reading
            byte bt = 0;
            ushort twobytes = 0;
            int elems = 0;
            try
            {
                twobytes = binr.ReadUInt16();
                // Same long-form sequence header check as the wrapper; anything else returns null.
                if (twobytes == 0x8130)
                {
                    binr.ReadByte();
                }
                else if (twobytes == 0x8230)
                {
                    binr.ReadInt16();
                }
                else
                {
                    return null;
                }

                twobytes = binr.ReadUInt16();
                // Version integer bytes 02 01 read little-endian as 0x0102, followed by the value
                // byte 00.
                if (twobytes != 0x0102)  //version number
                {
                    return null;
                }
                bt = binr.ReadByte();
                if (bt != 0x00)
                {
                    return null;
                }


                //------  all private key components are Integer sequences ----
                elems = GetIntegerSize(binr);
                // Components are read in their fixed ASN.1 order, modulus first; GetIntegerSize
                // has already consumed leading zeros, so a 1024-bit modulus encoded as 129 bytes
                // with a 00 prefix yields 128 bytes.
                MODULUS = binr.ReadBytes(elems);


                elems = GetIntegerSize(binr);
                E = binr.ReadBytes(elems);


                elems = GetIntegerSize(binr);
                // RSAParameters needs D as long as the modulus and P, Q, DP, DQ and InverseQ
                // exactly half as long, so shorter values are left-padded: a 127-byte D becomes
                // 128 bytes with one leading 00.
                D = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length);



                elems = GetIntegerSize(binr);
                P = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length / 2);


                elems = GetIntegerSize(binr);
                Q = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length / 2);

                elems = GetIntegerSize(binr);
                DP = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length / 2);


                elems = GetIntegerSize(binr);
                DQ = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length / 2);

                elems = GetIntegerSize(binr);
                IQ = FixShortageOfArray(binr.ReadBytes(elems), MODULUS.Length / 2);




                // ------- create RSACryptoServiceProvider instance and initialize with public key -----
                CspParameters options = new CspParameters();
                // UseMachineKeyStore places the key container in the machine store instead of the
                // current user's profile.
                options.Flags = CspProviderFlags.UseMachineKeyStore;
                // The 1024 size only sets a starting key; ImportParameters replaces it, so the
                // imported modulus decides the real size.
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(1024, options);
                RSAParameters RSAparams = new RSAParameters();
                RSAparams.Modulus = MODULUS;
                RSAparams.Exponent = E;
                RSAparams.D = D;
                RSAparams.P = P;
                RSAparams.Q = Q;
                RSAparams.DP = DP;
                RSAparams.DQ = DQ;
                RSAparams.InverseQ = IQ;
                RSA.ImportParameters(RSAparams);

                return RSA;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                binr.Close();
            }
        }

        /// <summary>
        /// Left-pads with zeros, keeping the big-endian value: 01 02 padded to 4 becomes 00 00 01
        /// 02. An array already of that length is returned as is.
        /// </summary>
        private static byte[] FixShortageOfArray(byte[] needFixArray, int length)
        {
            if (needFixArray.Length == length)
            {
                return needFixArray;
            }
            var newArray = new byte[length];
            Buffer.BlockCopy(needFixArray, 0, newArray, newArray.Length - needFixArray.Length, needFixArray.Length);
            return newArray;
        }

        #endregion

        #region 解析Java公钥

        private static RSACryptoServiceProvider DecodePublicKey(string publicKey)
        {
            byte[] PublicKeyBytes = Convert.FromBase64String(publicKey);

            // Modulus and exponent are copied from fixed positions, so the key must have the exact
            // layout of a 1024-bit key with a 3-byte exponent; 162 is where the exponent ends, 159
            // + 3.
            if (PublicKeyBytes.Length < 162)
            {
                throw new Exception("公钥Byte[]长度小于162");
            }

            #region MyRegion

            byte[] bit2Bytes = new byte[128];
            byte[] bit3Bytes = new byte[3];

            try
            {
                // Bytes 29 to 156 become the 128-byte modulus and 159 to 161 the exponent; the
                // bytes before and between them are not checked.
                Array.Copy(PublicKeyBytes, 29, bit2Bytes, 0, 128);
                Array.Copy(PublicKeyBytes, 159, bit3Bytes, 0, 3);

                RSAParameters RSAKeyInfo = new RSAParameters();

                RSAKeyInfo.Modulus = bit2Bytes; //16进制represent 256位数127字节
                RSAKeyInfo.Exponent = bit3Bytes;//10进制represent 65537数3字节

                CspParameters options = new CspParameters();
                options.Flags = CspProviderFlags.UseMachineKeyStore;
                RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(1024, options);
                rsaProvider.ImportParameters(RSAKeyInfo);

                return rsaProvider;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            #endregion
        }
        #endregion

        #region 小函数

        /// <summary>
        /// Reads one DER integer header and returns its content length minus leading zero bytes,
        /// leaving the reader on the first nonzero content byte; returns 0 when the tag is not
        /// 0x02, without rewinding.
        /// </summary>
        private static int GetIntegerSize(BinaryReader binr)
        {
            byte bt = 0;
            byte lowbyte = 0x00;
            byte highbyte = 0x00;
            int count = 0;
            bt = binr.ReadByte();
            if (bt != 0x02)     //expect integer
            {
                return 0;
            }
            bt = binr.ReadByte();

            if (bt == 0x81)     //data size in next byte
            {
                count = binr.ReadByte();
            }
            else if (bt == 0x82)  //data size in next 2 bytes
            {
                highbyte = binr.ReadByte();
                lowbyte = binr.ReadByte();
                // The two big-endian length bytes are reordered for the little-endian
                // BitConverter: high 01 and low 01 give 257.
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                count = BitConverter.ToInt32(modint, 0);
            }
            else
            {
                //we already have the data size
                count = bt;
            }

            // Each leading 00 consumed lowers count by one, so 129 with one zero becomes 128.
            while (binr.ReadByte() == 0x00)
            {   //remove high order zeros in data
                count -= 1;
            }
            binr.BaseStream.Seek(-1, SeekOrigin.Current);   //last ReadByte wasn't a removed zero, so back up a byte
            return count;
        }

        /// <summary>
        /// Byte-by-byte equality; arrays of different length are unequal.
        /// </summary>
        private static bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i])
                    return false;
                i++;
            }
            return true;
        }

        #endregion
    }
}
