/*
 * Exercises the Helper endpoints that feed drop-downs and check boxes, plus the service that
 * attaches GSTINs to a registration. The constructor seeds states, cities, courts, judges,
 * parties, counsels, industries and categories once for the shared factory. Texts reduces each
 * answer to its list of display texts, so tests can compare both names and order. One test signs a
 * user up and maps selections, showing that check-box lists flag only that user's choices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using APBusinessCore.GSTAPIIntegration;
using APModels.DatabaseModels;
using APModels.GSTAPIModels;
using APModels.ResponseModel;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelleLia.Tests
{
    public class HelperTests : IClassFixture<SiteFactory>
    {
        private readonly SiteFactory _factory;
        private readonly HttpClient _client;

        public HelperTests(SiteFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
            // xUnit builds a new instance of this class for every test while the factory is
            // shared, so the States check keeps the seed from being added twice.
            factory.Seed(context =>
            {
                if (context.States.Any()) return;
                // The inactive state, the rows without IsActive set and the second court give the
                // active-only list variants something to leave out.
                context.States.AddRange(
                    new States { StateId = 27, StateName = "Maharashtra", IsActive = true, Cities = new List<City> { new City { CityName = "Pune" }, new City { CityName = "Mumbai" } } },
                    new States { StateId = 29, StateName = "Karnataka", IsActive = false, Cities = new List<City> { new City { CityName = "Bengaluru" } } });
                context.Court.AddRange(new Court { CourtId = 1, CourtName = "Bombay High Court", IsActive = true }, new Court { CourtId = 2, CourtName = "CESTAT Mumbai" });
                context.Judge.AddRange(new Judge { JudgeName = "Justice Rao", CourtId = 1, IsActive = true }, new Judge { JudgeName = "Justice Iyer", CourtId = 1 }, new Judge { JudgeName = "Member Sen", CourtId = 2, IsActive = true });
                context.Party.AddRange(new Party { PartyName = "Safari Retreats", CourtId = 1, IsActive = true }, new Party { PartyName = "Union of India", CourtId = 1 });
                context.Counsel.AddRange(new Counsel { CounselName = "A. Mehta", CourtId = 1, IsActive = true }, new Counsel { CounselName = "R. Nair", CourtId = 1 });
                // One parent industry with one sub-industry, both of which count as rows in the
                // drop-down and check-box lists.
                context.Industry.Add(new Industry { IndustryName = "Manufacturing", SubIndustries = new List<Industry> { new Industry { IndustryName = "Textiles" } } });
                context.LegalCategory.AddRange(new LegalCategory { CategoryName = "Input tax credit" }, new LegalCategory { CategoryName = "Refunds" });
            });
        }

        /// <summary>
        /// Helper answers carry IsSuccess and ErrorMessage at the top level and the list as a JSON
        /// string in Data. Each item's Text is returned in the order the server sent the items.
        /// </summary>
        private async Task<string[]> Texts(string url)
        {
            var answer = JObject.Parse(await _client.GetStringAsync(url));
            Assert.True((bool)answer["IsSuccess"], (string)answer["ErrorMessage"]);
            return JArray.Parse((string)answer["Data"]).Select(t => (string)t["Text"]).ToArray();
        }

        [Fact]
        public async Task StatesAndCities_AreListed()
        {
            // Both states are listed, inactive Karnataka included, sorted by name. Cities also
            // come back sorted, Mumbai before Pune, although Pune was added first.
            Assert.Equal(new[] { "Karnataka", "Maharashtra" }, await Texts("/Helper/FncGetDataForStates"));
            Assert.Equal(new[] { "Mumbai", "Pune" }, await Texts("/Helper/FncGetDataForCities?StateId=27"));
            // The all-city list spans every state, including the inactive one.
            Assert.Equal(new[] { "Bengaluru", "Mumbai", "Pune" }, await Texts("/Helper/FncGetDataAllCity"));
        }

        [Fact]
        public async Task IndustryAndCategoryCheckBoxes_MarkTheSignedInUsersSelections()
        {
            // The client from SignUp holds the sign-in cookie, so the flags returned reflect this
            // registration's mappings.
            var (client, id) = await Accounts.SignUp(_factory, "helper@example.com", "9800000010");
            _factory.Seed(context =>
            {
                // Rows are looked up by name because their generated ids are not known in advance.
                context.UserIndustryMapping.Add(new UserIndustryMapping { RegistrationID = id, IndustryId = context.Industry.Single(i => i.IndustryName == "Textiles").IndustryId });
                context.UserCategoryMapping.Add(new UserCategoryMapping { RegistrationID = id, CategoryId = context.LegalCategory.Single(c => c.CategoryName == "Refunds").CategoryId });
            });
            foreach (var (url, selected) in new[] { ("/Helper/FncGetAllIndustriesDataForCheckBox", "Textiles"), ("/Helper/FncGetAllCategoriesDataForCheckBox", "Refunds") })
            {
                var answer = JObject.Parse(await client.GetStringAsync(url));
                var boxes = JArray.Parse((string)answer["Data"]);
                // Each list has two boxes (both industries, both categories), and only the mapped
                // row is flagged as selected.
                Assert.Equal(2, boxes.Count);
                Assert.Equal(new[] { selected }, boxes.Where(b => (bool)b["IsSelected"]).Select(b => (string)b["Text"]));
            }
        }

        [Fact]
        public async Task IndustryAndCategoryDropDowns_ListAllRows()
        {
            // Drop-downs list the parent industry and the sub-industry alike.
            Assert.Equal(new[] { "Manufacturing", "Textiles" }, await Texts("/Helper/FncGetAllIndustryDataForDropDown"));
            Assert.Equal(new[] { "Input tax credit", "Refunds" }, await Texts("/Helper/FncGetAllCategoryDataForDropDown"));
        }

        [Fact]
        public async Task CourtDropDowns_GiveTheRowsOfTheCourt_AndTheListVariantsActiveOnly()
        {
            // The plain variants return every row of court 1, in the order the rows were added
            // rather than sorted by name. The list variants return only rows with IsActive set.
            // Rows of court 2 never appear.
            Assert.Equal(new[] { "Justice Rao", "Justice Iyer" }, await Texts("/Helper/FncGetJudgeDropDown?Id=1"));
            Assert.Equal(new[] { "Justice Rao" }, await Texts("/Helper/FncGetlistJudgeDropDown?Id=1"));
            Assert.Equal(new[] { "Safari Retreats", "Union of India" }, await Texts("/Helper/FncGetPartyDropDown?Id=1"));
            Assert.Equal(new[] { "Safari Retreats" }, await Texts("/Helper/FncGetlistPartyDropDown?Id=1"));
            Assert.Equal(new[] { "A. Mehta", "R. Nair" }, await Texts("/Helper/FncGetCounselNameDropDown?Id=1"));
            Assert.Equal(new[] { "A. Mehta" }, await Texts("/Helper/FncGetlistCounselNameDropDown?Id=1"));
            // State and court drop-downs return both seeded rows, and their list variants keep
            // only the active one.
            Assert.Equal(2, (await Texts("/Helper/FncGetStateDropDown")).Length);
            Assert.Equal(new[] { "Maharashtra" }, await Texts("/Helper/FncGetlistStateDropDown"));
            Assert.Equal(2, (await Texts("/Helper/FncGetCourtNameDropDown")).Length);
            Assert.Equal(new[] { "Bombay High Court" }, await Texts("/Helper/FncGetlistCourtNameDropDown"));
        }

        [Fact]
        public async Task DropDownOfACourtWithoutRows_SaysNoDataFound()
        {
            // A court id with no judges gives IsSuccess false and this fixed message instead of an
            // empty list.
            var answer = JObject.Parse(await _client.GetStringAsync("/Helper/FncGetJudgeDropDown?Id=99"));
            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("No data found", (string)answer["ErrorMessage"]);
        }

        [Fact]
        public async Task AddGSTNumberToUser_SavesKnownGstinsOnce_AndAnswersTheOthers()
        {
            // Resolves the service inside a disposable scope and calls it directly rather than
            // over HTTP.
            using var scope = _factory.Services.CreateScope();
            var api = scope.ServiceProvider.GetRequiredService<IGSTAPIINtegration>();
            var request = new GSTFillingTrackerRequest { RegistrationId = 41, GSTNumbers = new List<string> { "27AAPFU0939F1ZV", "27AAAAA9999A1Z1", "29AABCT1332L1ZU" } };
            // The first call stores the GSTINs it can. The second call, with the same request, is
            // the one whose answer is checked, so a repeat must not add rows.
            await api.AddGSTNumberToUser(request);
            var answer = JsonConvert.DeserializeObject<ResponseModel>(await api.AddGSTNumberToUser(request));

            Assert.True(answer.IsSuccess);
            // Data lists only the GSTIN that could not be saved.
            Assert.Equal(new[] { "27AAAAA9999A1Z1" }, JsonConvert.DeserializeObject<List<string>>(answer.Data));
            _factory.Seed(context =>
            {
                // Two rows for registration 41 after two calls show each saved GSTIN was stored
                // once. Ordered by gstin, the second row carries the legal name stored for that
                // number.
                var rows = context.SearchResult.Where(s => s.RegistrationID == 41).OrderBy(s => s.gstin).ToList();
                Assert.Equal(new[] { "27AAPFU0939F1ZV", "29AABCT1332L1ZU" }, rows.Select(r => r.gstin));
                Assert.Equal("TATVA TRADERS LLP", rows[1].lgnm);
            });
        }
    }
}
