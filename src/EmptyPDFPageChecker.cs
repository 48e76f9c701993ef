using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;

namespace PDFUtilitiesNew
{
    class EmptyPDFPageChecker
    {
        /// <summary>
        /// A page is empty when its text is blank and its resources hold no XObject, so a page
        /// that shows only an image or a form is not empty.
        /// </summary>
        public static bool IsPDFPageEmpty(PdfReader reader, int pagenum)
        {
            if (!string.IsNullOrWhiteSpace(PdfTextExtractor.GetTextFromPage(reader, pagenum)))
            {
                return false;
            }

            PdfDictionary resources = reader.GetPageN(pagenum).GetAsDict(PdfName.Resources);
            PdfDictionary xobjects = resources == null ? null : resources.GetAsDict(PdfName.Xobject);
            return xobjects == null || xobjects.Size == 0;
        }
    }
}
