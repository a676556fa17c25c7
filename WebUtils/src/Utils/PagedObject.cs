using System.Collections.Generic;

namespace WebUtils.Utils
{
    /// <summary>
    /// One page of records and its page information, as the managers return it.
    /// </summary>
    public class PagedObject<T>
    {
        public List<T> Items { get; set; }
        public PagedListPageInfo PageInfo { get; set; }
    }
}
