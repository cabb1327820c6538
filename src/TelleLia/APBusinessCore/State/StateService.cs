/*
 * Lists states and cities ordered by name through Answer.List. Only the states-with-cities list is
 * loaded asynchronously.
 */
using System.Linq;
using System.Threading.Tasks;
using APDataLayer;
using Microsoft.EntityFrameworkCore;

namespace APBusinessCore.State
{
    public class StateService : IState
    {
        private readonly DatabaseContext _context;

        public StateService(DatabaseContext context)
        {
            _context = context;
        }

        public string ListOfState() => Answer.List(_context.States.OrderBy(s => s.StateName).ToList(), "State");

        public string ListOfCityByState(int StateId) => Answer.List(_context.City.Where(c => c.StateId == StateId).OrderBy(c => c.CityName).ToList(), "City");

        public string ListOfCity() => Answer.List(_context.City.OrderBy(c => c.CityName).ToList(), "City");

        /// <summary>
        /// Cities load through the StateId relation set in DatabaseContext. The ordering applies to
        /// the states, not to each state's cities.
        /// </summary>
        public async Task<string> ListOfStateWithCity() => Answer.List(await _context.States.Include(s => s.Cities).OrderBy(s => s.StateName).ToListAsync(), "State");
    }
}
