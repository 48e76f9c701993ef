/*
 * Appends a PDF's text to a plain text file, under a header that names the source file between two
 * rule lines. Each page's text is written as it is extracted, so several calls with the same
 * outputFile collect several documents one after another.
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
    class PDFToTextConverter
    {
        public static string ConvertPDFToText(string filepath, string password, string outputFile)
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

                // The true argument opens the file for appending and creates it if it is missing.
                using (StreamWriter writeFile = new StreamWriter(outputFile, true))
                {
                    // A failure after this point leaves the header and any pages already written
                    // in the file, because disposing the writer flushes them before the error
                    // string is returned.
                    writeFile.WriteLine("=============================================================");
                    writeFile.WriteLine(System.IO.Path.GetFileName(filepath));
                    writeFile.WriteLine("=============================================================");


                    for (int pagenum = 1; pagenum <= reader.NumberOfPages; pagenum++)
                    {

                        string currentPageText = PdfTextExtractor.GetTextFromPage(reader, pagenum);

                        //if there is any text on the current page
                        if (currentPageText != string.Empty)
                        {
                            writeFile.WriteLine(currentPageText);
                        }
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                return "Error-Count not Convert PDF to Text " + Path.GetFileName(filepath) + " " + ex.Message;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
    }
}
