/*
 * Registers SQLite scalar functions that turn column values into blobs and back: binary
 * serialization, gzip compression with a length prefix and password-based Rijndael encryption,
 * plus XPath queries, Base64 and MD5. Serialize, Compress, MD5 and Encrypt first write their
 * argument with BinaryFormatter. Deserialize, StringOfDeserialized, Decompress and Decrypt read
 * such bytes back through SQLiteValueBinder, so each writer's output is meant for its matching
 * reader. Each call creates whatever formatter, streams or keys it needs, and nothing is shared
 * between calls. A null argument or any exception yields a null result instead of an SQL error.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace DefaultPlugin
{
    #region 序列化与反序列化

    /// <summary>
    /// Lets the deserializing functions make only the value types that SQLite hands to a function
    /// (integer, real, text and blob), so a blob from a database can't make any other type.
    /// </summary>
    internal sealed class SQLiteValueBinder : SerializationBinder
    {
        /// <summary>
        /// The .NET types that SQLite integer, real, text and blob values arrive as; matching is on
        /// FullName alone, e.g. "System.Int64" or "System.Byte[]".
        /// </summary>
        private static readonly Type[] _valueTypes = { typeof(long), typeof(double), typeof(string), typeof(byte[]) };

        /// <summary>
        /// Ignores assemblyName, so a matching full name binds to the local type whatever assembly
        /// the stream names; an unknown name throws SerializationException, which each caller's
        /// catch turns into a null result.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = _valueTypes.FirstOrDefault(t => t.FullName == typeName);
            if (type == null)
            {
                throw new SerializationException(typeName);
            }
            return type;
        }
    }

    /// <summary>
    /// Serialize(value) returns the BinaryFormatter bytes of value as a blob, or null when value is
    /// NULL, its runtime type isn't marked serializable, or writing fails.
    /// </summary>
    [SQLiteFunction(Name = "Serialize", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Serialize : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // The long, double, string and byte[] values SQLite passes all carry the
                // serializable attribute, so this check lets every SQLite value through.
                if (args[0] != null && args[0].GetType().IsSerializable)
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        binaryFormatter.Serialize(memoryStream, args[0]);
                        // ToArray copies only the written bytes, not the stream's spare buffer
                        // capacity.
                        return memoryStream.ToArray();
                    }
                }
            }
            catch(Exception) 
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Deserialize(blob) reverses Serialize and yields the stored long, double, string or byte[]; a
    /// text argument fails the byte[] cast and gives null.
    /// </summary>
    [SQLiteFunction(Name = "Deserialize", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Deserialize : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    // The binder limits the types the blob may name to the four SQLite value
                    // types; a blob naming any other type ends in null.
                    BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SQLiteValueBinder() };
                    using (MemoryStream memoryStream = new MemoryStream((byte[])args[0]))
                    {
                        return binaryFormatter.Deserialize(memoryStream);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// StringOfDeserialized(blob) is Deserialize followed by ToString, e.g. a serialized integer 42
    /// gives the text "42", while a stored blob gives "System.Byte[]".
    /// </summary>
    [SQLiteFunction(Name = "StringOfDeserialized", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class StringOfDeserialized : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SQLiteValueBinder() };
                    using (MemoryStream memoryStream = new MemoryStream((byte[])args[0]))
                    {
                        return binaryFormatter.Deserialize(memoryStream).ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    #endregion

    #region XPath

    /// <summary>
    /// XPath(xml, expression) parses the xml text as one element and evaluates the expression
    /// against it.
    /// </summary>
    [SQLiteFunction(Name = "XPath", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class XPathEvaluate : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null && args[1] != null)
                {
                    // XElement.Parse needs exactly one root element; malformed text throws and the
                    // function returns null.
                    System.Xml.Linq.XElement xElement = System.Xml.Linq.XElement.Parse((string)args[0]);
                    object evaluate = System.Xml.XPath.Extensions.XPathEvaluate(xElement, (string)args[1]);
                    // Node-set results come back as IEnumerable<object>; a string result is
                    // IEnumerable<char>, which doesn't convert because char is a value type, so
                    // text also takes the direct return below.
                    var nodes = evaluate as System.Collections.Generic.IEnumerable<object>;
                    if (nodes == null)
                    {
                        // A number, text or boolean result.
                        return evaluate;
                    }
                    if (nodes.Count() > 0)
                    {
                        // Each node's ToString is its markup, e.g. matches <a>1</a> and <a>2</a>
                        // give "<a>1</a>", a newline, then "<a>2</a>"; Aggregate without a seed
                        // throws on an empty sequence, which the Count check above keeps from
                        // happening.
                        return nodes.Select(item => item.ToString())
                            .Aggregate((a, b) => a + Environment.NewLine + b);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Also reached for an empty node set.
            return null;
        }
    }

    #endregion

    #region 压缩与解压缩


    /// <summary>
    /// Compress(value) serializes value and returns a blob of a 4-byte length followed by the gzip
    /// of those bytes; Decompress expects exactly this layout.
    /// </summary>
    [SQLiteFunction(Name = "Compress", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Compress : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        binaryFormatter.Serialize(memoryStream, args[0]);

                        byte[] originalData = memoryStream.ToArray();
                        using (MemoryStream outputMemoryStream = new MemoryStream())
                        {
                            // BitConverter uses machine byte order, e.g. 300 serialized bytes give
                            // 2C 01 00 00 on a little-endian machine, and Decompress reads the
                            // prefix back with the same order.
                            byte[] contentLength = BitConverter.GetBytes(originalData.Length);
                            outputMemoryStream.Write(contentLength, 0, contentLength.Length);
                            // The gzip data follows the prefix in the same stream; disposing the
                            // gzip stream flushes its last block and trailer, so ToArray must come
                            // after this block.
                            using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(outputMemoryStream, System.IO.Compression.CompressionMode.Compress))
                            {
                                gzipStream.Write(originalData, 0, originalData.Length);
                            }

                            // Disposing the GZipStream also closed outputMemoryStream, but a
                            // closed MemoryStream still returns its bytes from ToArray.
                            return outputMemoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Decompress(blob) undoes Compress and yields the original value through the restricted
    /// binder.
    /// </summary>
    [SQLiteFunction(Name = "Decompress", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Decompress : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    using (MemoryStream inputMemoryStream = new MemoryStream((byte[])args[0]))
                    {
                        byte[] contentLength = new byte[4];
                        inputMemoryStream.Read(contentLength, 0, contentLength.Length);
                        // The first four bytes are the uncompressed length that Compress wrote.
                        int length = BitConverter.ToInt32(contentLength, 0);

                        byte[] unzippedData;
                        // leaveOpen is true, so disposing the gzip stream leaves inputMemoryStream
                        // to its own using block.
                        using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(inputMemoryStream, System.IO.Compression.CompressionMode.Decompress, true))
                        {
                            // The buffer is sized from the prefix; a negative length throws and
                            // the function returns null.
                            unzippedData = new byte[length];
                            int offset = 0;
                            int read;
                            // Read may return fewer bytes than asked for, so the loop keeps
                            // reading until length bytes are in or the stream ends; if it ends
                            // early the rest of the buffer stays zero.
                            while (offset < length && (read = gzipStream.Read(unzippedData, offset, length - offset)) > 0)
                            {
                                offset += read;
                            }
                        }

                        using (MemoryStream unzippedMemoryStream = new MemoryStream(unzippedData, 0, length))
                        {
                            BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SQLiteValueBinder() };
                            return binaryFormatter.Deserialize(unzippedMemoryStream);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    #endregion

    #region BASE64

    /// <summary>
    /// Base64Encode(value) returns Base64 text, e.g. the integer 42 becomes "42", then the bytes 34
    /// 32, then "NDI=".
    /// </summary>
    [SQLiteFunction(Name = "Base64Encode", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Base64Encode : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    // A blob's own bytes; any other value as UTF-8 text.
                    byte[] data = args[0] as byte[] ?? System.Text.Encoding.UTF8.GetBytes(System.Convert.ToString(args[0], System.Globalization.CultureInfo.InvariantCulture));
                    return System.Convert.ToBase64String(data);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Base64Decode(text) returns the decoded bytes as a blob, not as text, so decoding an encoded
    /// string yields its UTF-8 bytes; a non-text argument or invalid Base64 gives null.
    /// </summary>
    [SQLiteFunction(Name = "Base64Decode", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class Base64Decode : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    return System.Convert.FromBase64String((string)args[0]);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    #endregion

    #region MD5

    /// <summary>
    /// MD5(value) returns the 16-byte digest as a blob.
    /// </summary>
    [SQLiteFunction(Name = "MD5", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class MD5 : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // The digest covers the BinaryFormatter bytes, which include type
                        // information, so it differs from the MD5 of the raw text or blob bytes.
                        binaryFormatter.Serialize(memoryStream, args[0]);

                        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                        return md5.ComputeHash(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    #endregion

    #region 加密与解密

    /// <summary>
    /// Encrypt(value, password) serializes value and encrypts it with a key and IV derived from the
    /// password; Decrypt needs the same password to reverse it.
    /// </summary>
    [SQLiteFunction(Name = "Encrypt", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class Encrypt : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null && args[1] != null)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        binaryFormatter.Serialize(memoryStream, args[0]);

                        // placeholder salt
                        System.Security.Cryptography.Rfc2898DeriveBytes crypto = new System.Security.Cryptography.Rfc2898DeriveBytes((string)args[1], new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                        // Successive GetBytes calls continue one derived stream, so the key is the
                        // first 32 bytes (a 256-bit key) and the IV the next 16; Decrypt draws
                        // them in the same order to get the same pair.
                        var key = crypto.GetBytes(32);
                        var iv = crypto.GetBytes(16);

                        // Rijndael's default 128-bit block matches the 16-byte IV.
                        var rijndael = System.Security.Cryptography.Rijndael.Create();
                        rijndael.Key = key;
                        rijndael.IV = iv;

                        using (MemoryStream outputMemoryStream = new MemoryStream())
                        {
                            // Disposing the CryptoStream writes the final padded block, so the
                            // output is read only after this block ends.
                            using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputMemoryStream, rijndael.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                            {
                                byte[] originalData = memoryStream.ToArray();
                                cryptoStream.Write(originalData, 0, originalData.Length);
                            }

                            // With the default PKCS7 padding the result is rounded up to whole
                            // 16-byte blocks, e.g. 40 serialized bytes give 48, and exactly 32
                            // also give 48 because a full padding block is added.
                            return outputMemoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Decrypt(blob, password) reverses Encrypt and deserializes the result through the restricted
    /// binder; a wrong password or altered blob that makes decryption or deserialization throw
    /// gives null.
    /// </summary>
    [SQLiteFunction(Name = "Decrypt", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class Decrypt : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                if (args[0] != null && args[1] != null)
                {
                    // placeholder salt
                    System.Security.Cryptography.Rfc2898DeriveBytes crypto = new System.Security.Cryptography.Rfc2898DeriveBytes((string)args[1], new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                    var key = crypto.GetBytes(32);
                    var iv = crypto.GetBytes(16);

                    var rijndael = System.Security.Cryptography.Rijndael.Create();
                    rijndael.Key = key;
                    rijndael.IV = iv;

                    using (MemoryStream outputMemoryStream = new MemoryStream())
                    {
                        // Writing ciphertext through a decryptor in Write mode puts plaintext into
                        // outputMemoryStream, and disposing it strips the padding from the last
                        // block before the bytes are read below.
                        using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputMemoryStream, rijndael.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            byte[] dataBytes = (byte[])args[0];
                            cryptoStream.Write(dataBytes, 0, dataBytes.Length);
                        }
                        // ToArray on the closed stream copies the plaintext into a fresh readable
                        // stream for the formatter.
                        using (MemoryStream memoryStream = new MemoryStream(outputMemoryStream.ToArray()))
                        {
                            BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new SQLiteValueBinder() };
                            return binaryFormatter.Deserialize(memoryStream);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    #endregion
}
