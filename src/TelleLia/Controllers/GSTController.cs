using APModels;
using APModels.BindingModel;
using APModels.ResponseModel;
using APModels.ResultModel;
using ClosedXML.Excel;
using ExcelDataReader;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TelleLia.Controllers
{
    public class GSTController : BaseController<GSTController>
    {
        private readonly IWebHostEnvironment _hostingEnvironment;
        private readonly ResponseModel ResponseModel = new ResponseModel();
        public GSTController(IWebHostEnvironment hostingEnvironment, IHttpContextAccessor contextAccessor) : base(contextAccessor)
        {
            _hostingEnvironment = hostingEnvironment;
        }
        [Route("gst-assistant")]
        public ActionResult GstAssistant()
        {
            return View();
        }

        [Route("gst-calculator")]
        public ActionResult Calculator()
        {
            return View();
        }

        [Route("provision")]
        public ActionResult Provision()
        {
            return View();
        }

        [HttpGet]
        public PartialViewResult FncEvaluateGst(decimal Tp_IGST = 0, decimal Tp_SGST = 0, decimal Tp_CGST = 0,
            decimal Itc_IGST = 0, decimal Itc_SGST = 0, decimal Itc_CGST = 0, decimal reverseCharges_IGST = 0, decimal reverseCharges_CGST = 0,
            decimal reverseCharges_SGST = 0, decimal CessTP = 0, decimal CessITC = 0, decimal CessRevChar = 0)
        {
            GstDetails gstDetails = new GstDetails();
            // Only tax payable and credit are checked. Negative reverse-charge or cess values go
            // straight into the calculation.
            if (Tp_IGST < 0 || Tp_SGST < 0 || Tp_CGST < 0 || Itc_IGST < 0 || Itc_SGST < 0 || Itc_CGST < 0)
            {
                ResponseModel.IsSuccess = false;
                ResponseModel.ErrorMessage = $"Gst value not found";
                // On error the partial view still renders, with an empty GstDetails.
                ViewBag.ErrorMessage = ResponseModel.ErrorMessage;
            }
            else
            {
                // Arguments are positional and follow CalculateGST's order, which lists credit as
                // IGST, CGST, SGST. This differs from this method's own parameter order.
                gstDetails = CalculateGST(Tp_IGST, Tp_SGST, Tp_CGST, Itc_IGST, Itc_CGST, Itc_SGST, reverseCharges_IGST, reverseCharges_CGST,
                reverseCharges_SGST, CessTP, CessITC, CessRevChar);
            }

            return PartialView("_calculationItc", gstDetails);
        }

        [HttpPost]
        public async Task<JsonResult> FncProcessExcel()
        {
            ResponseModel ResponseModel = new ResponseModel();
            try
            {
                // ExcelDataReader needs the code-page encodings for .xls and CSV files on .NET
                // Core.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                string FileName = string.Empty;
                DataSet dsFileRecords = new DataSet();
                DataSet newDsexcelRecords = new DataSet();

                if (HttpContext.Request.Form.Files.Count > 0)
                {
                    // Each file replaces dsFileRecords and FileName, so the result reflects the
                    // last file in the form.
                    for (int i = 0; i < HttpContext.Request.Form.Files.Count; i++)
                    {
                        var file = HttpContext.Request.Form.Files[i];
                        var filesFolder = Path.Combine(_hostingEnvironment.ContentRootPath, "excelFileToEvaluate");
                        if (!Directory.Exists(filesFolder))
                        {
                            Directory.CreateDirectory(filesFolder);
                        }
                        // A file with the same name as an earlier upload overwrites it, because of
                        // FileMode.Create.
                        var full_path = Path.Combine(filesFolder, Path.GetFileName(file.FileName));
                        FileName = Path.GetFileNameWithoutExtension(file.FileName).Trim() + "_result.xlsx";

                        using (var fileStream = new FileStream(full_path, FileMode.Create))
                        {
                            await file.CopyToAsync(fileStream);
                        }

                        IExcelDataReader reader = null;
                        using (var ms = new MemoryStream())
                        {
                            // IFormFile.CopyToAsync opens a fresh read stream, so this second copy
                            // gets the whole upload again after the copy to disk.
                            await file.CopyToAsync(ms);
                            // The reader must start from the beginning of the buffer just written.
                            ms.Position = 0;

                            // ".xlsx" does not end in ".xls", so the order of these checks does
                            // not misroute workbooks.
                            if (file.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                            {
                                reader = ExcelReaderFactory.CreateCsvReader(ms);
                            }
                            else if (file.FileName.EndsWith(".xls", StringComparison.OrdinalIgnoreCase))
                            {
                                reader = ExcelReaderFactory.CreateBinaryReader(ms);
                            }
                            else if (file.FileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                            {
                                reader = ExcelReaderFactory.CreateOpenXmlReader(ms);
                            }
                            else
                            {
                                ResponseModel.IsSuccess = false;
                                ResponseModel.ErrorMessage = "Please upload a .csv, .xls or .xlsx file.";
                                return Json(new { ResponseModel });
                            }

                            // The first sheet row becomes column names and is not a data row.
                            dsFileRecords = reader.AsDataSet(new ExcelDataSetConfiguration()
                            {
                                ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                                {
                                    UseHeaderRow = true
                                },
                            });

                            reader.Close();
                        }
                        reader = null;
                    }

                    // Columns 0–33 map to sheet columns A–AH. All are strings, so numbers are
                    // stored as text until they are parsed back below.
                    DataTable newDt = new DataTable();
                    for (int i = 0; i < 34; i++)
                    {
                        newDt.Columns.Add(i.ToString(), typeof(string));
                    }
                    newDsexcelRecords.Tables.Add(newDt);

                    DataRow newDr0 = newDsexcelRecords.Tables[0].NewRow();
                    DataRow newDr1 = newDsexcelRecords.Tables[0].NewRow();
                    DataRow newDr26 = newDsexcelRecords.Tables[0].NewRow();
                    newDr1[1] = "Details provided by user";
                    // Group labels sit at the first column of each merged range: B3:M3, O3:V3 and
                    // W3:AH3.
                    newDr1[13 + 1] = "Paid through input";
                    newDr1[21 + 1] = "Paid through cash";


                    DataRow newDr = newDsexcelRecords.Tables[0].NewRow();
                    // Each heading goes in the first cell of a four-column merge on row 4.
                    newDr[1] = "Tax payable [other than reverse charge and under section 9(5)]";
                    newDr[4 + 1] = "Input tax credit [including credit of reverse charge pertaining to current month and credit carried forward from previous month]";
                    newDr[8 + 1] = "Tax payable [on reverse charge and under section 9(5)]";
                    newDr[13 + 1] = "Input tax credit utilised for payment of tax";
                    newDr[17 + 1] = "Input tax credit to be carried forward";
                    newDr[21 + 1] = "Tax payable in cash [other than reverse charge and under section 9(5)]";
                    newDr[25 + 1] = "Tax payable in cash [on reverse charge and under section 9(5)]";
                    newDr[29 + 1] = "Total tax payable in cash";
                    newDsexcelRecords.Tables[0].Rows.Add(newDr0);
                    newDsexcelRecords.Tables[0].Rows.Add(newDr1);
                    newDsexcelRecords.Tables[0].Rows.Add(newDr);

                    newDr26[0] = "Reference number/ GSTIN";
                    newDr26[1] = "IGST";
                    newDr26[2] = "CGST";
                    newDr26[3] = "SGST";
                    newDr26[4] = "CESS";
                    newDr26[5] = "IGST";
                    newDr26[6] = "CGST";
                    newDr26[7] = "SGST";
                    newDr26[8] = "CESS";
                    newDr26[9] = "IGST";
                    newDr26[10] = "CGST";
                    newDr26[11] = "SGST";
                    newDr26[12] = "CESS";
                    newDr26[14] = "IGST";
                    newDr26[15] = "CGST";
                    newDr26[16] = "SGST";
                    newDr26[17] = "CESS";
                    newDr26[18] = "IGST";
                    newDr26[19] = "CGST";
                    newDr26[20] = "SGST";
                    newDr26[21] = "CESS";
                    newDr26[22] = "IGST";
                    newDr26[23] = "CGST";
                    newDr26[24] = "SGST";
                    newDr26[25] = "CESS";
                    newDr26[26] = "IGST";
                    newDr26[27] = "CGST";
                    newDr26[28] = "SGST";
                    newDr26[29] = "CESS";
                    newDr26[30] = "IGST";
                    newDr26[31] = "CGST";
                    newDr26[32] = "SGST";
                    newDr26[33] = "CESS";
                    newDsexcelRecords.Tables[0].Rows.Add(newDr26);

                    // With the header row taken as column names, index 3 is the fifth sheet row.
                    // The first four sheet rows are treated as headings.
                    for (int i = 3; i < dsFileRecords.Tables[0].Rows.Count; i++)
                    {
                        // Only rows whose CGST equals SGST, for both tax payable and reverse
                        // charge, are calculated. Other rows are copied with the result columns
                        // left empty.
                        if (ToDecimal(dsFileRecords.Tables[0].Rows[i][2]) == ToDecimal(dsFileRecords.Tables[0].Rows[i][3])
                            && ToDecimal(dsFileRecords.Tables[0].Rows[i][10]) == ToDecimal(dsFileRecords.Tables[0].Rows[i][11]))
                        {
                            // Input columns: 0 is the reference, 1–4 are tax payable
                            // IGST/CGST/SGST/cess, 5–8 are credit in the same order, and 9–12 are
                            // reverse charge. Named arguments keep this mapping independent of
                            // parameter order.
                            GstDetails gstDetails = CalculateGST(Tp_IGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][1]), Tp_CGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][2]), Tp_SGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][3]),
                                              Itc_IGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][5]), Itc_SGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][7]), Itc_CGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][6]),
                                              reverseCharges_IGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][9]), reverseCharges_CGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][10]),
                                              reverseCharges_SGST: ToDecimal(dsFileRecords.Tables[0].Rows[i][11]), CessTP: ToDecimal(dsFileRecords.Tables[0].Rows[i][4]),
                                              CessITC: ToDecimal(dsFileRecords.Tables[0].Rows[i][8]), CessRevChar: ToDecimal(dsFileRecords.Tables[0].Rows[i][12]));

                            DataRow newDr1data = newDsexcelRecords.Tables[0].NewRow();

                            newDr1data[0] = dsFileRecords.Tables[0].Rows[i][0];
                            newDr1data[1] = dsFileRecords.Tables[0].Rows[i][1];
                            newDr1data[2] = dsFileRecords.Tables[0].Rows[i][2];
                            newDr1data[3] = dsFileRecords.Tables[0].Rows[i][3];
                            newDr1data[4] = dsFileRecords.Tables[0].Rows[i][4];
                            newDr1data[5] = dsFileRecords.Tables[0].Rows[i][5];
                            newDr1data[6] = dsFileRecords.Tables[0].Rows[i][6];
                            newDr1data[7] = dsFileRecords.Tables[0].Rows[i][7];
                            newDr1data[8] = dsFileRecords.Tables[0].Rows[i][8];
                            newDr1data[9] = dsFileRecords.Tables[0].Rows[i][9];
                            newDr1data[10] = dsFileRecords.Tables[0].Rows[i][10];
                            newDr1data[11] = dsFileRecords.Tables[0].Rows[i][11];
                            newDr1data[12] = dsFileRecords.Tables[0].Rows[i][12];
                            // Column N is an empty gap between the user's figures and the results.
                            newDr1data[13] = string.Empty;
                            // O–R hold the total credit of each type used, whatever tax it paid. O
                            // adds IGST credit used for IGST, CGST and SGST.
                            newDr1data[14] = gstDetails.LessTaxCreditIncludingReverseChargesIgst + gstDetails.CrIgstCgst_Igst + gstDetails.CrIgstSgst_Igst;
                            newDr1data[15] = gstDetails.CrCgst_Igst + gstDetails.LessTaxCreditIncludingReverseChargesCgst;
                            newDr1data[16] = gstDetails.CrSgst_Igst + gstDetails.LessTaxCreditIncludingReverseChargesSgst;
                            newDr1data[17] = gstDetails.CessITC;
                            newDr1data[18] = gstDetails.ItcCF_Igst;
                            newDr1data[19] = gstDetails.ItcCF_Cgst;
                            newDr1data[20] = gstDetails.ItcCF_Sgst;
                            newDr1data[21] = "0";
                            newDr1data[22] = gstDetails.NetTp_Igst;
                            newDr1data[23] = gstDetails.NetTp_Cgst;
                            newDr1data[24] = gstDetails.NetTp_Sgst;
                            newDr1data[25] = gstDetails.FinalCessTP;
                            newDr1data[26] = gstDetails.ReverseChargesIgst;
                            newDr1data[27] = gstDetails.ReverseChargesCgst;
                            newDr1data[28] = gstDetails.ReverseChargesSgst;
                            newDr1data[29] = gstDetails.CessRevChar;
                            newDr1data[30] = gstDetails.NetTp_Igst + gstDetails.ReverseChargesIgst;
                            newDr1data[31] = gstDetails.NetTp_Cgst + gstDetails.ReverseChargesCgst;
                            newDr1data[32] = gstDetails.NetTp_Sgst + gstDetails.ReverseChargesSgst;
                            newDr1data[33] = gstDetails.FinalCessTP + gstDetails.CessRevChar;
                            newDsexcelRecords.Tables[0].Rows.Add(newDr1data);
                        }
                        else
                        {
                            DataRow newDr2data = newDsexcelRecords.Tables[0].NewRow();

                            newDr2data[0] = dsFileRecords.Tables[0].Rows[i][0];
                            newDr2data[1] = dsFileRecords.Tables[0].Rows[i][1];
                            newDr2data[2] = dsFileRecords.Tables[0].Rows[i][2];
                            newDr2data[3] = dsFileRecords.Tables[0].Rows[i][3];
                            newDr2data[4] = dsFileRecords.Tables[0].Rows[i][4];
                            newDr2data[5] = dsFileRecords.Tables[0].Rows[i][5];
                            newDr2data[6] = dsFileRecords.Tables[0].Rows[i][6];
                            newDr2data[7] = dsFileRecords.Tables[0].Rows[i][7];
                            newDr2data[8] = dsFileRecords.Tables[0].Rows[i][8];
                            newDr2data[9] = dsFileRecords.Tables[0].Rows[i][9];
                            newDr2data[10] = dsFileRecords.Tables[0].Rows[i][10];
                            newDr2data[11] = dsFileRecords.Tables[0].Rows[i][11];
                            newDr2data[12] = dsFileRecords.Tables[0].Rows[i][12];
                            newDr2data[13] = string.Empty;
                            newDsexcelRecords.Tables[0].Rows.Add(newDr2data);
                        }
                    }

                    #region - excel - 
                    using (var wb = new XLWorkbook())
                    {
                        var ws1 = wb.Worksheets.Add("Results");
                        // InsertTable writes the column names "0"–"33" as row 1, which the title
                        // then replaces. The built rows land on rows 2–5, and data starts at row
                        // 6.
                        ws1.Cell(1, 1).InsertTable(newDsexcelRecords.Tables[0]);
                        ws1.ShowGridLines = false;
                        ws1.Range("A1:AH1").Merge();
                        ws1.FirstRow().Cell(1).Value = "Result from TelleLia GST Payment Calculator";
                        ws1.FirstRow().Cell(1).Style.Font.Bold = true;
                        ws1.FirstRow().Cell(1).Style.Font.Underline = XLFontUnderlineValues.Single;
                        ws1.FirstRow().Cell(1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                        ws1.FirstRow().Cell(1).Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                        ws1.Range("B3:M3").Style.Border.OutsideBorder = XLBorderStyleValues.None;
                        ws1.FirstRow().Height = 35;

                        ws1.Range("B3:M3").Style.Fill.BackgroundColor = XLColor.FromArgb(226, 239, 218);
                        ws1.Range("B3:M3").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("O3:V3").Style.Fill.BackgroundColor = XLColor.FromArgb(226, 239, 218);
                        ws1.Range("O3:V3").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("W3:AH3").Style.Fill.BackgroundColor = XLColor.FromArgb(226, 239, 218);
                        ws1.Range("W3:AH3").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("B3:AH3").Style.Font.Bold = true;
                        ws1.Range("B3:M3").Merge();
                        ws1.Range("O3:V3").Merge();
                        ws1.Range("W3:AH3").Merge();
                        ws1.Range("B4:E4").Merge();
                        ws1.Range("F4:I4").Merge();
                        ws1.Range("J4:M4").Merge();
                        ws1.Range("O4:R4").Merge();
                        ws1.Range("S4:V4").Merge();
                        ws1.Range("W4:Z4").Merge();
                        ws1.Range("AA4:AD4").Merge();
                        ws1.Range("AE4:AH4").Merge();
                        ws1.Range("B4:AH4").Style.Font.Bold = true;
                        ws1.Row(4).Style.Alignment.SetWrapText(true);
                        ws1.Row(4).Height = 50;
                        ws1.Row(5).Height = 30;
                        foreach (var cell in wb.Worksheets.FirstOrDefault().Row(5).CellsUsed())
                        {
                            cell.Style.Font.Bold = true;
                            cell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            cell.Style.Alignment.SetWrapText(true);
                            cell.Style.Fill.BackgroundColor = XLColor.FromArgb(217, 217, 217);
                        }

                        ws1.Range("AA4:AD4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("AA4:AD4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("AE4:AH4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("AE4:AH4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("W4:Z4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("W4:Z4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("S4:V4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("S4:V4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("B4:E4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("B4:E4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("O4:R4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("O4:R4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("F4:I4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("F4:I4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Range("J4:M4").Style.Fill.BackgroundColor = XLColor.FromArgb(221, 235, 247);
                        ws1.Range("J4:M4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Range("B3:AH5").Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                        ws1.Range("B3:AH5").Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                        foreach (var row in ws1.Rows().Skip(5))
                        {
                            // Column O is empty only for rows copied without a calculation. These
                            // rows are shaded and get no formulas.
                            if (row.Cell("O").Value.ToString() == "")
                            {
                                row.Cells().Style.Fill.BackgroundColor = XLColor.FromArgb(255, 199, 206);
                                row.Cells().Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                row.Cells().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                                row.Cells().Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                                foreach (var cell in row.Cells().Skip(1))
                                {
                                    // Computed values are stored as text, so parsing turns them
                                    // back into numbers Excel can format. Skip(1) leaves column A
                                    // as text.
                                    if (double.TryParse(cell.GetValue<string>(), out var number))
                                    {
                                        cell.Value = number;
                                        // Whole numbers with thousands separators. Zero shows as a
                                        // dash.
                                        cell.Style.NumberFormat.SetFormat("#,##0; -#,##0; -??; @");
                                    }
                                }
                                continue;
                            }
                            // These formulas replace the values written into columns S–V and
                            // AE–AH. The saved sheet shows credit minus credit used (F−O etc.) and
                            // cash plus reverse charge, not the ItcCF_* values. Column V works out
                            // to I−R, which is cess credit minus itself.
                            row.Cell("S").SetFormulaA1($"F{row.RowNumber()}-O{row.RowNumber()}");
                            row.Cell("T").SetFormulaA1($"G{row.RowNumber()}-P{row.RowNumber()}");
                            row.Cell("U").SetFormulaA1($"H{row.RowNumber()}-Q{row.RowNumber()}");
                            row.Cell("V").SetFormulaA1($"I{row.RowNumber()}-R{row.RowNumber()}");
                            row.Cell("AE").SetFormulaA1($"W{row.RowNumber()}+AA{row.RowNumber()}");
                            row.Cell("AF").SetFormulaA1($"X{row.RowNumber()}+AB{row.RowNumber()}");
                            row.Cell("AG").SetFormulaA1($"Y{row.RowNumber()}+AC{row.RowNumber()}");
                            row.Cell("AH").SetFormulaA1($"Z{row.RowNumber()}+AD{row.RowNumber()}");
                            row.Cells().Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            row.Cells().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                            row.Cells().Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                            foreach (var cell in row.Cells().Skip(1))
                            {
                                if (double.TryParse(cell.GetValue<string>(), out var number))
                                {
                                    cell.Value = number;
                                    cell.Style.NumberFormat.SetFormat("#,##0; -#,##0; -??; @");
                                }
                            }
                        }

                        // Cell 14 is column N, the gap column, which the row-5 loop styled.
                        ws1.Row(5).Cell(14).Style.Fill.BackgroundColor = XLColor.White;
                        ws1.Row(5).Cell(14).Style.Border.OutsideBorder = XLBorderStyleValues.None;
                        ws1.Column("A").Width = 15;
                        ws1.Columns("F:I").Width = 15;
                        ws1.Tables.FirstOrDefault().ShowAutoFilter = false;
                        wb.Worksheets.FirstOrDefault().Tables.Remove(0);
                        var filesFolderSave = Path.Combine(_hostingEnvironment.ContentRootPath, "TempFile");
                        if (!Directory.Exists(filesFolderSave))
                        {
                            Directory.CreateDirectory(filesFolderSave);
                        }
                        // A result from an upload with the same base name is replaced.
                        var FolderPath = Path.Combine(filesFolderSave, FileName);
                        if (System.IO.File.Exists(FolderPath))
                            System.IO.File.Delete(FolderPath);
                        wb.SaveAs(FolderPath);
                    }
                    #endregion

                    ResponseModel.IsSuccess = true;
                    ResponseModel.SuccessMessage = "File Process complete!";
                    ResponseModel.IsRedirect = true;
                    ResponseModel.RedirectUrl = Url.Action("DownloadExcel", "GST", new { FileName });
                }
                else
                {
                    ResponseModel.IsSuccess = false;
                    ResponseModel.ErrorMessage = "No file to upload!!!!";
                }
            }
            catch (Exception e)
            {
                ResponseModel.IsSuccess = false;
                // The inner message is returned when present, since it usually names the actual
                // cause.
                ResponseModel.ErrorMessage = e.InnerException?.Message ?? e.Message;
            }
            return Json(new { ResponseModel });
        }


        [HttpGet]
        public FileResult DownloadExcel(string FileName)
        {
            // GetFileName drops any directory part of the name, so only files directly in TempFile
            // are read. A missing file makes ReadAllBytes throw.
            var path = Path.Combine(_hostingEnvironment.ContentRootPath, "TempFile", Path.GetFileName(FileName));
            byte[] fileBytes = System.IO.File.ReadAllBytes(path);
            return File(fileBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", FileName);
        }

        #region --private functions--
        /// <summary>A numeric cell of the uploaded sheet; an empty cell counts as 0.</summary>
        private static decimal ToDecimal(object value)
        {
            // Non-numeric text makes Convert.ToDecimal throw. The catch below then fails the whole
            // upload.
            return value is DBNull || string.IsNullOrWhiteSpace(Convert.ToString(value)) ? 0 : Convert.ToDecimal(value);
        }

        /// <summary>
        /// Sets input tax credit off against tax payable for IGST, CGST and SGST. IGST credit
        /// always pays IGST first. The parameter order is uneven: tax payable comes as IGST, SGST,
        /// CGST, but credit comes as IGST, CGST, SGST. Positional callers must follow this order.
        /// Reverse-charge and cess values are only copied through, apart from FinalCessTP.
        /// </summary>
        private GstDetails CalculateGST(decimal Tp_IGST = 0, decimal Tp_SGST = 0, decimal Tp_CGST = 0,
            decimal Itc_IGST = 0, decimal Itc_CGST = 0, decimal Itc_SGST = 0, decimal reverseCharges_IGST = 0, decimal reverseCharges_CGST = 0,
            decimal reverseCharges_SGST = 0, decimal CessTP = 0, decimal CessITC = 0, decimal CessRevChar = 0)
        {
            decimal itcCfCgst = 0;
            decimal itcCfSgst = 0;
            GstDetails gstDetails = new GstDetails
            {
                TaxPayableIgst = Tp_IGST,
                TaxPayableSgst = Tp_SGST,
                TaxPayableCgst = Tp_CGST,
                ItcIgst = Itc_IGST,
                ItcSgst = Itc_SGST,
                ItcCgst = Itc_CGST,
                CessTP = CessTP,
                CessITC = CessITC,
                CessRevChar = CessRevChar,
                FinalCessTP = CessTP - CessITC,
                ReverseChargesIgst = reverseCharges_IGST,
                ReverseChargesCgst = reverseCharges_CGST,
                ReverseChargesSgst = reverseCharges_SGST,
                TaxPayableExcludingReverseChargesIgst = Tp_IGST,
                TaxPayableExcludingReverseChargesCgst = Tp_CGST,
                TaxPayableExcludingReverseChargesSgst = Tp_SGST,
            };
            gstDetails.LessTaxCreditIncludingReverseChargesIgst = gstDetails.TaxPayableIgst > gstDetails.ItcIgst ? gstDetails.ItcIgst : gstDetails.TaxPayableIgst;
            gstDetails.LessTaxCreditIncludingReverseChargesCgst = gstDetails.TaxPayableCgst > gstDetails.ItcCgst ? gstDetails.ItcCgst : gstDetails.TaxPayableCgst;
            gstDetails.LessTaxCreditIncludingReverseChargesSgst = gstDetails.TaxPayableSgst > gstDetails.ItcSgst ? gstDetails.ItcSgst : gstDetails.TaxPayableSgst;

            // Equal IGST payable and credit takes this branch, so no IGST surplus is spread.
            // Example: payable IGST 100, CGST 50, SGST 50 with credit IGST 40, CGST 80, SGST 70.
            // That leaves IGST 60 due and spare credit CGST 30 and SGST 20. CGST credit pays 30,
            // then SGST credit pays 20, so NetTp_Igst is 10 and nothing is carried forward.
            if (gstDetails.TaxPayableIgst >= gstDetails.ItcIgst)
            {
                gstDetails.GTpIgst = gstDetails.TaxPayableIgst - gstDetails.ItcIgst;
                // Each of these is payable minus own credit, floored at 0. CGST and SGST credit
                // are never used for each other.
                gstDetails.GTpCgst = gstDetails.ItcCgst - gstDetails.TaxPayableCgst > 0 ? 0 : gstDetails.TaxPayableCgst - gstDetails.ItcCgst;
                gstDetails.GTpSgst = gstDetails.ItcSgst - gstDetails.TaxPayableSgst > 0 ? 0 : gstDetails.TaxPayableSgst - gstDetails.ItcSgst;
                gstDetails.ItcRemainingIgst = gstDetails.ItcIgst - gstDetails.TaxPayableIgst > 0 ? gstDetails.ItcIgst - gstDetails.TaxPayableIgst : 0;
                gstDetails.ItcRemainingCgst = gstDetails.ItcCgst - gstDetails.TaxPayableCgst > 0 ? gstDetails.ItcCgst - gstDetails.TaxPayableCgst : 0;
                gstDetails.ItcRemainingSgst = gstDetails.ItcSgst - gstDetails.TaxPayableSgst > 0 ? gstDetails.ItcSgst - gstDetails.TaxPayableSgst : 0;

                if (gstDetails.GTpIgst > 0)
                {
                    if (gstDetails.ItcRemainingCgst > 0)
                    {
                        gstDetails.CrCgst_Igst = gstDetails.GTpIgst -
                            gstDetails.ItcRemainingCgst > 0 ? gstDetails.ItcRemainingCgst : gstDetails.GTpIgst;
                        // CGST credit used against IGST counts on both sides. The SGST cross entry
                        // stays 0 because CGST credit cannot pay SGST.
                        gstDetails.CrCgst_Cgst = gstDetails.CrCgst_Igst;
                        gstDetails.CrCgst_Sgst = 0;
                    }
                    // Reached only when IGST is still due after the CGST credit. SGST credit
                    // covers at most what remains.
                    if ((gstDetails.GTpIgst - gstDetails.CrCgst_Igst) > 0 && gstDetails.ItcRemainingSgst > 0)
                    {
                        gstDetails.CrSgst_Igst = gstDetails.GTpIgst - gstDetails.CrCgst_Igst
                            - gstDetails.ItcRemainingSgst > 0 ? gstDetails.ItcRemainingSgst : gstDetails.GTpIgst - gstDetails.ItcRemainingCgst;
                        gstDetails.CrSgst_Sgst = gstDetails.CrSgst_Igst;
                        gstDetails.CrSgst_Cgst = 0;
                    }
                }
                gstDetails.NetTp_Igst = gstDetails.GTpIgst - gstDetails.CrCgst_Igst - gstDetails.CrSgst_Igst;
                gstDetails.NetTp_Cgst = gstDetails.GTpCgst;
                gstDetails.NetTp_Sgst = gstDetails.GTpSgst;
                gstDetails.ItcCF_Igst = 0;
                gstDetails.ItcCF_Cgst = gstDetails.ItcRemainingCgst - gstDetails.CrCgst_Igst;
                gstDetails.ItcCF_Sgst = gstDetails.ItcRemainingSgst - gstDetails.CrSgst_Igst;
            }
            else
            {
                // In this branch IGST credit exceeds IGST payable, so this is always 0.
                gstDetails.GTpIgst = gstDetails.ItcIgst - gstDetails.TaxPayableIgst > 0 ? 0 : gstDetails.TaxPayableIgst - gstDetails.ItcIgst;
                // The IGST surplus first goes toward whichever of CGST or SGST has the smaller own
                // credit, by up to the gap between the two credits. It is capped by the surplus
                // and by that tax's payable, which evens out what each still needs. The other of
                // the two pair gets 0 here.
                decimal minUsedCgst = Math.Min(Math.Min(gstDetails.ItcCgst < gstDetails.ItcSgst ? gstDetails.ItcSgst - gstDetails.ItcCgst : 0, gstDetails.ItcIgst - gstDetails.TaxPayableIgst), gstDetails.TaxPayableCgst);
                decimal minUsedSgst = Math.Min(Math.Min(gstDetails.ItcSgst < gstDetails.ItcCgst ? gstDetails.ItcCgst - gstDetails.ItcSgst : 0, gstDetails.ItcIgst - gstDetails.TaxPayableIgst), gstDetails.TaxPayableSgst);
                // The rest of the surplus is split in halves, each capped by what is still
                // payable, so odd amounts give .5 values. Example: payable IGST 100, CGST 80, SGST
                // 80 with credit IGST 200, CGST 20, SGST 40. The surplus is 100. CGST first gets
                // 20 to even out, then each side gets 40. IGST therefore pays 60 of CGST and 40 of
                // SGST, and own credit covers the remaining 20 and 40.
                decimal CgstReq = Math.Min((gstDetails.ItcIgst - gstDetails.TaxPayableIgst - minUsedCgst - minUsedSgst) / 2, gstDetails.TaxPayableCgst - minUsedCgst);
                decimal SgstReq = Math.Min((gstDetails.ItcIgst - gstDetails.TaxPayableIgst - minUsedCgst - minUsedSgst) / 2, gstDetails.TaxPayableSgst - minUsedSgst);
                // When one side hit its cap above, the surplus left over goes to the other side,
                // again capped by what it still owes. If no surplus is left, this is 0.
                decimal minUsedCgst2 = (gstDetails.ItcIgst - gstDetails.TaxPayableIgst - (minUsedCgst + minUsedSgst + CgstReq + SgstReq)) > 0 ? gstDetails.TaxPayableCgst - minUsedCgst - CgstReq > 0 ? Math.Min(gstDetails.ItcIgst - gstDetails.TaxPayableIgst - (minUsedCgst + minUsedSgst + CgstReq + SgstReq), gstDetails.TaxPayableCgst - minUsedCgst -
                    CgstReq) : 0 : 0;
                decimal minUsedSgst2 = (gstDetails.ItcIgst - gstDetails.TaxPayableIgst - (minUsedCgst + minUsedSgst + CgstReq + SgstReq)) > 0 ? gstDetails.TaxPayableSgst - minUsedSgst - SgstReq > 0 ? Math.Min(gstDetails.ItcIgst - gstDetails.TaxPayableIgst - (minUsedCgst + minUsedSgst + CgstReq + SgstReq), gstDetails.TaxPayableSgst - minUsedSgst -
                    SgstReq) : 0 : 0;
                var cgstUtilized = minUsedCgst + CgstReq + minUsedCgst2;
                var sgstUtilized = minUsedSgst + SgstReq + minUsedSgst2;
                var CrCgst = minUsedCgst + CgstReq + minUsedCgst2;
                var CrSgst = minUsedSgst + SgstReq + minUsedSgst2;
                gstDetails.LessTaxCreditIncludingReverseChargesIgst = gstDetails.TaxPayableIgst > gstDetails.ItcIgst ? gstDetails.ItcIgst : gstDetails.TaxPayableIgst;
                // This is the own CGST credit used after the IGST share: the smaller of the credit
                // and the payable still open. It is 0 when the IGST share already covers the whole
                // payable, because the share never exceeds the payable.
                gstDetails.LessTaxCreditIncludingReverseChargesCgst = gstDetails.TaxPayableCgst > cgstUtilized ? gstDetails.TaxPayableCgst > cgstUtilized + gstDetails.ItcCgst ? gstDetails.ItcCgst : gstDetails.TaxPayableCgst - cgstUtilized : cgstUtilized - gstDetails.TaxPayableCgst;
                gstDetails.LessTaxCreditIncludingReverseChargesSgst = gstDetails.TaxPayableSgst > sgstUtilized ? gstDetails.TaxPayableSgst > sgstUtilized + gstDetails.ItcSgst ? gstDetails.ItcSgst : gstDetails.TaxPayableSgst - sgstUtilized : sgstUtilized - gstDetails.TaxPayableSgst;
                gstDetails.ItcRemainingIgst = gstDetails.ItcIgst - gstDetails.TaxPayableIgst > 0 ? (gstDetails.ItcIgst - gstDetails.TaxPayableIgst) : gstDetails.TaxPayableIgst - gstDetails.ItcIgst;
                gstDetails.ItcRemainingCgst = gstDetails.ItcCgst - gstDetails.TaxPayableCgst > 0 ? gstDetails.ItcCgst + cgstUtilized - gstDetails.TaxPayableCgst : 0;

                gstDetails.ItcRemainingSgst = gstDetails.ItcSgst - gstDetails.TaxPayableSgst > 0 ? gstDetails.ItcSgst + sgstUtilized - gstDetails.TaxPayableSgst : 0;

                // Despite the name, this is own credit applied to the tax, not credit carried
                // forward. The carried-forward part is ItcCfCgst2 below.
                itcCfCgst = Math.Min(gstDetails.TaxPayableCgst - cgstUtilized, gstDetails.ItcCgst);
                itcCfSgst = Math.Min(gstDetails.TaxPayableSgst - sgstUtilized, gstDetails.ItcSgst);

                var cfCgst = gstDetails.TaxPayableCgst - CrCgst - itcCfCgst;
                var cfSgst = gstDetails.TaxPayableSgst - CrSgst - itcCfSgst;

                var ItcCfCgst2 = gstDetails.ItcCgst - itcCfCgst;
                var ItcCfSgst2 = gstDetails.ItcSgst - itcCfSgst;

                gstDetails.GTpCgst = gstDetails.TaxPayableCgst > gstDetails.LessTaxCreditIncludingReverseChargesCgst ? gstDetails.TaxPayableCgst - gstDetails.LessTaxCreditIncludingReverseChargesCgst : 0;
                gstDetails.GTpSgst = gstDetails.TaxPayableSgst > gstDetails.LessTaxCreditIncludingReverseChargesSgst ? gstDetails.TaxPayableSgst - gstDetails.LessTaxCreditIncludingReverseChargesSgst : 0;
                gstDetails.CrIgstCgst_Igst = CrCgst;
                gstDetails.CrIgstCgst_Cgst = CrCgst;
                gstDetails.CrIgstSgst_Igst = CrSgst;
                gstDetails.CrIgstSgst_Sgst = CrSgst;
                gstDetails.NetTp_Igst = 0;
                gstDetails.NetTp_Cgst = cfCgst > 0 ? cfCgst : 0;
                gstDetails.NetTp_Sgst = cfSgst > 0 ? cfSgst : 0;
                // IGST credit carried forward is the surplus minus what went to CGST and SGST,
                // floored at 0.
                gstDetails.ItcCF_Igst = gstDetails.ItcRemainingIgst - CrCgst - CrSgst > 0 ? gstDetails.ItcRemainingIgst - CrCgst - CrSgst : 0;
                gstDetails.ItcCF_Cgst = ItcCfCgst2 > 0 ? ItcCfCgst2 : 0;
                gstDetails.ItcCF_Sgst = ItcCfSgst2 > 0 ? ItcCfSgst2 : 0;
            }
            return gstDetails;
        }

        #endregion
    }
}
