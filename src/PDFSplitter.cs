/*
 * Splits a PDF into numbered part files in outputDir, named after the input with "-split1",
 * "-split2" and so on. SplitPDFPages walks the pages in order and copies each into an in-memory
 * PdfCopy. ShouldSplitPage classifies each page as 0 (left out), 1 (kept in the current part) or 2
 * (starts a new part). A 2 ends the current part, and the next pass of the outer loop restarts at
 * that page. For the bookmark option, GetBookmarksTree turns the outline into a Bookmarks tree and
 * GetBookmarkPagesAtLevel collects the pages at one depth. Success returns an empty string,
 * failure a message.
 */
using System.Collections;
using System.Collections.Generic;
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
    class PDFSplitter
    {
        public static string SplitPDFPages(string password, string filepath, string outputDir, bool emptyPages, int emptyPagesValue, 
            string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain, bool splitBookmarks, int bookmarksLevel)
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


                // Output file Path
                int fileNumber = 1;
                // Parts are numbered from 1, and each part's path is passed to Program.DeleteFile
                // before that part is written.
                string outputFilepath2 = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(filepath) + "-split" + fileNumber + ".pdf");
                Program.DeleteFile(outputFilepath2);



                // Both flags live across passes; prevSplitPage tells whether the current part
                // already holds a page, so a 2 on a part's first page is added instead of ending
                // it.
                bool splitCompleted = false;
                bool prevSplitPage = false;

                // Next page to read; it is raised once per page visited and stepped back on a
                // split.
                int i = 1;

                // Trace for 10 pages and ranges "1-3,6-8": pass one adds pages 1 to 3, leaves out
                // 4 and 5, and breaks at 6. Pass two adds 6 to 8 and leaves out 9 and 10. Pass
                // three starts at 11, reads no pages, and its empty close ends the loop. The
                // result is -split1 with pages 1-3 and -split2 with pages 6-8.
                while (!splitCompleted)
                {
                    // A part that would begin past the last page is the end of the split.
                    int partFirstPage = i;
                    try
                    {


                        int splitPageValue = -1;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (var document = new Document())
                            {
                                using (var copy = new PdfCopy(document, ms))
                                {
                                    document.Open();

                                    // Iterate the pages
                                    for (int pagenum = i; pagenum <= reader.NumberOfPages; pagenum++)
                                    {
                                        i++;
                                        splitPageValue = ShouldSplitPage(pagenum, reader, emptyPages, emptyPagesValue, pageRanges, pagesEvery, pagesEveryValue,
                                                    oddPages, evenPages, containingText, textToContain, splitBookmarks, bookmarksLevel);

                                        // A 2 while the part is still empty is the page that
                                        // opened it, so it is added; any later 2 closes the part.
                                        if (splitPageValue == 1 || (splitPageValue == 2 && !prevSplitPage))
                                        {
                                            prevSplitPage = true;
                                            copy.AddPage(copy.GetImportedPage(reader, pagenum));

                                        }
                                        else
                                        {
                                            // A 0 reaches here and changes nothing, so that page
                                            // appears in no part.
                                            if (splitPageValue == 2)
                                            {
                                                //start new document
                                                fileNumber++;
                                                // Undoes this page's increment, so the next pass
                                                // reads it again and it heads the new part.
                                                i--;
                                                prevSplitPage = false;
                                                break;
                                            }
                                        }

                                    }
                                    document.Close();
                                }
                            }

                            // Closing a document with no pages throws. Only past the last page is
                            // that exception caught below as the end of the split; otherwise, as
                            // for every other failure, the split returns an error.
                            File.WriteAllBytes(outputFilepath2, ms.ToArray());
                            // Only a break at a split page leaves prevSplitPage cleared.
                            if (splitPageValue == 2 && !prevSplitPage)
                            {
                                // fileNumber was raised at the break, so this path names the next
                                // part.
                                outputFilepath2 = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(filepath) + "-split" + fileNumber + ".pdf");
                                Program.DeleteFile(outputFilepath2);
                            }
                            else
                            {
                                // Reaching the last page leaves splitPageValue unchanged. If that
                                // value is 1, 0 or a 2 added as the part's first page, the loop
                                // exits only through the exception path, or runs again over no
                                // pages.
                                if (splitPageValue == -1)
                                {
                                    splitCompleted = true;
                                }
                            }
                        }
                    }
                    catch when (partFirstPage > reader.NumberOfPages)
                    {
                        //last page of document
                        splitCompleted = true;
                    }
 

                }
                return "";

            }
            catch (Exception ex)
            {
                return "Error could not split PDF document " + Path.GetFileName(filepath) + " " + ex.Message;
            }
            finally
            {
                if (reader != null) reader.Close();
            }


        }
        /// <summary>
        /// Returns 0 to leave the page out, 1 to keep it in the current part, or 2 to start a new
        /// part with it. The checks run in order and the first that decides wins; a page no check
        /// claims gets 1.
        /// </summary>
        private static int ShouldSplitPage(int pagenum, PdfReader reader, bool emptyPages, int emptyPagesValue, 
            string pageRanges, bool pagesEvery, int pagesEveryValue, bool oddPages, bool evenPages, bool containingText, string textToContain, 
            bool splitBookmarks, int bookmarksLevel)
        {

            bool pageCheckType = true;
            // With ranges given, only pages inside some range go on to the later checks, and a
            // range's first page always gives 2.
            if (pageRanges.Trim() != string.Empty)
            {
                
                pageCheckType = false;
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
                            // Any range starting at this page gives 2, even if an earlier range
                            // also held the page.
                            if (pagenum == range1)
                            {
                                return 2;//split
                            }

                            pageCheckType = true;
                        }
                    }
                }
            }


            if (!pageCheckType)
            {
                // Outside every range: the page is left out of all parts.
                return 0; //skip
            }

            // With emptyPagesValue 1 and pages text, empty, text: page 1 has nothing before it and
            // is not empty, so it gives 2. Page 2 follows non-empty page 1, falls through and is
            // kept. Page 3 follows an empty page, so it starts a new part. With value 0 the
            // look-back checks nothing, so each empty page is left out and each non-empty page
            // starts a part.
            if (emptyPages)
            {
                bool emptyPageSplitCheck = true;
                // Looks back at up to emptyPagesValue previous pages, stopping at page 1. For
                // pagenum 10 with value 2, pages 9 and 8 are checked. Page 1 has no earlier
                // page to check, so the flag stays true.
                for (int pagenumx = pagenum - 1; pagenumx >= 1 && pagenumx >= pagenum - 1 - emptyPagesValue + 1; pagenumx--)
                {
                    if (!EmptyPDFPageChecker.IsPDFPageEmpty(reader, pagenumx))
                    {
                        emptyPageSplitCheck = false;
                    }
                }
                if (emptyPageSplitCheck)
                {
                    //page is empty
                    if (EmptyPDFPageChecker.IsPDFPageEmpty(reader, pagenum))
                    {
                        return 0; //skip
                    }
                    else
                    {
                        return 2;//split
                    }
                }
            }

            //for every n pages
            if (pagesEvery)
            {

                // The step counts from the start of the range holding the page, or from page 1
                // without ranges; for range "3-10" and n 3, pages 3, 6 and 9 give 2.
                int pageNumOffset = 1;
                if (pageRanges.Trim() != string.Empty)
                {
                    string[] pageRangesArray = pageRanges.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < pageRangesArray.Length; i++)
                    {
                        //get the page range
                        int range1 = 0;
                        int range2 = 0;

                        if (pageRangesArray != null)
                        {
                            string[] pageRangesArray2 = pageRangesArray[i].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                            range1 = int.Parse(pageRangesArray2[0]);
                            range2 = pageRangesArray2.Length > 1 ? int.Parse(pageRangesArray2[1]) : range1;

                            //chec if pagenum is  between range1 and range2
                            if (pagenum >= range1 && pagenum <= range2)
                            {
                                // If several ranges hold the page, the last one listed sets the
                                // offset.
                                pageNumOffset = range1;
                            }
                        }
                    }

                }

                // A pagesEveryValue of 0 throws DivideByZeroException, and the split returns its
                // error string.
                if ((pagenum - pageNumOffset) % pagesEveryValue == 0)
                {
                    return 2; //split
                }
            }

            if (containingText)
            {
                if (reader != null)
                {
                    string pageContent = PdfTextExtractor.GetTextFromPage(reader, pagenum);
                    // A page holding the text starts a new part, and the pages after it stay in
                    // that part until the next match.
                    if (pageContent.Contains(textToContain))
                    {
                        return 2; //split
                    }
                }
            }

            if (oddPages)
            {
                if (pagenum % 2 != 0)
                {
                    // With odd pages only, pages 1 and 2 form the first part, 3 and 4 the next,
                    // and so on, because each even page falls through to 1.
                    return 2; //split
                }
            }

            if (evenPages)
            {
                if (pagenum % 2 == 0)
                {
                    // With even pages only, page 1 forms part one alone, and each even page opens
                    // a part together with the odd page after it.
                    return 2; //split
                }
            }

            if (splitBookmarks)
            {
                Bookmarks bkmarks = null;
                IList<System.util.INullValueDictionary<string, object>> m_bookmarks = new List<System.util.INullValueDictionary<string, object>>();

                if (reader != null)
                {
                    // The outline is read and rebuilt for every page tested; a null result leaves
                    // bkmarks null, so no page matches here.
                    m_bookmarks = SimpleBookmark.GetBookmark(reader);
                }


                if (m_bookmarks != null)
                {
                    bkmarks = GetBookmarksTree(m_bookmarks);
                }

                if (bkmarks != null)
                {
                    List<int> bkpages = new List<int>();


                    // The root from GetBookmarksTree is level 0, so bookmarksLevel 1 collects the
                    // top-level entries' pages. Level 0 collects only the root's -1, which matches
                    // no page.
                    GetBookmarkPagesAtLevel(bkmarks, 0, bookmarksLevel, ref bkpages, string.Empty);
                    if (bkpages.Contains(pagenum))
                    {
                        return 2; //split
                    }

                }

            }

            return 1; //no need to split
        }

        /// <summary>
        /// Depth-first walk that adds the Page of each node exactly at desired_level and stops
        /// descending there; a node with no Page adds -1. Each level above the target extends
        /// bkmark_current_full_text with a dot and the node's Text before passing it down.
        /// </summary>
        static void GetBookmarkPagesAtLevel(Bookmarks bk, int level, int desired_level, ref List<int> bkpages, string bkmark_current_full_text)
        {
            if (level == desired_level)
            {
                bkpages.Add(bk.Page);
            }

            if (level < desired_level)
            {
                bkmark_current_full_text = (bkmark_current_full_text != string.Empty ? bkmark_current_full_text + "." : "") + bk.Text;
                for (int k = 0; k < bk.ChildBookmarks.Count; k++)
                {
                    GetBookmarkPagesAtLevel(bk.ChildBookmarks[k], level + 1, desired_level, ref bkpages, bkmark_current_full_text);
                }
            }
        }

        /// <summary>
        /// Wraps the outline in a root node with Page -1 and empty Text; the top-level entries
        /// become its children.
        /// </summary>
        static private Bookmarks GetBookmarksTree(IList<System.util.INullValueDictionary<string, object>> bookmarks)
        {
            Bookmarks bkmarks = new Bookmarks();
            GetBookmarksTreeLevel(bookmarks, ref bkmarks);

            return bkmarks;
        }

        /// <summary>
        /// Each outline entry becomes one child, added once even when it has Page, Title and Kids,
        /// since Contains compares the same object reference. An entry with none of these keys is
        /// not added.
        /// </summary>
        static private void GetBookmarksTreeLevel(IList<System.util.INullValueDictionary<string, object>> bookmarks, ref Bookmarks bk)
        {
            int page = 0;
            for (int i = 0; i < bookmarks.Count; i++)
            {
                Bookmarks bkchild = new Bookmarks();

                if (bookmarks[i].ContainsKey("Page"))
                {
                    // The page number is the token before the first space, so "3 Fit" gives 3; a
                    // value with no space makes Substring throw.
                    string pagenum = bookmarks[i]["Page"].ToString();
                    int pagenum_splitvalue = pagenum.IndexOf(" ");

                    page = int.Parse(pagenum.Substring(0, pagenum_splitvalue));
                    if (!bk.ChildBookmarks.Contains(bkchild))
                    {
                        bk.ChildBookmarks.Add(bkchild);
                    }

                    bkchild.Page = page;
                }

                if (bookmarks[i].ContainsKey("Title"))
                {
                    if (!bk.ChildBookmarks.Contains(bkchild))
                    {
                        bk.ChildBookmarks.Add(bkchild);
                    }
                    bkchild.Text = bookmarks[i]["Title"].ToString();

                }
                if (bookmarks[i].ContainsKey("Kids"))
                {

                    // Kids holds nested entries in the same list-of-dictionaries form, so the
                    // recursion fills this child's ChildBookmarks.
                    IList<System.util.INullValueDictionary<string, object>> bkmark_children = (IList<System.util.INullValueDictionary<string, object>>)bookmarks[i]["Kids"];

                    if (!bk.ChildBookmarks.Contains(bkchild))
                    {
                        bk.ChildBookmarks.Add(bkchild);
                    }
                    GetBookmarksTreeLevel(bkmark_children, ref bkchild);

                }
            }


        }

    }
}
