/*
 * Tree node for a PDF outline: a title, a page number left at -1 until set, and child nodes that
 * the indexer reads and replaces by position.
 */
using System.Collections.Generic;

namespace PDFUtilitiesNew
{
    public class Bookmarks
    {
        public List<Bookmarks> ChildBookmarks = new List<Bookmarks>();
        public int Page = -1;
        public string Text = "";

        public Bookmarks this[int k]
        {
            get
            {
                return ChildBookmarks[k];
            }
            set
            {
                ChildBookmarks[k] = value;
            }
        }
    }
}
