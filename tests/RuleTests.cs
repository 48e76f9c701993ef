/*
 * Calls the jobs directly to pin down their filters. A single filter touches only its matching
 * pages, and no filter at all matches every page. The split tests show where each kind of boundary
 * starts a new part.
 */
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using Xunit;
using static PDFUtilitiesNew.Tests.Pdfs;

namespace PDFUtilitiesNew.Tests
{
    public class PDFPageDeleterRules : SixPagesWithBookmarks
    {
        [Fact]
        public void EmptyPagesAloneDeleteOnlyTheEmptyPagesAndNoFilterDeletesAll()
        {
            // Only the empty-pages filter is on, so only blank pages 3 and 4 go.
            Assert.Equal("", PDFPageDeleter.DeletePDFPages("", six, Output("out.pdf"), true, "", false, 0, false, false, false, ""));
            Assert.Equal(new[] { "Chapter one alpha", "Section one beta", "SECRET chapter two", "Section two delta" }, Texts(Output("out.pdf")));
            // With every filter off, all six pages match. Deleting them all makes the job return
            // an error ending "The document has no pages."
            Assert.EndsWith("The document has no pages.", PDFPageDeleter.DeletePDFPages("", six, Output("none.pdf"), false, "", false, 0, false, false, false, ""));
        }
    }

    public class PDFRotatorRules : SixPagesWithBookmarks
    {
        int[] Rotations(string path)
        {
            var reader = new PdfReader(path);
            return Enumerable.Range(1, reader.NumberOfPages).Select(reader.GetPageRotation).ToArray();
        }

        [Fact]
        public void OddPagesAloneRotateOnlyTheOddPagesAndNoFilterRotatesAll()
        {
            // oddPages alone turns pages 1, 3 and 5.
            Assert.Equal("", PDFRotator.RotatePDFPages("", six, Output("odd.pdf"), "", false, 0, true, false, false, "", 90));
            Assert.Equal(new[] { 90, 0, 90, 0, 90, 0 }, Rotations(Output("odd.pdf")));
            Assert.Equal("", PDFRotator.RotatePDFPages("", six, Output("all.pdf"), "", false, 0, false, false, false, "", 90));
            Assert.Equal(new[] { 90, 90, 90, 90, 90, 90 }, Rotations(Output("all.pdf")));
        }
    }

    public class PDFSplitterRules : SixPagesWithBookmarks
    {
        string[][] Parts()
        {
            // Reads six-split1.pdf upward and stops at the first missing part, checking up to nine
            // parts.
            return Enumerable.Range(1, 9).Select(n => Output("six-split" + n + ".pdf")).TakeWhile(File.Exists).Select(Texts).ToArray();
        }

        [Fact]
        public void AnEmptyPageStaysInItsPartAndTheNextTextStartsAPart()
        {
            // Part one ends with blank page 3, and page 5, the next text, starts part two. Blank
            // page 4 appears in neither part.
            Assert.Equal("", PDFSplitter.SplitPDFPages("", six, dir, true, 1, "", false, 0, false, false, false, "", false, 0));
            Assert.Equal(new[] { new[] { SixPages[0], SixPages[1], "" }, new[] { SixPages[4], SixPages[5] } }, Parts());
        }

        [Fact]
        public void ALastPageThatStartsAPartIsKept()
        {
            // pagesEvery 5 puts pages 1 to 5 in part one. Page 6 starts a part as the last page
            // and is kept on its own.
            Assert.Equal("", PDFSplitter.SplitPDFPages("", six, dir, false, 0, "", true, 5, false, false, false, "", false, 0));
            Assert.Equal(new[] { SixPages.Take(5).ToArray(), new[] { SixPages[5] } }, Parts());
        }

        [Fact]
        public void EachBookmarkOfTheLevelStartsAPart()
        {
            // Only the level-1 bookmarks on pages 1 and 5 start parts. The level-2 ones on pages 2
            // and 6 do not.
            Assert.Equal("", PDFSplitter.SplitPDFPages("", six, dir, false, 0, "", false, 0, false, false, false, "", true, 1));
            Assert.Equal(new[] { SixPages.Take(4).ToArray(), SixPages.Skip(4).ToArray() }, Parts());
        }
    }

    public class PDFToRTFConverterRules : SixPagesWithBookmarks
    {
        [Fact]
        public void AFailureNamesRtf()
        {
            // A missing input file gives an error that names RTF and the file.
            Assert.StartsWith("Error-Count not Convert PDF to RTF missing.pdf", PDFToRTFConverter.ConvertPDFToRTF(Output("missing.pdf"), "", Output("out.rtf")));
        }
    }
}
