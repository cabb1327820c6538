/*
 * Checks the GST set-off pages: the calculator's net IGST, CGST and SGST for two credit layouts,
 * and the spreadsheet upload that writes a Results workbook. Calculator results are scraped from
 * the rendered HTML by cell class. For the upload, the answer's RedirectUrl is downloaded and
 * opened with ClosedXML so single cells can be inspected.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelleLia.Tests
{
    public class GstTests : IClassFixture<SiteFactory>
    {
        private readonly SiteFactory _factory;
        public GstTests(SiteFactory factory) => _factory = factory;

        /// <summary>
        /// Returns the text of the first element whose class attribute is exactly the given name,
        /// up to the next '&lt;'. Returns an empty string when nothing matches.
        /// </summary>
        private static string Cell(string html, string name) => Regex.Match(html, $"class=\"{name}\">([^<]*)<").Groups[1].Value;

        [Fact]
        public async Task Calculator_SetsOffCgstAndSgstCreditAgainstIgst_WhenIgstPayableIsAtLeastItsCredit()
        {
            var html = await _factory.CreateClient().GetStringAsync(
                "/GST/FncEvaluateGst?Tp_IGST=1000&Tp_CGST=500&Tp_SGST=500&Itc_IGST=400&Itc_CGST=700&Itc_SGST=600");
            // Expected figures: 2000 payable against 1700 credit leaves 300. IGST credit 400 cuts
            // IGST to 600. CGST credit 700 clears CGST 500, and its spare 200 brings IGST to 400.
            // SGST credit 600 clears SGST 500, and its spare 100 brings IGST to 300.
            Assert.Equal("300", Cell(html, "net-igst"));
            Assert.Equal("0", Cell(html, "net-cgst"));
            Assert.Equal("0", Cell(html, "net-sgst"));
        }

        [Fact]
        public async Task Calculator_SpendsSpareIgstCreditOnCgstAndSgst_WhenIgstCreditExceedsIgstPayable()
        {
            var html = await _factory.CreateClient().GetStringAsync(
                "/GST/FncEvaluateGst?Tp_IGST=100&Tp_CGST=300&Tp_SGST=300&Itc_IGST=500&Itc_CGST=50&Itc_SGST=20");
            // IGST credit 500 clears IGST 100 and leaves 400 spare. After their own credits, CGST
            // owes 250 and SGST owes 280. Spending the spare 400 as 185 and 215 leaves 65 on each,
            // which matches 700 payable minus 570 credit, split evenly.
            Assert.Equal("0", Cell(html, "net-igst"));
            Assert.Equal("65", Cell(html, "net-cgst"));
            Assert.Equal("65", Cell(html, "net-sgst"));
        }

        [Fact]
        public async Task ProcessExcel_ComputesRowsWithEqualCgstAndSgst_AndCopiesTheOthers()
        {
            var upload = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Input");
                // Rows 1 to 4 hold headings across 13 columns. Data starts on row 5, with the
                // GSTIN in column A and twelve numbers in columns B to M.
                for (int column = 1; column <= 13; column++)
                {
                    for (int row = 1; row <= 4; row++) sheet.Cell(row, column).Value = $"heading {row}.{column}";
                }
                // The first row repeats the first calculator test's figures, with its second and
                // third values equal (500 and 500). The second row differs only in its third value
                // (400), so those two values are unequal.
                double[] computed = { 1000, 500, 500, 0, 400, 700, 600, 0, 0, 0, 0, 0 };
                double[] copied = { 1000, 500, 400, 0, 400, 700, 600, 0, 0, 0, 0, 0 };
                sheet.Cell(5, 1).Value = "27AAAAA0000A1Z5";
                sheet.Cell(6, 1).Value = "29BBBBB1111B1Z5";
                for (int i = 0; i < 12; i++)
                {
                    sheet.Cell(5, i + 2).Value = computed[i];
                    sheet.Cell(6, i + 2).Value = copied[i];
                }
                // Saving into a MemoryStream keeps the bytes available through ToArray below,
                // whatever the stream position.
                workbook.SaveAs(upload);
            }
            var client = _factory.CreateClient();
            var form = new MultipartFormDataContent { { new ByteArrayContent(upload.ToArray()), "file", "returns.xlsx" } };
            var answer = JObject.Parse(await (await client.PostAsync("/GST/FncProcessExcel", form)).Content.ReadAsStringAsync())["ResponseModel"];
            Assert.True((bool)answer["IsSuccess"], (string)answer["ErrorMessage"]);

            var result = await client.GetByteArrayAsync((string)answer["RedirectUrl"]);
            using var processed = new XLWorkbook(new MemoryStream(result));
            var results = processed.Worksheet("Results");
            // Input row 5 appears on Results row 6. W6 holds 300, the same net IGST the calculator
            // gave for these figures.
            Assert.Equal("27AAAAA0000A1Z5", results.Cell("A6").GetString());
            Assert.Equal(400, results.Cell("O6").GetDouble());
            Assert.Equal(300, results.Cell("W6").GetDouble());
            Assert.Equal("29BBBBB1111B1Z5", results.Cell("A7").GetString());
            // The unequal row is copied: D7 carries the input's 400, and the computed columns O
            // and W stay empty.
            Assert.Equal(400, results.Cell("D7").GetDouble());
            Assert.True(results.Cell("O7").IsEmpty());
            Assert.True(results.Cell("W7").IsEmpty());
            // After processing, neither the result nor the upload may be reachable under these
            // static paths.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/TempFile/returns_result.xlsx")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/excelFileToEvaluate/returns.xlsx")).StatusCode);

            // A .csv (extension in capitals) whose CessTP cell is empty: the result is still a workbook.
            string csv = string.Concat(Enumerable.Repeat("h,h,h,h,h,h,h,h,h,h,h,h,h\n", 4)) + "27AAAAA0000A1Z5,1000,500,500,,400,700,600,0,0,0,0,0\n";
            form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "file", "RETURNS.CSV" } };
            answer = JObject.Parse(await (await client.PostAsync("/GST/FncProcessExcel", form)).Content.ReadAsStringAsync())["ResponseModel"];
            Assert.True((bool)answer["IsSuccess"], (string)answer["ErrorMessage"]);
            using var fromCsv = new XLWorkbook(new MemoryStream(await client.GetByteArrayAsync((string)answer["RedirectUrl"])));
            Assert.Equal(300, fromCsv.Worksheet("Results").Cell("W6").GetDouble());
        }

        [Fact]
        public async Task ProcessExcel_WithoutAFileOrWithAnotherType_SaysSo()
        {
            // A part named note instead of file counts as no upload at all.
            var form = new MultipartFormDataContent { { new StringContent("x"), "note" } };
            var answer = JObject.Parse(await (await _factory.CreateClient().PostAsync("/GST/FncProcessExcel", form)).Content.ReadAsStringAsync())["ResponseModel"];
            Assert.False((bool)answer["IsSuccess"]);
            Assert.Equal("No file to upload!!!!", (string)answer["ErrorMessage"]);
            // A file part with a .txt name is refused on its extension.
            form = new MultipartFormDataContent { { new StringContent("x"), "file", "notes.txt" } };
            answer = JObject.Parse(await (await _factory.CreateClient().PostAsync("/GST/FncProcessExcel", form)).Content.ReadAsStringAsync())["ResponseModel"];
            Assert.Equal("Please upload a .csv, .xls or .xlsx file.", (string)answer["ErrorMessage"]);
        }
    }
}
