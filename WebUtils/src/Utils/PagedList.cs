using System.Collections.Generic;
using System.Linq;

namespace WebUtils.Utils
{
    /// <summary>
    /// Takes one page out of a whole list held in memory. The page is 1-based: page 2 of size
    /// 10 holds the records 11 to 20. A page past the end holds no records.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedListPageInfo PageInfo { get; }

        public PagedList(IEnumerable<T> source, int page, int pageSize)
        {
            var all = source.ToList();
            AddRange(all.Skip((page - 1) * pageSize).Take(pageSize));
            PageInfo = PagedListMapper.CreatePageInfo(page, pageSize, all.Count, Count);
        }
    }
}
