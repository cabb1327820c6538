/*
 * Reads industry lists, legal-category lists and per-user mapping lists from DatabaseContext, and
 * hands each list with its label to Answer.List.
 */
using System.Linq;
using System.Threading.Tasks;
using APDataLayer;
using Microsoft.EntityFrameworkCore;

namespace APBusinessCore.Industry
{
    public class IndustryService : IIndustry
    {
        private readonly DatabaseContext _context;

        public IndustryService(DatabaseContext context)
        {
            _context = context;
        }

        public async Task<string> IndustriesList() => Answer.List(await _context.Industry.OrderBy(i => i.IndustryName).ToListAsync(), "Industry");

        public async Task<string> IndsutryWithSubIndustrylist()
        {
            // Returns only top-level industries (ParentId null), each with its SubIndustries
            // loaded through the ParentId relation set in DatabaseContext.
            return Answer.List(await _context.Industry.Where(i => i.ParentId == null).Include(i => i.SubIndustries).OrderBy(i => i.IndustryName).ToListAsync(), "Industry");
        }

        public async Task<string> CategoriesList() => Answer.List(await _context.LegalCategory.OrderBy(c => c.CategoryName).ToListAsync(), "Category");

        /// <summary>
        /// Gives the same result as CategoriesList; both names are part of IIndustry.
        /// </summary>
        public Task<string> getCategoriesList() => CategoriesList();

        public async Task<string> selectIndustriesByUser(long RegistrationID)
        {
            // Returns the mapping rows themselves, not the Industry rows they point to.
            return Answer.List(await _context.UserIndustryMapping.Where(m => m.RegistrationID == RegistrationID).ToListAsync(), "Industry");
        }

        public async Task<string> selectCategoryByUser(long RegistrationID)
        {
            return Answer.List(await _context.UserCategoryMapping.Where(m => m.RegistrationID == RegistrationID).ToListAsync(), "Category");
        }
    }
}
