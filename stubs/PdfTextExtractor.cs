// Stand-in for iText's text extraction (iTextSharp.text.pdf.parser), which the
// iTextSharp.LGPLv2.Core port does not have. It copies the page with the port and hands the
// copy to PdfPig, which reads its text.
using System.IO;
using PigDocument = UglyToad.PdfPig.PdfDocument;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        /// <summary>
        /// Returns the text of one page (1-based), its lines separated by newlines. The copy is
        /// written unencrypted, so a file opened with its owner password can be read.
        /// </summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Document document = new Document())
                {
                    PdfCopy copy = new PdfCopy(document, ms);
                    document.Open();
                    copy.AddPage(copy.GetImportedPage(reader, pageNumber));
                    document.Close();
                }
                using (PigDocument pdf = PigDocument.Open(ms.ToArray()))
                {
                    return ContentOrderTextExtractor.GetText(pdf.GetPage(1));
                }
            }
        }
    }
}
