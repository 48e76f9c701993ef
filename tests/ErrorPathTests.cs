/*
 * Tests the rules every job rests on: opening an encrypted file by its owner password, turning a
 * failed render into a returned message, and returning null for a bad command line.
 */
using System.IO;
using Xunit;
using static PDFUtilitiesNew.Tests.Pdfs;

namespace PDFUtilitiesNew.Tests
{
    /// <summary>The rules every job rests on: the password, a failed render and the start's usage.</summary>
    public class ErrorPathTests : SixPagesWithBookmarks
    {
        [Fact]
        public void AnEncryptedFileOpensWithItsOwnerPassword()
        {
            // Make encrypts with the user password "user" and the owner password "owner". The text
            // job is given the owner one.
            string locked = Make(dir, "locked.pdf", SixPages, null, "owner");
            string output = Output("locked.txt");
            Assert.Equal("", Run("text", locked, "owner", output));
            Assert.Contains("SECRET chapter two", File.ReadAllText(output));
            // With a wrong password the job returns a message starting with its own wording and
            // the file name, not an exception.
            Assert.StartsWith("Error-Count not Convert PDF to Text locked.pdf", Run("text", locked, "wrong", output));
        }

        [Fact]
        public void AFailedRenderIsReturnedAsAnError()
        {
            // Output("missing") names a directory that was never created, so rendering fails
            // there.
            Assert.StartsWith("Error could not convert PDF to JPG", Run("image", six, Output("missing"), "0", "0", "0", "72", "0", "false", "false", ""));
        }

        [Fact]
        public void AnUnknownCommandOrAWrongNumberOfArgumentsGivesTheUsage()
        {
            Assert.Null(Run("merge", "a.pdf", "b.pdf", "out.pdf"));
            // html needs three arguments, so two give the usage even though the name is known.
            Assert.Null(Run("html", "a.pdf", ""));
        }
    }
}
