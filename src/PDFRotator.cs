/*
 * Rotates selected PDF pages by adding angle to each page's Rotate entry, then saves the result
 * through a PdfStamper. RotatePDFPages opens the reader and asks ShouldRotatePage about each page
 * in turn. It edits the chosen page dictionaries on the reader itself, and only after that lets
 * the stamper write the edited reader to outputFilepath. Page ranges, every-n pages, text search
 * and odd or even pages are OR-ed. Success returns an empty string; any failure returns a message
 * naming the file.
 */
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
    class PDFRotator
    {
        public static string RotatePDFPages(string password, string filepath, string outputFilepath, string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain, int angle)
        {
            // Declared before the try so the catch can close it when opening, editing or saving
            // fails.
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

                for (int pagenum = 1; pagenum <= reader.NumberOfPages; pagenum++)
                {

                    if (ShouldRotatePage(pagenum, reader, pageRanges, pagesEvery, pagesEveryValue, oddPages, evenPages, containingText, textToContain))
                    {
                        //rotate the page
                        PdfDictionary page = reader.GetPageN(pagenum);

                        PdfNumber rotate = page.GetAsNumber(PdfName.Rotate);

                        // An existing value wraps at 360: 270 plus 180 is 450, stored as 90. A
                        // page without one gets angle as given, unwrapped.
                        int newRotation = rotate == null ? angle : (int.Parse(rotate.ToString()) + angle) % 360;

                        // Put replaces any earlier Rotate on this page; the change stays in the
                        // reader until the stamper writes it.
                        page.Put(PdfName.Rotate, new PdfNumber(newRotation));

                    }

                }

                // Save altered PDF
                using (FileStream output = new FileStream(outputFilepath, FileMode.Create))
                {
                    // Creating the stamper over the edited reader and closing it writes the whole
                    // document, new rotations included.
                    PdfStamper stamper = new PdfStamper(reader, output);
                    stamper.Close();
                }
                // Closed here on success because there is no finally block; the catch closes it on
                // failure.
                reader.Close();


                return "";
            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                return "Error could not rotate PDF pages of document " + Path.GetFileName(filepath) + " " + ex.Message;
            }


        }
        /// <summary>
        /// Criteria are OR-ed. With no filter chosen, every page is rotated.
        /// </summary>
        private static bool ShouldRotatePage(int pagenum, PdfReader reader, string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain)
        {

            // False as soon as any filter is chosen, so that pages no filter matches fall through
            // to "not rotated".
            bool pageCheckType = !(pagesEvery || oddPages || evenPages || containingText);
            // A non-blank range list also counts as a filter, so it clears the default set above
            // even when no range matches.
            if (pageRanges.Trim() != string.Empty)
            {
                pageCheckType = false;
                // Comma-separated entries are a page or an a-b span: "2-4,7" matches 2, 3, 4 and
                // 7. A non-numeric entry, or "5-" with no second number, throws and the whole call
                // returns an error.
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
                            range1 = int.Parse(pageRangesArray2[0]);
                            range2 = int.Parse(pageRangesArray2[1]);
                        }
                        else
                        {
                            //only one page has been selected
                            range1 = int.Parse(pageRangesArray[i]);
                            range2 = range1;
                        }

                        //chec if pagenum is  between range1 and range2
                        if (pagenum >= range1 && pagenum <= range2)
                        {
                            return true;//rotate
                        }
                    }
                }
            }

            //for every n pages
            if (pagesEvery)
            {
                int pageNumOffset = 1;

                // Pages 1, 1+n, 1+2n match. A value of zero raises
                // DivideByZeroException.
                if ((pagenum - pageNumOffset) % pagesEveryValue == 0)
                {
                    return true; //rotate
                }
            }

            if (containingText)
            {
                if (reader != null)
                {
                    // Contains is an ordinal, case-sensitive match, and an empty textToContain
                    // matches every page.
                    string pageContent = PdfTextExtractor.GetTextFromPage(reader, pagenum);
                    if (pageContent.Contains(textToContain))
                    {
                        return true; //rotate
                    }
                }
            }

            if (oddPages)
            {
                if (pagenum % 2 != 0)
                {
                    // With both oddPages and evenPages set, every page is rotated.
                    return true; //rotate
                }
            }

            if (evenPages)
            {
                if (pagenum % 2 == 0)
                {
                    return true; //rotate
                }
            }



            // Reached when no chosen filter matched, so this is true only when no filter was given
            // at all.
            return pageCheckType;  //rotate
        }
    }
}
