/*
 * Wraps one page of results with its page index, the total row count, and the page total derived
 * from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelleLia.Pagination
{
    /// <summary>One page of rows; the rows come already paged, count is the number of all matching rows.</summary>
    public class PaginatedList<T> : List<T>
    {
        public int PageIndex { get; private set; }
        public int TotalPages { get; private set; }
        public int RecordCount { get; private set; }
        public bool HasPreviousPage => PageIndex > 1;
        /// <summary>
        /// PageIndex counts from 1: page 1 has no previous page, and page 3 of 3 has no next page.
        /// </summary>
        public bool HasNextPage => PageIndex < TotalPages;

        public PaginatedList(List<T> items, int count, int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            RecordCount = count;
            // 23 rows at 10 per page give 2.3, which rounds up to 3 pages. A page size of 0 or
            // less gives 0 pages.
            TotalPages = pageSize > 0 ? (int)Math.Ceiling(count / (double)pageSize) : 0;
            AddRange(items);
        }

        public static PaginatedList<T> Create(IQueryable<T> source, int pageIndex, int pageSize, int count)
        {
            return new PaginatedList<T>(source.ToList(), count, pageIndex, pageSize);
        }
    }
}
