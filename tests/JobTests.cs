/*
 * Runs each job once through Program.Run with a full command line on the six-page PDF, then reads
 * back what it wrote. Each test class instance gets its own temporary directory from
 * SixPagesWithBookmarks. Every run must return "" before its output is checked.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using Xunit;
using static PDFUtilitiesNew.Tests.Pdfs;

namespace PDFUtilitiesNew.Tests
{
    /// <summary>One test a job, each run as its command line on the six-page PDF.</summary>
    public class JobTests : SixPagesWithBookmarks
    {
        [Fact]
        public void DeleteLeavesThePagesOutsideTheRanges()
        {
            // Deleting pages 2, 4 and 5 keeps pages 1, 3 and 6. Page 3 is blank, so the middle
            // text is "".
            Assert.Equal("", Run("delete", "", six, Output("out.pdf"), "false", "2,4-5", "false", "0", "false", "false", "false", ""));
            Assert.Equal(new[] { "Chapter one alpha", "", "Section two delta" }, Texts(Output("out.pdf")));
        }

        [Fact]
        public void RotateTurnsThePagesInTheRanges()
        {
            // The range "2-3" with angle 90 turns only those two pages. The rest keep rotation 0.
            Assert.Equal("", Run("rotate", "", six, Output("out.pdf"), "2-3", "false", "0", "false", "false", "false", "", "90"));
            var reader = new PdfReader(Output("out.pdf"));
            Assert.Equal(new[] { 0, 90, 90, 0, 0, 0 }, Enumerable.Range(1, 6).Select(reader.GetPageRotation));
        }

        [Fact]
        public void SplitStartsAPartEveryNPages()
        {
            // With pagesEvery 2, six pages make three parts. Each part is named from the input
            // plus "-split" and a 1-based number, and is written into the output directory.
            Assert.Equal("", Run("split", "", six, dir, "false", "0", "", "true", "2", "false", "false", "false", "", "false", "0"));
            Assert.Equal(new[] { "Chapter one alpha", "Section one beta" }, Texts(Output("six-split1.pdf")));
            // Part 2 holds the two blank pages 3 and 4, so an every-N split keeps blank pages.
            Assert.Equal(new[] { "", "" }, Texts(Output("six-split2.pdf")));
            Assert.Equal(new[] { "SECRET chapter two", "Section two delta" }, Texts(Output("six-split3.pdf")));
            Assert.False(File.Exists(Output("six-split4.pdf")));
            // A split into a directory that does not exist returns an error naming the input file.
            Assert.StartsWith("Error could not split PDF document six.pdf", Run("split", "", six, Output("missing"), "false", "0", "", "true", "2", "false", "false", "false", "", "false", "0"));
        }

        [Fact]
        public void HtmlHoldsEachLineAsAParagraph()
        {
            Assert.Equal("", Run("html", six, "", Output("six.html")));
            // Each text line becomes one p element, and the blank pages add none. Removing "\r"
            // makes the check hold for either line ending.
            Assert.Equal("<html>\n<body>\n<p>Chapter one alpha</p>\n<p>Section one beta</p>\n<p>SECRET chapter two</p>\n<p>Section two delta</p>\n</body>\n</html>\n",
                File.ReadAllText(Output("six.html")).Replace("\r", ""));
        }

        [Fact]
        public void RtfHoldsTheText()
        {
            Assert.Equal("", Run("rtf", six, "", Output("six.rtf")));
            string rtf = File.ReadAllText(Output("six.rtf"));
            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.Contains("Section one beta", rtf);
            Assert.Contains("SECRET chapter two", rtf);
        }

        [Fact]
        public void TextIsAppendedUnderTheFileName()
        {
            // The existing line stays, because the job appends: a bar of 61 "=" signs, the file
            // name, another bar, then the page lines.
            File.WriteAllText(Output("six.txt"), "earlier\n");
            Assert.Equal("", Run("text", six, "", Output("six.txt")));
            string bar = new string('=', 61);
            Assert.Equal(new[] { "earlier", bar, "six.pdf", bar, "Chapter one alpha", "Section one beta", "SECRET chapter two", "Section two delta" },
                File.ReadAllLines(Output("six.txt")));
        }

        [Fact]
        public void ImageWritesOneFileAPageForEachRange()
        {
            string images = Directory.CreateDirectory(Output("images")).FullName;
            // Width 100, height 140 and fitPage true make every image exactly that size. Range
            // "2-3" gives files numbered 1 and 2 under "From Page 2". Range "5" gives one file
            // under "From Page 5".
            Assert.Equal("", Run("image", six, images, "1", "100", "140", "72", "80", "false", "true", "2-3,5"));
            Assert.Equal(new[] { "six.pdf.From Page 2.1.jpg", "six.pdf.From Page 2.2.jpg", "six.pdf.From Page 5.1.jpg" },
                Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(name => name));
            using (var image = Image.FromFile(Path.Combine(images, "six.pdf.From Page 5.1.jpg")))
                Assert.Equal(new Size(100, 140), image.Size);
        }

        [Fact]
        public void WatermarkPutsTextAndImageOnEveryPage()
        {
            using (var logo = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(logo))
                    g.Clear(Color.Green);
                logo.Save(Output("logo.png"));
            }
            // Red text (255, 0, 0) at size 30 and 45 degrees, centred, plus the 40x20 green logo.
            Assert.Equal("", Run("watermark", six, Output("out.pdf"), "", "255", "0", "0", "30", "45", "Middle Center", "DRAFT", Output("logo.png")));
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Output("out.pdf")))
            {
                Assert.All(pdf.GetPages(), page => Assert.Contains("DRAFT", page.Text));
                Assert.All(pdf.GetPages(), page => Assert.Single(page.GetImages()));
            }
            // The job leaves no "out[temp].pdf" file behind in the output folder.
            Assert.False(File.Exists(Output("out[temp].pdf")));
        }

        [Fact]
        public void WordCountWritesALineForEachListedFile()
        {
            // other.pdf has 2 + 1 = 3 words. six.pdf has four three-word lines, so 12.
            string other = Make(dir, "other.pdf", new[] { "one two", "three" });
            File.WriteAllLines(Output("list.txt"), new[] { six, other });
            Assert.Equal("", Run("wordcount", "", Output("list.txt"), Output("count.txt")));
            // Each listed file gets one line with its name, a tab and its count, in list order.
            Assert.Equal(new[] { "six.pdf\t12", "other.pdf\t3" }, File.ReadAllLines(Output("count.txt")));
        }
    }
}
