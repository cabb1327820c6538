/*
 * Handles contact queries, case-law bookmarks and the site's case-law list on the shared
 * DatabaseContext. A contact query is saved first, and its files are attached afterwards through
 * UpdateContactusFiles, which HangfireBackgroundJobs calls with the uploaded paths.
 */
using System.Linq;
using System.Threading.Tasks;
using APBusinessCore.Legal;
using APDataLayer;
using APModels.DatabaseModels;
using APModels.UtilityModel;
using APUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;

namespace APBusinessCore.Website
{
    public class PCRWebBinding : IPCRWebBinding
    {
        private readonly DatabaseContext _context;

        public PCRWebBinding(DatabaseContext context)
        {
            _context = context;
        }

        public async Task<string> contactdata(Contactus Contactus)
        {
            _context.Contactus.Add(Contactus);
            await _context.SaveChangesAsync();
            return Answer.Success(Contactus, "Thank you, we have received your query.");
        }

        /// <summary>
        /// Returns the failure answer when no query has this Id, so the paths passed in are not
        /// stored anywhere.
        /// </summary>
        public string UpdateContactusFiles(long Id, string FilePaths)
        {
            var contactus = _context.Contactus.Find(Id);
            if (contactus == null)
            {
                return Answer.Failure(Messages.DataNotFound.Replace("@Type", "Query"));
            }
            // Overwrites the field, so a second call replaces the first list of paths rather than
            // adding to it.
            contactus.FilePaths = FilePaths;
            _context.SaveChanges();
            return Answer.Success(contactus);
        }

        public async Task<string> SaveBookmark(long ReportId, long RegistrationID)
        {
            // ReportId is matched against Bookmark.CaseId only; whether such a case law exists is
            // not checked.
            if (await _context.Bookmark.AnyAsync(b => b.CaseId == ReportId && b.RegistrationID == RegistrationID))
            {
                return Answer.Failure("Case law is bookmarked already.");
            }
            _context.Bookmark.Add(new Bookmark { CaseId = ReportId, RegistrationID = RegistrationID });
            await _context.SaveChangesAsync();
            return Answer.Success(null, "Case law bookmarked.");
        }

        public Task<(string, int)> GetcaseData(string SearchText, int PageNumber, int PageSize, string OrderBy, string OrderDir)
        {
            return Answer.Page(LegalModelFactory.CaseLaws(_context, SearchText), PageNumber, PageSize, OrderBy, OrderDir);
        }

        public async Task<string> GetMyBookmarkData(long RegistrationID)
        {
            // This translates to an EXISTS subquery over Bookmark, so each case law appears once
            // however many matching bookmarks there are. IsActive is not checked and no order is
            // set.
            var bookmarks = await _context.CasesManagement
                .Where(c => _context.Bookmark.Any(b => b.CaseId == c.ID && b.RegistrationID == RegistrationID))
                .ToListAsync();
            return Answer.Success(new caselawfrontendbind { Bookmarks = bookmarks });
        }
    }
}
