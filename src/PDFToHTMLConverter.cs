/*
 * Turns a PDF into a minimal HTML page of its text. Each page's text is extracted with
 * PdfTextExtractor, and pages that have any text are joined. Every resulting line is HTML-encoded
 * into its own paragraph, and then the file is written.
 */
using System.IO;
using System.Text;
using PDFUtilitiesNew;
using PdfToImage;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;

namespace PDFUtilitiesNew
{
    class PDFToHTMLConverter
    {
        public static string ConvertPDFToHTML(string filepath, string password, string outputFile)
        {
            iTextSharp.text.pdf.PdfReader reader = null;
            try
            {

                // Open the PDF file
                if (string.IsNullOrEmpty(password))
                {
                    reader = new iTextSharp.text.pdf.PdfReader(filepath);
                }
                else
                {
                    reader = new iTextSharp.text.pdf.PdfReader(filepath, Encoding.Default.GetBytes(password));
                }

                StringBuilder wordText = new StringBuilder();

                for (int pagenum = 1; pagenum <= reader.NumberOfPages; pagenum++)
                {

                    string currentPageText = PdfTextExtractor.GetTextFromPage(reader, pagenum);

                    //if there is any text on the current page
                    if (currentPageText != string.Empty)
                    {
                       // AppendLine ends each page on a new line, so the last line of one page is
                       // not joined to the first line of the next.
                       wordText.AppendLine(currentPageText);
                    }
                }


                StringBuilder html = new StringBuilder();
                html.AppendLine("<html>");
                html.AppendLine("<body>");

                using (StringReader reader2 = new StringReader(wordText.ToString()))
                {
                    string line = null;
                    while ((line = reader2.ReadLine()) != null)
                    {
                        // Blank lines within a page still become empty paragraphs, and encoding
                        // escapes characters such as < and &.
                        html.AppendLine("<p>" + System.Net.WebUtility.HtmlEncode(line) + "</p>");
                    }
                }
               
                html.AppendLine("</body>");
                html.AppendLine("</html>");
                // File.WriteAllText replaces any existing file and writes UTF-8 without a byte
                // order mark.
                File.WriteAllText(outputFile, html.ToString());

                return "";
            }
            catch (Exception ex)
            {
                return "Error-Count not Convert PDF to HTML " + Path.GetFileName(filepath) + " " + ex.Message;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
    }
}
