/*
 * Counts words in a batch of PDFs: each line of the list file at filepath is taken as a PDF path,
 * its pages' text is extracted and counted, and one "name<TAB>count" line per PDF goes to
 * outputFilepath. The same password, if given, opens every PDF. Any exception ends the run and is
 * returned as a message, with "" on success.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace PDFUtilitiesNew
{
    //**********************************************************
    // PDFWordCounter
    //**********************************************************
	class PDFWordCounter
    {

        public static string CountPDFWords(string password, string filepath, string outputFilepath)
        {
            try
            {
                int     wordCount;
                using (StreamReader listFileInput = new StreamReader(filepath))
                {
                    using (StreamWriter wordCountOutput = new StreamWriter(outputFilepath)) 
                    {


                        string line = null;

                        // A word is any run of letter, digit or underscore characters, so "it's
                        // 3-D" counts as four words: it, s, 3, D.
                        Regex wordRegex = new Regex(@"\w+");

                        while ((line = listFileInput.ReadLine()) != null)
                        {
                            // Reset per PDF so each output line holds only that file's total.
                            wordCount = 0;


                            iTextSharp.text.pdf.PdfReader reader = null;
                            if (String.IsNullOrEmpty(password))
                                reader = new iTextSharp.text.pdf.PdfReader(line);
                            else
                                reader = new iTextSharp.text.pdf.PdfReader(line, System.Text.Encoding.Default.GetBytes(password));

                            int i, n;

                            n= reader.NumberOfPages;

                            // iTextSharp numbers pages from 1, so the loop runs 1 through n
                            // inclusive.
                            for (i = 1; i <= n; i++)
                            {
                                string extractedText = iTextSharp.text.pdf.parser.PdfTextExtractor.GetTextFromPage(reader, i);

                                // Only count words if we have extracted text
                                if (extractedText != String.Empty)
                                {
                                    wordCount += wordRegex.Matches(extractedText).Count;  
                                }
                            }
                            reader.Close();
                            // Only the file name is written, so PDFs with the same name in
                            // different folders get identical labels.
                            wordCountOutput.WriteLine( Path.GetFileName(line) + "\t" +  wordCount.ToString());
                        }
                    }
                }
                return "";
            }
            catch (Exception e)
            {
                return "Error could not count PDF words " + e.Message;
            }
        }
    }
}
