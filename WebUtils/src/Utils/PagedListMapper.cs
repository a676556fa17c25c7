using System.Collections.Generic;
using System.Linq;

namespace WebUtils.Utils
{
    /// <summary>
    /// Turns a page of records into the PagedObject the managers return.
    /// </summary>
    public static class PagedListMapper
    {
        /// <summary>
        /// The list is already the page the query read (with OFFSET/FETCH or a page parameter);
        /// totalCount is the number of records over all pages, counted by the caller.
        /// </summary>
        public static PagedObject<T> NHibernateListToPagedObject<T>(IEnumerable<T> list, int page, int pageSize, int totalCount)
        {
            var items = list.ToList();
            return new PagedObject<T>
            {
                Items = items,
                PageInfo = CreatePageInfo(page, pageSize, totalCount, items.Count)
            };
        }

        public static PagedObject<T> PageListToPagedObject<T>(PagedList<T> pagedList)
        {
            return new PagedObject<T>
            {
                Items = pagedList.ToList(),
                PageInfo = pagedList.PageInfo
            };
        }

        /// <summary>
        /// Pages are counted by ceiling division, so 23 records in pages of 10 make 3 pages. A
        /// page size of 0 throws DivideByZeroException.
        /// </summary>
        internal static PagedListPageInfo CreatePageInfo(int page, int pageSize, int totalCount, int countThisPage)
        {
            var totalPages = totalCount / pageSize;
            if (totalCount % pageSize > 0)
            {
                totalPages++;
            }

            return new PagedListPageInfo
            {
                Page = page,
                PageSize = pageSize,
                TotalCount = totalCount,
                TotalPages = totalPages,
                CountThisPage = countThisPage,
                HasNextPage = page < totalPages,
                HasPreviousPage = page > 1
            };
        }
    }
}
