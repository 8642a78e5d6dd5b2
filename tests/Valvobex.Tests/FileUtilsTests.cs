/*
 * Exercises the file helpers in a fresh temporary tree and checks file-name validation without
 * touching disk. Files are written into the directory and its "sub" folder, read back and listed,
 * and then one is deleted to check the null and zero results. The finally block removes the tree
 * even when an assertion fails.
 */
using System.IO;
using System.Text;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J17 files
    public class FileUtilsTests
    {
        [Fact]
        public void readsWritesAndListsFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valvobex-" + UUID.get());
            string sub = Path.Combine(dir, "sub");
            Directory.CreateDirectory(sub);
            try
            {
                string text = Path.Combine(dir, "a.txt");
                FileUtils.writeFile(text, "泵 ok");
                Assert.Equal("泵 ok", FileUtils.readFile(text));
                // The six bytes are three for the Chinese character in UTF-8 plus three for " ok",
                // so the text is written as UTF-8 with no byte-order mark.
                Assert.Equal(6, FileUtils.getSize(text));
                Assert.Equal("txt", FileUtils.getExtend(text));

                string bin = Path.Combine(sub, "b.bin");
                FileUtils.writeFile(bin, new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, FileUtils.readBinaryFile(bin));

                string gb = Path.Combine(sub, "c.txt");
                File.WriteAllBytes(gb, new byte[] { 0xD6, 0xD0, 0xCE, 0xC4 });
                Assert.Equal("中文", FileUtils.readGb2312File(gb));

                Assert.True(FileUtils.isDir(dir));
                Assert.False(FileUtils.isDir(text));
                Assert.False(FileUtils.isDir(Path.Combine(dir, "missing")));
                // Without the recursive flag only a.txt is listed; with it, the two files in sub
                // bring the count to three.
                Assert.Equal(new[] { text }, FileUtils.getFiles(dir).ToArray());
                Assert.Equal(3, FileUtils.getFiles(dir, true).Count);

                FileUtils.delFile(text);
                // Once the file is deleted, reading gives null and the size gives 0 rather than an
                // exception.
                Assert.Null(FileUtils.readFile(text));
                Assert.Equal(0, FileUtils.getSize(text));
                Assert.EndsWith("\\", FileUtils.getAppDir());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void validFileNames()
        {
            Assert.True(FileUtils.isValidFileName("frame 01.bin"));
            foreach (char c in "\\/:\"?*<>|")
                Assert.False(FileUtils.isValidFileName("a" + c + "b"));
            Assert.False(FileUtils.isValidFileName(null));
        }
    }
}
