/*
 * Turns values into bytes and back, and encrypts those bytes. Write puts a Tag byte before each
 * value and recurses into dictionaries and arrays, and Read mirrors it step for step, so the two
 * must always change together. Encrypt puts a fresh 16-byte IV in front of the AES-CBC output, and
 * Decrypt splits it off again using the same static key. SHA256 and the hex helpers give uppercase
 * hex strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dordevel.Crypto
{
    /// <summary>
    /// Hashing, a symmetric cipher with the app's own key, and a tagged binary format that keeps
    /// the boxed type of every value SavePrefs stores.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// SHA-256 gives 32 bytes, so Aes works with a 256-bit key, the same one in every run.
        /// </summary>
        private static readonly byte[] key = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes("Dordevel.SavePrefs.Key"));

        /// <summary>
        /// Each member's number is the byte written before a value (Null is 0, Dictionary is 7), so
        /// reordering the members makes bytes already written read as other types.
        /// </summary>
        private enum Tag : byte
        {
            Null, Int, Long, Float, String, Bytes, Array, Dictionary
        }

        /// <summary>
        /// These are the only element types an array may have. Both TagOf on write and the lookup
        /// in Read go through this map, so long[] or double[] throw on write. byte[] never reaches
        /// it, because the Bytes case catches it first.
        /// </summary>
        private static readonly Dictionary<Tag, Type> arrayTypes = new Dictionary<Tag, Type>
        {
            {Tag.Int, typeof(int)}, {Tag.Float, typeof(float)}, {Tag.String, typeof(string)}
        };

        public static string SHA256(string value)
        {
            return ConvertToHex(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// AES with a random IV written before the cipher text.
        /// </summary>
        public static byte[] Encrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                // CBC pads to whole 16-byte blocks, so 20 bytes of data encrypt to 32, and the
                // result is 48 bytes with the IV.
                var encrypted = aes.EncryptCbc(data, aes.IV);
                var result = new byte[aes.IV.Length + encrypted.Length];
                aes.IV.CopyTo(result, 0);
                encrypted.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        public static byte[] Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // The first 16 bytes are the IV (the AES block size) and the rest is the cipher
                // text. Input shorter than 16 bytes throws when the span is built.
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), new ReadOnlySpan<byte>(data, 0, 16));
            }
        }

        public static string ConvertToHex(byte[] data)
        {
            return Convert.ToHexString(data);
        }

        public static byte[] ConvertFromHex(string hex)
        {
            return Convert.FromHexString(hex);
        }

        public static byte[] SerializeToBytes(object value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                Write(writer, value);
                // Flushing before ToArray makes sure everything written is in the stream when it
                // is copied out.
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Throws when the bytes are not a value of type T in this format.
        /// </summary>
        public static T DeserializeFromBytes<T>(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                // The cast throws when the stored type differs, e.g. a stored long read as int,
                // because a boxed long does not unbox to int.
                return (T) Read(reader);
            }
        }

        private static void Write(BinaryWriter writer, object value)
        {
            switch (value)
            {
                // Case order matters: byte[] and Dictionary are tested before Array, since byte[]
                // is also an Array and would otherwise go down the element-by-element path.
                case null: writer.Write((byte) Tag.Null); break;
                case int v: writer.Write((byte) Tag.Int); writer.Write(v); break;
                case long v: writer.Write((byte) Tag.Long); writer.Write(v); break;
                case float v: writer.Write((byte) Tag.Float); writer.Write(v); break;
                case string v: writer.Write((byte) Tag.String); writer.Write(v); break;
                case byte[] v:
                    writer.Write((byte) Tag.Bytes);
                    // Raw bytes are written after their length, because BinaryWriter writes no
                    // length of its own for a byte array.
                    writer.Write(v.Length);
                    writer.Write(v);
                    break;
                case Dictionary<string, object> v:
                    writer.Write((byte) Tag.Dictionary);
                    writer.Write(v.Count);
                    foreach (var pair in v)
                    {
                        writer.Write(pair.Key);
                        Write(writer, pair.Value);
                    }
                    break;
                case Array v:
                    // The element tag is found before anything is written, so an unsupported array
                    // throws without leaving a stray Array tag in the stream.
                    var elementTag = TagOf(v.GetType().GetElementType());
                    writer.Write((byte) Tag.Array);
                    writer.Write((byte) elementTag);
                    writer.Write(v.Length);
                    // Each element also carries its own tag: int[] {1, 2} becomes Array, Int,
                    // length 2, then Int 1 and Int 2, which is 1+1+4+5+5 = 16 bytes.
                    foreach (var item in v)
                    {
                        Write(writer, item);
                    }
                    break;
                default:
                    throw new NotSupportedException("Can't serialize " + value.GetType());
            }
        }

        private static Tag TagOf(Type type)
        {
            foreach (var pair in arrayTypes)
            {
                if (pair.Value == type)
                    return pair.Key;
            }
            throw new NotSupportedException("Can't serialize an array of " + type);
        }

        private static object Read(BinaryReader reader)
        {
            var tag = (Tag) reader.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Int: return reader.ReadInt32();
                case Tag.Long: return reader.ReadInt64();
                case Tag.Float: return reader.ReadSingle();
                case Tag.String: return reader.ReadString();
                // The length is read first, then that many bytes.
                case Tag.Bytes: return reader.ReadBytes(reader.ReadInt32());
                case Tag.Dictionary:
                    var count = reader.ReadInt32();
                    var dictionary = new Dictionary<string, object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        var key = reader.ReadString();
                        // A repeated key keeps the later value.
                        dictionary[key] = Read(reader);
                    }
                    return dictionary;
                case Tag.Array:
                    // A tag missing from the map, such as Long, throws KeyNotFoundException.
                    var elementType = arrayTypes[(Tag) reader.ReadByte()];
                    var array = Array.CreateInstance(elementType, reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Read(reader), i);
                    }
                    return array;
                default:
                    throw new InvalidDataException("Unknown tag " + tag);
            }
        }
    }
}
