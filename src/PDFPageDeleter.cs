using System.IO;
using System.Text;
using PDFUtilitiesNew;
using PdfToImage;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Linq;

namespace PDFUtilitiesNew
{
    class PDFPageDeleter
    {
        /// <summary>
        /// Returns an empty string on success and an error message otherwise; callers must check
        /// the string, since exceptions never escape.
        /// </summary>
        public static string DeletePDFPages(string password, string filepath, string outputFilepath, bool emptyPages, string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain)
        {
            iTextSharp.text.pdf.PdfReader reader = null;
            try{

                // Open the PDF file
                // An empty or null password opens the file without an owner password; otherwise
                // the password bytes use the system's default ANSI code page.
                if (string.IsNullOrEmpty(password))
                {
                    reader = new iTextSharp.text.pdf.PdfReader(filepath);                 
                }
                else
                {
                    reader = new iTextSharp.text.pdf.PdfReader(filepath, Encoding.Default.GetBytes(password));
                }

                // Kept pages are collected in memory first, so the output file is written only
                // once the copy has finished without throwing.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var document = new Document())
                    {
                        using (var copy = new PdfCopy(document, ms))
                        {
                            document.Open();
                            // iTextSharp page numbers are 1-based, so the loop runs from 1 to
                            // NumberOfPages inclusive.
                            for (int pagenum = 1; pagenum <= reader.NumberOfPages; pagenum++)
                            {
                                // Pages for which ShouldDeletePage returns false are copied; every
                                // other page is left out of the output.
                                if (!ShouldDeletePage(pagenum, reader, emptyPages, pageRanges, pagesEvery, pagesEveryValue, oddPages, evenPages, containingText, textToContain))
                                {
                                    copy.AddPage(copy.GetImportedPage(reader, pagenum));
                                }
                            }
                            document.Close();
                        }
                    }
                    // If every page was deleted, the document has no pages and closing it may
                    // throw, which ends up in the error message below.
                    File.WriteAllBytes(outputFilepath, ms.ToArray());
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "Error could not delete PDF pages of document " + Path.GetFileName(filepath) + " " + ex.Message;
            }
            finally
            {
                if (reader != null) reader.Close();
            }


        }

        /// <summary>
        /// Criteria are OR-ed: the first one that matches returns true. With no filter chosen,
        /// every page is deleted.
        /// </summary>
        private static bool ShouldDeletePage(int pagenum, iTextSharp.text.pdf.PdfReader reader, bool emptyPages, string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain)
        {
            if (emptyPages)
            {

                //check if the page is empty
                if (EmptyPDFPageChecker.IsPDFPageEmpty(reader, pagenum))
                {
                    return true;  //delete
                }

            }


            // Stays -1 only when no filter is active, empty pages included; in that case the last
            // check deletes every page.
            int pageCheckType = emptyPages ? 0 : -1;
            // pageRanges must not be null. Entries are comma-separated, each either "n" or "a-b",
            // and both ends are inclusive.
            if (pageRanges.Trim() != string.Empty)
            {
                pageCheckType = 0;
                string[] pageRangesArray = pageRanges.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < pageRangesArray.Length; i++)
                {
                    //get the page range
                    int range1 = 0;
                    int range2 = 0;

                    if (pageRangesArray != null)
                    {
                        if (pageRangesArray[i].IndexOf("-") >= 0)
                        {
                            string[] pageRangesArray2 = pageRangesArray[i].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                            // A malformed entry such as "5-" or "x" throws here, and the whole
                            // call fails with an error message.
                            range1 = int.Parse(pageRangesArray2[0]);
                            range2 = int.Parse(pageRangesArray2[1]);
                        }
                        else
                        {
                            range1 = int.Parse(pageRangesArray[i]);
                            range2 = range1;
                        }
                    }

                    //chec if pagenum is  between range1 and range2
                    if (pagenum >= range1 && pagenum <= range2)
                    {
                        return true;//delete
                    }
                }
            }

            //for every n pages
            if (pagesEvery)
            {
                pageCheckType = 0;
                // Pages 1, 1+n, 1+2n and so on match; for n=3 that is pages 1, 4 and 7.
                int pageNumOffset = 1;

                // A pagesEveryValue of zero raises DivideByZeroException.
                if ((pagenum - pageNumOffset) % pagesEveryValue == 0)
                {
                    return true; //delete
                }
            }

            if (containingText)
            {
                pageCheckType = 0;
                if (reader != null)
                {
                    string pageContent = PdfTextExtractor.GetTextFromPage(reader, pagenum);
                    // The match is case-sensitive and ordinal. An empty textToContain matches
                    // every page.
                    if (pageContent.Contains(textToContain))
                    {
                        return true; //delete
                    }
                }
            }

            if (oddPages)
            {
                pageCheckType = 0;
                if (pagenum % 2 != 0)
                {
                    return true; //delete
                }
            }

            if (evenPages)
            {
                pageCheckType = 0;
                if (pagenum % 2 == 0)
                {
                    return true; //delete
                }
            }

            // No filter is active, so every page is deleted.
            if (pageCheckType == -1) //all pages
            {
                return true;//delete
            }

            return false; //keep
        }
    }
}
