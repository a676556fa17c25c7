/*
 * Returns super funds one page at a time, either all of them or filtered by fund code. A count
 * query gives the total, then a list query read from a resource string fetches the page and maps
 * it to SuperFundView. Scheme and adds/deds data arrive as JSON text and are turned into typed
 * lists before the result is wrapped as a paged object.
 */
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;

namespace DorriRex.Managers
{
    [ExcludeFromCodeCoverage]
    public class SuperFundManager
    {
        private readonly ISession _session;

        public SuperFundManager(ISession session)
        {
            _session = session;
        }
        public PagedObject<SuperFundView> GetSuperFunds(int page, int pageSize)
        {
            return GetSuperFundsInternal(page, pageSize);
        }
        /// <summary>
        /// With the default page 1 and page size 1, the result holds at most the first fund with
        /// that code, while the count still reports every match.
        /// </summary>
        public PagedObject<SuperFundView> GetSuperFundByCode(string code, int page = 1, int pageSize = 1)
        {
            return GetSuperFundsInternal(page, pageSize, code);
        }

        private PagedObject<SuperFundView> GetSuperFundsInternal(int page, int pageSize, string superFundCode = null)
        {

            string countQuery = "select count(*) from _ipvSuperFund";
            string spQuery = Utils.ResourceHelper.SpAPISuperFundView;

            // The filter is added to the list query by text replacement, so it depends on the
            // resource query containing exactly "ORDER BY sf.SuperFundCode". An empty or null code
            // leaves both queries unfiltered.
            if (!string.IsNullOrEmpty(superFundCode))
            {
                countQuery += " where SuperFundCode = :superFundCode";
                spQuery = spQuery.Replace("ORDER BY sf.SuperFundCode", "where SuperFundCode = :superFundCode ORDER BY sf.SuperFundCode");
            }

            var countSql = _session.CreateSQLQuery(countQuery);
            if (!string.IsNullOrEmpty(superFundCode))
            {
                countSql.SetParameter("superFundCode", superFundCode);
            }
            int count = Convert.ToInt32(countSql.UniqueResult());

            // Pages are 1-based: page 3 with a page size of 20 gives offset 40, so rows 41 to 60
            // are returned.
            int offset = (page - 1) * pageSize;
            var listSql = _session.CreateSQLQuery(spQuery)
                .AddEntity(typeof(SuperFundView))
                                    .SetParameter("offset", offset)
                                    .SetParameter("pageSize", pageSize);
            if (!string.IsNullOrEmpty(superFundCode))
            {
                listSql.SetParameter("superFundCode", superFundCode);
            }
            var result = listSql.List<SuperFundView>().ToList();

            foreach (var item in result)
            {
                if (item != null)
                {
                    var s = item;
                    // Null or blank JSON yields an empty list rather than null, so callers can
                    // enumerate SuperScheme and AddsDeds without checks.
                    if (!string.IsNullOrWhiteSpace(s.SuperSchemeJson))
                    {
                        s.SuperScheme = System.Text.Json.JsonSerializer.Deserialize<List<SuperSchemeDto>>(s.SuperSchemeJson);
                    }
                    else
                    {
                        s.SuperScheme = new List<SuperSchemeDto>(); // always initialize
                    }

                    // AddsDeds
                    if (!string.IsNullOrWhiteSpace(s.AddsDedsJson))
                    {
                        s.AddsDeds = System.Text.Json.JsonSerializer.Deserialize<List<AddsDedsDto>>(s.AddsDedsJson);
                    }
                    else
                    {
                        s.AddsDeds = new List<AddsDedsDto>(); // always initialize
                    }
                }
            }

            return PagedListMapper.NHibernateListToPagedObject(result, page, pageSize, count);
        }
    }
}
