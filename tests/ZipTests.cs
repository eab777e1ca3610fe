/*
 * Checks that Zip gives back text that includes Chinese, that it throws FormatException on text
 * that is not Base64, and that Example, built through Player, shows a decompressed text equal to
 * its plain text.
 */
using System;
using Assets.SimpleZip;
using Xunit;

public class ZipTests
{
    [Fact]
    public void CompressedTextComesBack()
    {
        string plain = "学习 words, words, words";
        Assert.Equal(plain, Zip.Decompress(Zip.CompressToString(plain)));
    }

    [Fact]
    public void TextThatIsNotBase64Throws()
    {
        Assert.Throws<FormatException>(() => Zip.Decompress("not base64!"));
    }

    [Fact]
    public void ExampleShowsTheRestoredText()
    {
        var example = (Example)Player.Build("Assets.SimpleZip.Example");
        example.Start();
        // The text holds three blocks separated by blank lines, and the third is compared with the
        // first.
        string[] parts = example.Text.text.Split("\n\n");
        Assert.StartsWith("Plain text: El perro", parts[0]);
        Assert.Equal(parts[0].Substring("Plain text: ".Length), parts[2].Substring("Decompressed: ".Length));
    }
}
