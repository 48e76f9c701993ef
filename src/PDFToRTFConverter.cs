/*
 * Converts a PDF's text to an RTF file. Text from each page that has any is extracted with
 * PdfTextExtractor and joined. It is then assigned to a Windows Forms RichTextBox, whose Rtf
 * property supplies the RTF markup written to outputFile.
 */
using System.IO;
using System.Text;
using PDFUtilitiesNew;
using PdfToImage;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Windows.Forms;

namespace PDFUtilitiesNew
{
    class PDFToRTFConverter
    {
        public static string ConvertPDFToRTF(string filepath, string password, string outputFile)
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
                        // Each page's text ends on a new line, which keeps pages from running
                        // together.
                        wordText.AppendLine(currentPageText);
                    }
                }

                // The control serves only to produce RTF and is disposed as soon as the file is
                // written.
                using (RichTextBox r = new RichTextBox())
                {
                    r.Text = wordText.ToString();

                    // WriteAllText replaces any existing file at outputFile.
                    File.WriteAllText(outputFile, r.Rtf);
                }

                return "";
            }
            catch (Exception ex)
            {
                return "Error-Count not Convert PDF to RTF " + Path.GetFileName(filepath) + " " + ex.Message;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
    }
}
