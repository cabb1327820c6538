/*
 * Covers the public Home pages: paged and searched case-law lists, detail pages found by slug,
 * notifications, news feeds, bookmarks, the contact form with an attached file, and
 * case-insensitive search and sign-in. The constructor seeds twelve active case laws titled Ruling
 * 01 to Ruling 12, one inactive case law, two notifications in different categories and one news
 * feed. The paging and filtering numbers below follow from that data. List endpoints answer with
 * paging totals at the top level and the rows as a JSON string under ResponseModel.Data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using APDataLayer;
using APModels.DatabaseModels;
using APModels.EntityManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelleLia.Tests
{
    public class HomeTests : IClassFixture<SiteFactory>
    {
        private readonly SiteFactory _factory;
        private readonly HttpClient _client;

        public HomeTests(SiteFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
            // The seed is guarded by CasesManagement.Any because a new class instance runs this
            // constructor for every test against the same shared factory.
            factory.Seed(context =>
            {
                if (context.CasesManagement.Any()) return;
                for (int i = 1; i <= 12; i++)
                {
                    // Two-digit numbers make alphabetical order match numeric order, so sorting by
                    // Title gives Ruling 01 through Ruling 12.
                    context.CasesManagement.Add(new CasesManagement { Title = $"Ruling {i:00}", Url = $"ruling-{i:00}", CourtName = 2, InFavourOf = 1, Summary = $"Summary {i:00}", CaseDate = new DateTime(2025, 1, i), IsActive = true });
                }
                // This inactive row must never show in lists or counts.
                context.CasesManagement.Add(new CasesManagement { Title = "Ruling withdrawn", Url = "withdrawn", IsActive = false });
                context.Notification.AddRange(new Notification { CategoryId = 2, Title = "Rate notice", Url = "rate-notice" }, new Notification { CategoryId = 1, Title = "Circular", Url = "circular" });
                context.NewsFeeds.Add(new NewsFeeds { Title = "Council meets", Url = "council-meets", Description = "The GST council met today." });
            });
        }

        private async Task<JObject> GetJson(string url) => JObject.Parse(await _client.GetStringAsync(url));

        /// <summary>
        /// Unwraps ResponseModel for answers read as raw strings, such as Bookmark and the contact
        /// form.
        /// </summary>
        private static JToken Answer(string json) => JObject.Parse(json)["ResponseModel"];

        [Fact]
        public async Task CaseLawList_PagesAndSearchesActiveCaseLaws()
        {
            // Page 2 with page size 5 in ascending title order holds rows 6 to 10. Twelve active
            // rows make ceil(12 / 5) = 3 pages, so page 2 has both a next and a previous page.
            var page = await GetJson("/Home/GetPaginationForCaseLaw?SearchText=&PageNumber=2&PageSize=5&OrderBy=Title&OrderDir=asc");
            var titles = JsonConvert.DeserializeObject<List<CasesManagement>>((string)page["ResponseModel"]["Data"]).Select(c => c.Title);
            Assert.Equal(new[] { "Ruling 06", "Ruling 07", "Ruling 08", "Ruling 09", "Ruling 10" }, titles);
            Assert.Equal(12, (int)page["RecordCount"]);
            Assert.Equal(3, (int)page["TotalPages"]);
            Assert.True((bool)page["HasNextPage"] && (bool)page["HasPreviousPage"]);

            // "Ruling 1" matches only Ruling 10, 11 and 12, because Ruling 01 contains "Ruling 0"
            // instead. They come back in descending order, and RecordCount is 3.
            var search = await GetJson("/Home/GetPaginationForCase?SearchText=Ruling 1&PageNumber=1&PageSize=5&OrderBy=Title&OrderDir=desc");
            titles = JsonConvert.DeserializeObject<List<CasesManagement>>((string)search["ResponseModel"]["Data"]).Select(c => c.Title);
            Assert.Equal(new[] { "Ruling 12", "Ruling 11", "Ruling 10" }, titles);
            Assert.Equal(3, (int)search["RecordCount"]);
        }

        [Fact]
        public async Task CaseLawDetail_FindsTheCaseLawByItsSlug_AndTheListPartialLinksIt()
        {
            Assert.Contains("Summary 03", await _client.GetStringAsync("/Home/CaseLawsDetail/ruling-03"));
            // Data is a JSON array of case laws, and the partial renders a link for each one from
            // its Url slug.
            var data = new FormUrlEncodedContent(new Dictionary<string, string> { ["Data"] = "[{\"Title\":\"Ruling 04\",\"Url\":\"ruling-04\"}]" });
            var list = await (await _client.PostAsync("/Home/LoadCaseLawPaginatedListData", data)).Content.ReadAsStringAsync();
            Assert.Contains("href=\"/Home/CaseLawsDetail/ruling-04\"", list);
        }

        [Fact]
        public async Task BindCaseLawPartialPage_ShowsTheCaseLawOfTheId()
        {
            long id = 0;
            // The ID is read back through Seed because the database assigns it.
            _factory.Seed(context => id = context.CasesManagement.Single(c => c.Url == "ruling-05").ID);
            Assert.Contains("Summary 05", await _client.GetStringAsync($"/Home/BindCaseLawPartialPage?Id={id}"));
        }

        [Fact]
        public async Task Notifications_ListCategoryTwoOnly()
        {
            // Only CategoryId 2 is listed, so the category 1 notification is left out.
            var page = await GetJson("/Home/GetPaginationForNotification?SearchText=&PageNumber=1&PageSize=10&OrderBy=Title&OrderDir=asc");
            var titles = JsonConvert.DeserializeObject<List<Notification>>((string)page["ResponseModel"]["Data"]).Select(n => n.Title);
            Assert.Equal(new[] { "Rate notice" }, titles);
            Assert.Contains("Rate notice", await _client.GetStringAsync("/Home/NotificationDetail/rate-notice"));
        }

        [Fact]
        public async Task NewsFeedDetail_ShowsTheFeedOfTheSlug()
        {
            Assert.Contains("The GST council met today.", await _client.GetStringAsync("/Home/NewsFeedsDetail/council-meets"));
        }

        [Fact]
        public async Task Bookmark_IsSavedOnce()
        {
            // The same ReportId is sent twice: the second answer is a refusal, and the table keeps
            // a single row.
            Assert.True((bool)Answer(await _client.GetStringAsync("/Home/Bookmark?ReportId=7"))["IsSuccess"]);
            Assert.False((bool)Answer(await _client.GetStringAsync("/Home/Bookmark?ReportId=7"))["IsSuccess"]);
            _factory.Seed(context => Assert.Equal(1, context.Bookmark.Count(b => b.CaseId == 7)));
        }

        [Fact]
        public async Task ContactQuery_IsSavedWithItsFile_AndNeedsAName()
        {
            // A multipart form with a Name, a Subject and one file part named Files.
            var form = new MultipartFormDataContent
            {
                { new StringContent("Asha"), "Name" },
                { new StringContent("Refund query"), "Subject" },
                { new ByteArrayContent(new byte[] { 1, 2, 3 }), "Files", "invoice.pdf" }
            };
            var answer = Answer(await (await _client.PostAsync("/Home/FncSendContactUsQuery", form)).Content.ReadAsStringAsync());
            Assert.True((bool)answer["IsSuccess"], (string)answer["ErrorMessage"]);
            string path = null;
            _factory.Seed(context => path = context.Contactus.Single(c => c.Subject == "Refund query").FilePaths);
            // The stored path is web-rooted. TrimStart drops the leading '/', because Path.Combine
            // would otherwise discard the earlier folders when given a rooted segment.
            Assert.StartsWith("/Contactus/files/", path);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_factory.Folder, "wwwroot", path.TrimStart('/'))));

            // Without a Name field, the query is refused with the name prompt.
            var empty = new MultipartFormDataContent { { new StringContent("No name"), "Subject" } };
            answer = Answer(await (await _client.PostAsync("/Home/FncSendContactUsQuery", empty)).Content.ReadAsStringAsync());
            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("Please enter Name.", (string)answer["ErrorMessage"]);
        }

        [Fact]
        public async Task SearchAndSignIn_IgnoreLetterCase()
        {
            // Upper-case search text still finds the same three titles, so the search ignores
            // case.
            var search = await GetJson("/Home/GetPaginationForCaseLaw?SearchText=RULING 1&PageNumber=1&PageSize=5&OrderBy=Title&OrderDir=asc");
            Assert.Equal(3, (int)search["RecordCount"]);
            // Signs up with a mixed-case email, then signs in with the lower-case form on a fresh
            // client.
            await Accounts.SignUp(_factory, "Gita.Bose@Example.IN", "9800000030");
            var signIn = await Accounts.Post(Accounts.NewClient(_factory), "/Admin/FncUserLogin",
                new Dictionary<string, string> { ["EmailID"] = "gita.bose@example.in", ["Password"] = "Secret#1" });
            Assert.True((bool)signIn["IsSuccess"], (string)signIn["ErrorMessage"]);
        }
    }
}
