/*
 * Tests the signed-in profile endpoints: editing personal fields with an image upload, the
 * professional details record, profile completion with category and industry mappings, the
 * bookmarks page and the client GSTIN list. Every test signs up its own user and posts multipart
 * forms with that user's client, and several then read rows back through Seed to check what was
 * stored. Two tests repeat a post from a second user while still naming the first user's
 * RegistrationID, and expect the first user's rows to stay as they were.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using APModels.EntityManager;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;
using static TelleLia.Tests.Accounts;

namespace TelleLia.Tests
{
    public class ProfileTests : IClassFixture<SiteFactory>
    {
        private readonly SiteFactory _factory;
        public ProfileTests(SiteFactory factory) => _factory = factory;

        /// <summary>
        /// Builds a multipart form with one text part per field. Callers add any file parts
        /// afterwards.
        /// </summary>
        private static MultipartFormDataContent Multipart(Dictionary<string, string> fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in fields) form.Add(new StringContent(field.Value), field.Key);
            return form;
        }

        /// <summary>
        /// Returns the whole JSON body, because most endpoints nest their result under
        /// ResponseModel while the GSTIN upload and correction answer with top-level message and
        /// data.
        /// </summary>
        private static async Task<JToken> PostMultipart(HttpClient client, string url, MultipartFormDataContent form) =>
            JObject.Parse(await (await client.PostAsync(url, form)).Content.ReadAsStringAsync());

        [Fact]
        public async Task FncEdit_StoresTheFieldsAndTheImage()
        {
            var (client, id) = await SignUp(_factory, "edit@example.com", "9800000020");
            // FullName is stored as FirstName and City as CityId, as the assertion below checks.
            var form = Multipart(new Dictionary<string, string> { ["RegistrationID"] = id.ToString(), ["FullName"] = "Meera S. Shah", ["MobileNumber"] = "9800000020",
                ["Email"] = "edit@example.com", ["Gender"] = "2", ["Address"] = "12 MG Road", ["State"] = "27", ["City"] = "3", ["Pincode"] = "411001" });
            // An image part with a .png file name, which the edit accepts.
            form.Add(new ByteArrayContent(new byte[] { 137, 80, 78, 71 }), "Image", "me.png");
            var answer = (await PostMultipart(client, "/Admin/FncEdit", form))["ResponseModel"];
            Assert.True((bool)answer["IsSuccess"], (string)answer["ErrorMessage"]);

            _factory.Seed(context =>
            {
                var user = context.Registration.Find(id);
                // The four stored values are compared as one tuple, so a mismatch shows all of
                // them at once.
                Assert.Equal(("Meera S. Shah", "12 MG Road", 3, "411001"), (user.FirstName, user.Address, user.CityId, user.Pincode));
                Assert.StartsWith("/Banners/files/", user.userImage);
                // TrimStart keeps Path.Combine from treating the web path as rooted and dropping
                // the wwwroot folder.
                Assert.True(File.Exists(Path.Combine(_factory.Folder, "wwwroot", user.userImage.TrimStart('/'))));
            });
            // The profile page renders the edited name for this signed-in client.
            Assert.Contains("Meera S. Shah", await client.GetStringAsync("/profile"));

            form = Multipart(new Dictionary<string, string> { ["RegistrationID"] = id.ToString(), ["FullName"] = "Meera S. Shah" });
            // The same edit with a .html file name must be refused.
            form.Add(new ByteArrayContent(new byte[] { 60, 98, 62 }), "Image", "me.html");
            Assert.False((bool)(await PostMultipart(client, "/Admin/FncEdit", form))["ResponseModel"]["IsSuccess"]);
            // The banner folder exists from the first upload, so GetFiles can search it. An empty
            // result shows the refused file never reached disk.
            Assert.Empty(Directory.GetFiles(Path.Combine(_factory.Folder, "wwwroot", "Banners", "files"), "*.html"));
        }

        [Fact]
        public async Task FncProfesstionEdit_InsertsThenUpdates_AndNeedsACompanyName()
        {
            var (client, id) = await SignUp(_factory, "work@example.com", "9800000021");
            var fields = new Dictionary<string, string> { ["RegistrationID"] = id.ToString(), ["ProfessionId"] = "2", ["CompanyName"] = "Shah & Co",
                ["CompanySector"] = "Tax", ["CompanyAddress"] = "Pune", ["StateId"] = "27", ["CityId"] = "1", ["Pincode"] = "411001" };
            // The first post inserts the professional detail row and the second updates it.
            // Exactly one row, holding the newer name, must remain.
            Assert.True((bool)(await PostMultipart(client, "/Admin/FncProfesstionEdit", Multipart(fields)))["ResponseModel"]["IsSuccess"]);
            fields["CompanyName"] = "Shah Associates";
            Assert.True((bool)(await PostMultipart(client, "/Admin/FncProfesstionEdit", Multipart(fields)))["ResponseModel"]["IsSuccess"]);
            _factory.Seed(context => Assert.Equal(new[] { "Shah Associates" }, context.UserProfessionalDetail.Where(d => d.RegistrationID == id).Select(d => d.CompanyName)));

            // An empty company name is refused with its prompt.
            fields["CompanyName"] = "";
            var answer = (await PostMultipart(client, "/Admin/FncProfesstionEdit", Multipart(fields)))["ResponseModel"];
            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("Please enter Company Name.", (string)answer["ErrorMessage"]);
        }

        [Fact]
        public async Task CompleteProfile_ReplacesTheUsersMappings()
        {
            var (client, id) = await SignUp(_factory, "prefs@example.com", "9800000022");
            // CategoryId and IndustryId are comma-separated id lists.
            var fields = new Dictionary<string, string> { ["RegistrationID"] = id.ToString(), ["ProfileType"] = "3", ["StateId"] = "29", ["CityId"] = "4", ["CategoryId"] = "1,2", ["IndustryId"] = "5" };
            await PostMultipart(client, "/Admin/fncCompleteProfile", Multipart(fields));
            fields["CategoryId"] = "3";
            fields["IndustryId"] = "6,7";
            // The second submission replaces the earlier mappings instead of adding to them.
            var answer = (await PostMultipart(client, "/Admin/fncCompleteProfile", Multipart(fields)))["ResponseModel"];
            Assert.Equal("User data updated successfully.", (string)answer["SuccessMessage"]);
            fields["CategoryId"] = "9";
            // A second user posts the first user's RegistrationID with CategoryId 9. The checks
            // below expect the first user's categories to stay {3}.
            await PostMultipart((await SignUp(_factory, "prefs2@example.com", "9800000025")).client, "/Admin/fncCompleteProfile", Multipart(fields));
            _factory.Seed(context =>
            {
                // Only the latest selection remains: category 3, industries 6 and 7, and
                // ProfileType 3.
                Assert.Equal(new long[] { 3 }, context.UserCategoryMapping.Where(m => m.RegistrationID == id).Select(m => m.CategoryId));
                Assert.Equal(new long[] { 6, 7 }, context.UserIndustryMapping.Where(m => m.RegistrationID == id).OrderBy(m => m.IndustryId).Select(m => m.IndustryId));
                Assert.Equal(3, context.Registration.Find(id).ProfileType);
            });
        }

        [Fact]
        public async Task Bookmarks_ListWhatTheUserBookmarked()
        {
            var (client, _) = await SignUp(_factory, "bookmarks@example.com", "9800000023");
            long kept = 0;
            _factory.Seed(context =>
            {
                // Both case laws are saved inside Seed, so the generated ID of the first is known
                // before it is bookmarked.
                var caseLaws = new[] { new CasesManagement { Title = "Kept ruling", Url = "kept", IsActive = true }, new CasesManagement { Title = "Other ruling", Url = "other", IsActive = true } };
                context.CasesManagement.AddRange(caseLaws);
                context.SaveChanges();
                kept = caseLaws[0].ID;
            });
            // Only the first case law is bookmarked, so the page must list it and leave the other
            // out.
            await client.GetAsync($"/Home/Bookmark?ReportId={kept}");
            var page = await client.GetStringAsync("/Bookmarks");
            Assert.Contains("Kept ruling", page);
            Assert.DoesNotContain("Other ruling", page);
        }

        [Fact]
        public async Task ClientGstins_AreUploadedCorrectedListedAndDeleted()
        {
            var (client, id) = await SignUp(_factory, "gst@example.com", "9800000024");
            var sheet = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                // Three GSTINs in column A with no heading row. The second one is the GSTIN the
                // upload rejects.
                var cells = workbook.AddWorksheet("GSTIN");
                cells.Cell(1, 1).Value = "27AAPFU0939F1ZV";
                cells.Cell(2, 1).Value = "29AABCT1332L1ZX";
                cells.Cell(3, 1).Value = "07AAACR5055K1Z7";
                workbook.SaveAs(sheet);
            }
            var form = Multipart(new Dictionary<string, string> { ["RegistrationID"] = id.ToString() });
            form.Add(new ByteArrayContent(sheet.ToArray()), "file", "clients.xlsx");
            var upload = await PostMultipart(client, "/Admin/UploadGSTIN", form);
            // Two of the three were stored, and data holds the rejected GSTIN as a JSON string.
            Assert.Equal("We have uploaded 2 Out of 3 GSTIN. Please check the remaining GST and try submitting again", (string)upload["message"]);
            Assert.Equal("[\"29AABCT1332L1ZX\"]", (string)upload["data"]);

            // Sends the rejected list back as compact JSON, and the partial renders an input
            // prefilled with each value.
            var invalid = new FormUrlEncodedContent(new Dictionary<string, string> { ["Data"] = upload["data"].ToString(Newtonsoft.Json.Formatting.None) });
            Assert.Contains("value=\"29AABCT1332L1ZX\"", await (await client.PostAsync("/Admin/BindInValidGSTIN", invalid)).Content.ReadAsStringAsync());
            // The corrected number is posted on its own, so the message reports all 1 GSTIN
            // stored.
            var corrected = new FormUrlEncodedContent(new Dictionary<string, string> { ["gstins"] = "29AABCT1332L1ZU" });
            var again = JObject.Parse(await (await client.PostAsync("/Admin/FncUpdateGSTINList", corrected)).Content.ReadAsStringAsync());
            Assert.Equal("We have uploaded all 1 GSTIN you uploaded.", (string)again["message"]);

            // Three stored GSTINs sorted ascending with page size 2 leave one row on page 2: the
            // number starting 29, after those starting 07 and 27.
            var page = JObject.Parse(await client.GetStringAsync("/Admin/GetPaginationForClientGSTINs?SearchText=&PageNumber=2&PageSize=2&OrderBy=gstin&OrderDir=asc"));
            Assert.Equal(3, (int)page["RecordCount"]);
            Assert.Equal(new[] { "29AABCT1332L1ZU" }, JArray.Parse((string)page["ResponseModel"]["Data"]).Select(r => (string)r["gstin"]));

            // Deletes two GSTINs given as a comma-separated list, leaving one.
            var deleted = await Post(client, "/Admin/FncDeleteGstNumber", new Dictionary<string, string> { ["GSTNumbers"] = "07AAACR5055K1Z7,29AABCT1332L1ZU" });
            Assert.True((bool)deleted["IsSuccess"]);
            // The second user uploads the same sheet with the first user's RegistrationID in the
            // form. The check below expects only the first user's single remaining row under that
            // id.
            var other = Multipart(new Dictionary<string, string> { ["RegistrationID"] = id.ToString() });
            other.Add(new ByteArrayContent(sheet.ToArray()), "file", "clients.xlsx");
            await PostMultipart((await SignUp(_factory, "gst2@example.com", "9800000026")).client, "/Admin/UploadGSTIN", other);
            _factory.Seed(context => Assert.Equal(new[] { "27AAPFU0939F1ZV" }, context.SearchResult.Where(s => s.RegistrationID == id).Select(s => s.gstin)));
        }
    }
}
