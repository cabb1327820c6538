/*
 * Checks each requested GSTIN against the GST API's taxpayer search and upserts the returned
 * record into SearchResult under the user's RegistrationID. It can also remove such records for a
 * comma-separated list of GSTINs. Both methods use the scoped DatabaseContext, and the lookup
 * takes its client from IHttpClientFactory and its base URL from the Configration options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using APDataLayer;
using APModels;
using APModels.GSTAPIModels;
using APUtility.StaticMessages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace APBusinessCore.GSTAPIIntegration
{
    public class GSTAPIIntegrationService : IGSTAPIINtegration
    {
        private readonly DatabaseContext _context;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly Configration _configurations;

        public GSTAPIIntegrationService(DatabaseContext context, IHttpClientFactory httpClientFactory, IOptions<Configration> configurations)
        {
            _context = context;
            _httpClientFactory = httpClientFactory;
            _configurations = configurations.Value;
        }

        /// <summary>Saves each GSTIN that the GST API knows as the user's client; Data lists the GSTINs not accepted.</summary>
        public async Task<string> AddGSTNumberToUser(GSTFillingTrackerRequest request)
        {
            var client = _httpClientFactory.CreateClient();
            var notAccepted = new List<string>();
            foreach (var gstin in request.GSTNumbers)
            {
                var response = await client.GetAsync($"{_configurations.GSTAPIURL}/search?action=TP&gstin={System.Uri.EscapeDataString(gstin ?? "")}");
                // A non-success status gives null, and a success whose body has no gstin is
                // treated the same way, so both cases end in notAccepted.
                var taxpayer = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SearchResult>(await response.Content.ReadAsStringAsync()) : null;
                if (taxpayer?.gstin == null)
                {
                    notAccepted.Add(gstin);
                    continue;
                }
                // The match uses the gstin the API returned, not the input string, and is scoped
                // to this user, so each user keeps a separate row for the same GSTIN.
                var row = await _context.SearchResult.FirstOrDefaultAsync(s => s.RegistrationID == request.RegistrationId && s.gstin == taxpayer.gstin);
                taxpayer.RegistrationID = request.RegistrationId;
                if (row == null)
                {
                    _context.SearchResult.Add(taxpayer);
                }
                else
                {
                    // Copying the tracked row's key in first lets SetValues overwrite every other
                    // column without trying to change the primary key.
                    taxpayer.ID = row.ID;
                    _context.Entry(row).CurrentValues.SetValues(taxpayer);
                }
                // Saving inside the loop commits each GSTIN on its own. A GSTIN listed twice is
                // therefore added once and then updated, because the second lookup finds the saved
                // row.
                await _context.SaveChangesAsync();
            }
            return Answer.Success(notAccepted);
        }

        public async Task<string> DeleteClientById(long RegistrationID, string GSTNumbers)
        {
            // The input "a, b ,c" gives a, b and c. A null list becomes one empty entry that
            // matches no row, so it ends in the not-found failure.
            var gstins = (GSTNumbers ?? "").Split(',').Select(g => g.Trim()).ToList();
            var rows = await _context.SearchResult.Where(s => s.RegistrationID == RegistrationID && gstins.Contains(s.gstin)).ToListAsync();
            if (rows.Count == 0)
            {
                return Answer.Failure(Messages.DataNotFound.Replace("@Type", "GSTIN"));
            }
            _context.SearchResult.RemoveRange(rows);
            await _context.SaveChangesAsync();
            return Answer.Success(null, $"{rows.Count} GSTIN removed.");
        }
    }
}
