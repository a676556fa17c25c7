using System.Collections.Generic;

namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// One page of a paged Web API list, as read from its JSON: the items and where the page
    /// stands among all pages.
    /// </summary>
    public class PagedObjectForDeserialize<T>
    {
        public List<T> Items { get; set; }
        public PageInfo PageInfo { get; set; }
    }

    public class PageInfo
    {
        public int Page { get; set; }
        public int TotalPages { get; set; }
        public int TotalCount { get; set; }
    }
}
