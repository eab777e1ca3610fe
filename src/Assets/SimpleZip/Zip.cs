/*
 * Compresses strings with zlib and wraps the bytes in Base64 so they can travel as plain text; the
 * two Decompress overloads undo either form and read the inflated bytes as UTF-8.
 */
using System;
using Ionic.Zlib;
using System.Text;

namespace Assets.SimpleZip
{
    public static class Zip
    {
        public static byte[] Compress(string text)
        {
            return ZlibStream.CompressString(text);
        }

        public static string CompressToString(string text)
        {
            return Convert.ToBase64String(Compress(text));
        }

        public static string Decompress(byte[] bytes)
        {
            return Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(bytes));
        }

        /// <summary>
        /// Inverse of CompressToString: strips the Base64 layer, then inflates.
        /// </summary>
        public static string Decompress(string data)
        {
            return Decompress(Convert.FromBase64String(data));
        }
    }
}
