using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DRABEVEL
{
    /// <summary>
    /// Hands on only the pages of a print dialog's page range (numbered from 1, both ends
    /// included) of another paginator; a range past the last page is cut at the last page.
    /// </summary>
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator paginator;
        private readonly int startIndex;
        private readonly int endIndex;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            this.paginator = paginator;

            if (!paginator.IsPageCountValid)
            {
                paginator.ComputePageCount();
            }
            startIndex = Math.Max(pageRange.PageFrom - 1, 0);
            endIndex = Math.Min(Math.Max(pageRange.PageTo, pageRange.PageFrom) - 1, paginator.PageCount - 1);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return paginator.GetPage(pageNumber + startIndex);
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get { return Math.Max(endIndex - startIndex + 1, 0); }
        }

        public override Size PageSize
        {
            get { return paginator.PageSize; }
            set { paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return paginator.Source; }
        }
    }
}
