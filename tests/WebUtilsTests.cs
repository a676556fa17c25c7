/*
 * Tests PagedListMapper. PageListToPagedObject cuts one page out of a full list, while
 * NHibernateListToPagedObject wraps items that already form one page, using a total given by the
 * caller.
 */
using System.Linq;
using WebUtils.Utils;
using Xunit;

namespace Tests
{
    public class WebUtilsTests
    {
        [Fact]
        public void PagedListTakesTheLastPartialPage()
        {
            var items = Enumerable.Range(1, 23).ToList();

            // 23 items at 10 a page make 3 pages. Page 3 skips 20 items and keeps the last 3, with
            // a page before it and none after.
            var last = PagedListMapper.PageListToPagedObject(new PagedList<int>(items, 3, 10));
            Assert.Equal(new[] { 21, 22, 23 }, last.Items);
            Assert.Equal(23, last.PageInfo.TotalCount);
            Assert.Equal(3, last.PageInfo.TotalPages);
            Assert.Equal(3, last.PageInfo.CountThisPage);
            Assert.False(last.PageInfo.HasNextPage);
            Assert.True(last.PageInfo.HasPreviousPage);

            var first = PagedListMapper.PageListToPagedObject(new PagedList<int>(items, 1, 10));
            Assert.Equal(Enumerable.Range(1, 10), first.Items);
            Assert.True(first.PageInfo.HasNextPage);
            Assert.False(first.PageInfo.HasPreviousPage);
        }

        [Fact]
        public void PagedListPastTheEndIsEmpty()
        {
            // Page 5 would skip 40 of the 23 items, so it is empty, yet TotalPages is still 3.
            var page = PagedListMapper.PageListToPagedObject(new PagedList<int>(Enumerable.Range(1, 23), 5, 10));

            Assert.Empty(page.Items);
            Assert.Equal(0, page.PageInfo.CountThisPage);
            Assert.Equal(3, page.PageInfo.TotalPages);
            Assert.False(page.PageInfo.HasNextPage);
        }

        [Fact]
        public void QueriedPageKeepsItsItemsAndTheCallersTotal()
        {
            // The items are kept as given and not cut again. A total of 23 at 10 a page gives 3
            // pages, so page 2 has a page on each side.
            var page = PagedListMapper.NHibernateListToPagedObject(new[] { "k", "l", "m" }.ToList(), 2, 10, 23);

            Assert.Equal(new[] { "k", "l", "m" }, page.Items);
            Assert.Equal(2, page.PageInfo.Page);
            Assert.Equal(3, page.PageInfo.TotalPages);
            Assert.Equal(3, page.PageInfo.CountThisPage);
            Assert.True(page.PageInfo.HasNextPage);
            Assert.True(page.PageInfo.HasPreviousPage);
        }
    }
}
