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

    /// <summary>
    /// The shape a paged reply from the Web API is read back into.
    /// </summary>
    public class PagedObjectForDeserialize<T>
    {
        public IEnumerable<T> Items { get; set; }
        public PagedListPageInfo PageInfo { get; set; }
    }
}
