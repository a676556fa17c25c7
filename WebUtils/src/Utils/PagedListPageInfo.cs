namespace WebUtils.Utils
{
    /// <summary>
    /// Where one page sits in a paged result: the 1-based page asked for, its size, the total
    /// number of records and pages, how many records this page holds, and whether pages lie
    /// before or after it.
    /// </summary>
    public class PagedListPageInfo
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
        public int CountThisPage { get; set; }
        public bool HasNextPage { get; set; }
        public bool HasPreviousPage { get; set; }
    }
}
