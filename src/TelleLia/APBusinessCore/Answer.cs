using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using APModels.ResponseModel;
using APUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace APBusinessCore
{
    /// <summary>The JSON answers of the business classes, and the one paged query they share.</summary>
    public static class Answer
    {
        /// <summary>
        /// Data is serialized on its own, so the client gets it as a JSON string inside the answer.
        /// Null data stays null rather than becoming the string "null".
        /// </summary>
        public static string Success(object data = null, string message = null)
        {
            return JsonConvert.SerializeObject(new ResponseModel
            {
                IsSuccess = true,
                SuccessMessage = message,
                Data = data == null ? null : JsonConvert.SerializeObject(data)
            });
        }

        /// <summary>The rows, or DataNotFound for the Type when there are none.</summary>
        public static string List<T>(List<T> rows, string Type)
        {
            // An empty list answers Failure, not an empty Success. "@Type" in the message becomes
            // Type.
            return rows.Count > 0 ? Success(rows) : Failure(Messages.DataNotFound.Replace("@Type", Type));
        }

        public static string Failure(string message)
        {
            return JsonConvert.SerializeObject(new ResponseModel { IsSuccess = false, ErrorMessage = message });
        }

        public static string Redirect(string url, string message)
        {
            // Url and RedirectUrl both carry url, and IsSuccess is true.
            return JsonConvert.SerializeObject(new ResponseModel { IsSuccess = true, SuccessMessage = message, IsRedirect = true, RedirectUrl = url, Url = url });
        }

        /// <summary>Item1: JSON of page PageNumber (from 1); Item2: the count of all rows of the query.</summary>
        public static async Task<(string, int)> Page<T>(IQueryable<T> query, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            // The count is taken before ordering and paging, so Item2 is the total of all pages.
            int count = await query.CountAsync();
            // Without a known OrderBy the rows go by ID, so that the pages neither repeat nor miss rows.
            var property = (string.IsNullOrEmpty(OrderBy) ? null : typeof(T).GetProperty(OrderBy, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance)) ?? typeof(T).GetProperty("ID");
            // When neither OrderBy nor ID names a property of T, the rows come in the store's own
            // order.
            if (property != null)
            {
                // Any OrderDir but "desc" in any case, null included, sorts ascending.
                query = string.Equals(OrderDir, "desc", StringComparison.OrdinalIgnoreCase)
                    ? query.OrderByDescending(x => EF.Property<object>(x, property.Name))
                    : query.OrderBy(x => EF.Property<object>(x, property.Name));
            }
            // PageNumber 3 with PageSize 10 skips 20 rows and takes rows 21 to 30. PageNumber 0 or
            // below reads as 1.
            var rows = await query.Skip((Math.Max(PageNumber, 1) - 1) * PageSize).Take(PageSize).ToListAsync();
            return (JsonConvert.SerializeObject(rows), count);
        }
    }
}
