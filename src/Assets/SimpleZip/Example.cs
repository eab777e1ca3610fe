/*
 * Shows a round trip through Zip. A sentence is repeated five times, compressed to Base64 text and
 * decompressed back, and all three strings are shown in the Text field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleZip
{
    public class Example : MonoBehaviour
    {
        public Text Text;

        public void Start()
        {
            try
            {
                string plainText = "El perro de San Roque no tiene rabo porque Ramón Rodríguez se lo ha robado.";
                plainText = plainText + plainText + plainText + plainText + plainText;

                string compressedText = Zip.CompressToString(plainText);
                string decompressedText = Zip.Decompress(compressedText);

                Text.text = string.Format(
                    "Plain text: {0}\n\nCompressed: {1}\n\nDecompressed: {2}",
                    plainText, compressedText, decompressedText);
            }
            catch (Exception ex)
            {
                // If decoding or inflating fails, the exception text is shown in place of the
                // three strings.
                Text.text = ex.ToString();
            }
        }
    }
}
