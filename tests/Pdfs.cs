using System;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PDFUtilitiesNew.Tests
{
    /// <summary>
    /// Makes the small PDFs the tests run on, runs a command line through Program, and reads back
    /// what a job wrote.
    /// </summary>
    static class Pdfs
    {
        /// <summary>Pages 1, 2, 5 and 6 hold text ("SECRET" on page 5); pages 3 and 4 are blank.</summary>
        public static readonly string[] SixPages = { "Chapter one alpha", "Section one beta", "", "", "SECRET chapter two", "Section two delta" };

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfutilities-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes one page per text ("" leaves the page blank). Each entry of outline is a level-1
        /// bookmark's page followed by the pages of its level-2 bookmarks. An owner password
        /// encrypts the file, with "user" as its user password.
        /// </summary>
        public static string Make(string dir, string name, string[] pages, int[][] outline = null, string ownerPassword = null)
        {
            string path = Path.Combine(dir, name);
            using (var stream = new FileStream(path, FileMode.Create))
            using (var document = new Document())
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                if (ownerPassword != null)
                    writer.SetEncryption(Encoding.Default.GetBytes("user"), Encoding.Default.GetBytes(ownerPassword), PdfWriter.ALLOW_PRINTING, PdfWriter.STRENGTH128BITS);
                document.Open();
                foreach (string text in pages)
                {
                    if (text != "")
                        document.Add(new Paragraph(text));
                    writer.PageEmpty = false;
                    document.NewPage();
                }
                foreach (int[] entry in outline ?? new int[0][])
                {
                    PdfOutline chapter = Bookmark(writer, writer.DirectContent.RootOutline, entry[0]);
                    foreach (int page in entry.Skip(1))
                        Bookmark(writer, chapter, page);
                }
            }
            return path;
        }

        static PdfOutline Bookmark(PdfWriter writer, PdfOutline parent, int page)
        {
            return new PdfOutline(parent, PdfAction.GotoLocalPage(page, new PdfDestination(PdfDestination.FIT), writer), "Page " + page);
        }

        /// <summary>Runs a command line as the program's start does; null stands for the usage.</summary>
        public static string Run(params string[] commandLine)
        {
            return Program.Run(commandLine[0], commandLine.Skip(1).ToArray());
        }

        /// <summary>The text of each page, read by PdfPig.</summary>
        public static string[] Texts(string path)
        {
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
                return pdf.GetPages().Select(page => page.Text).ToArray();
        }
    }

    /// <summary>The six-page PDF with bookmarks at pages 1 and 5, and below them at pages 2 and 6.</summary>
    public abstract class SixPagesWithBookmarks
    {
        protected readonly string dir = Pdfs.NewDir();
        protected readonly string six;

        protected SixPagesWithBookmarks()
        {
            six = Pdfs.Make(dir, "six.pdf", Pdfs.SixPages, new[] { new[] { 1, 2 }, new[] { 5, 6 } });
        }

        protected string Output(string name)
        {
            return Path.Combine(dir, name);
        }
    }
}
