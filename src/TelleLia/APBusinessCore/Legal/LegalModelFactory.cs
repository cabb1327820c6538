/*
 * Serves case laws, notifications and news feeds to the site, either as paged title searches or as
 * single records found by Url or key. It also fills court drop-downs with judges, parties,
 * counsels, states and courts. Each paged search builds an IQueryable and passes it to Answer.Page
 * along with the paging and ordering arguments. CaseLaws is static, and PCRWebBinding.GetcaseData
 * calls it with its own context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APDataLayer;
using APModels.DatabaseModels;
using APModels.EntityManager;
using APModels.UtilityModel;
using APUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;

namespace APBusinessCore.Legal
{
    public class LegalModelFactory : ILegalModelFactory
    {
        private readonly DatabaseContext _context;

        public LegalModelFactory(DatabaseContext context)
        {
            _context = context;
        }

        public Task<(string, int)> GetCaseLawDataForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            return Answer.Page(CaseLaws(_context, SearchText), PageNumber, PageSize, OrderBy, OrderDir);
        }

        /// <summary>The active case laws whose title holds SearchText.</summary>
        public static IQueryable<CasesManagement> CaseLaws(DatabaseContext context, string SearchText)
        {
            // A null or empty SearchText drops the title filter. Otherwise "tax" becomes the
            // pattern %tax%, so any title containing it matches, and a % or _ inside SearchText
            // acts as a LIKE wildcard.
            return context.CasesManagement.Where(c => c.IsActive && (string.IsNullOrEmpty(SearchText) || EF.Functions.Like(c.Title, "%" + SearchText + "%")));
        }

        public async Task<string> GetDetailByUrl(string Url, long RegistrationID)
        {
            // Unlike CaseLaws, this does not check IsActive, so an inactive case law is still
            // returned by Url. The match uses the NOCASE collation set in DatabaseContext.
            var caseLaw = await _context.CasesManagement.FirstOrDefaultAsync(c => c.Url == Url);
            if (caseLaw == null)
            {
                return Answer.Failure(Messages.DataNotFound.Replace("@Type", "Case law"));
            }
            // IsBookmarked is true only when a Bookmark row joins this case's ID to the given
            // RegistrationID.
            return Answer.Success(new caselawfrontendbind
            {
                CaseLaw = caseLaw,
                IsBookmarked = await _context.Bookmark.AnyAsync(b => b.CaseId == caseLaw.ID && b.RegistrationID == RegistrationID)
            });
        }

        public string CaseLawDetailById(long Id)
        {
            // Find returns an already tracked entity without a query and otherwise loads by
            // primary key. There is no IsActive check here either.
            var caseLaw = _context.CasesManagement.Find(Id);
            return caseLaw == null ? Answer.Failure(Messages.DataNotFound.Replace("@Type", "Case law")) : Answer.Success(caseLaw);
        }

        public Task<(string, int)> GetNotificationForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir, int CategoryId)
        {
            // Returns only notifications of exactly this CategoryId, with no IsActive filter. A
            // null or empty SearchText keeps the whole category.
            var query = _context.Notification.Where(n => n.CategoryId == CategoryId && (string.IsNullOrEmpty(SearchText) || EF.Functions.Like(n.Title, "%" + SearchText + "%")));
            return Answer.Page(query, PageNumber, PageSize, OrderBy, OrderDir);
        }

        public async Task<string> GetNotificationDetailByUrl(string Url)
        {
            var notification = await _context.Notification.FirstOrDefaultAsync(n => n.Url == Url);
            return notification == null ? Answer.Failure(Messages.DataNotFound.Replace("@Type", "Notification")) : Answer.Success(notification);
        }

        public Task<(string, int)> GetNewsFeedsForFrontend(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            // News feeds have no category or IsActive filter; only the optional title search
            // applies.
            var query = _context.NewsFeeds.Where(n => string.IsNullOrEmpty(SearchText) || EF.Functions.Like(n.Title, "%" + SearchText + "%"));
            return Answer.Page(query, PageNumber, PageSize, OrderBy, OrderDir);
        }

        public async Task<string> GetNewsFeedsByUrl(string Url)
        {
            var newsFeed = await _context.NewsFeeds.FirstOrDefaultAsync(n => n.Url == Url);
            return newsFeed == null ? Answer.Failure(Messages.DataNotFound.Replace("@Type", "News feed")) : Answer.Success(newsFeed);
        }

        /// <summary>
        /// Drop-downs without "list" in their name return every row for the court, active or not.
        /// The list variants below add the IsActive filter.
        /// </summary>
        public Task<List<Judge>> JudgeDropDown(long Id) => _context.Judge.Where(j => j.CourtId == Id).ToListAsync();

        public Task<List<Party>> PartyDropDown(long Id) => _context.Party.Where(p => p.CourtId == Id).ToListAsync();

        public Task<List<Counsel>> CounselNameDropDown(long Id) => _context.Counsel.Where(c => c.CourtId == Id).ToListAsync();

        public Task<List<States>> StateDropDown() => _context.States.ToListAsync();

        public Task<List<Court>> CourtNameDropDown() => _context.Court.ToListAsync();

        public Task<List<Judge>> JudgelistDropDown(long Id) => _context.Judge.Where(j => j.CourtId == Id && j.IsActive).ToListAsync();

        public Task<List<Party>> PartylistDropDown(long Id) => _context.Party.Where(p => p.CourtId == Id && p.IsActive).ToListAsync();

        public Task<List<Counsel>> CounselNamelistDropDown(long Id) => _context.Counsel.Where(c => c.CourtId == Id && c.IsActive).ToListAsync();

        public Task<List<States>> StatelistDropDown() => _context.States.Where(s => s.IsActive).ToListAsync();

        public Task<List<Court>> CourtNamelistDropDown() => _context.Court.Where(c => c.IsActive).ToListAsync();
    }
}
