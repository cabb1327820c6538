// Stand-in for EPPlus 5+ (OfficeOpenXml), whose licence NuGet does not serve here: reads a workbook
// through ClosedXML with the members that TelleLia calls.
using System;
using System.IO;
using ClosedXML.Excel;

namespace OfficeOpenXml
{
    public enum LicenseContext { NonCommercial, Commercial }

    public class ExcelPackage : IDisposable
    {
        /// <summary>
        /// This stub never reads the property. EPPlus 5 and later throw a LicenseException when a
        /// package is used while it is unset, which cannot happen here.
        /// </summary>
        public static LicenseContext? LicenseContext { get; set; }

        private readonly XLWorkbook _workbook;

        public ExcelPackage(Stream stream)
        {
            if (stream.CanSeek) stream.Position = 0;
            _workbook = new XLWorkbook(stream);
            Workbook = new ExcelWorkbook(_workbook);
        }

        public ExcelWorkbook Workbook { get; }

        public void Dispose() => _workbook.Dispose();
    }

    public class ExcelWorkbook
    {
        private readonly XLWorkbook _workbook;
        internal ExcelWorkbook(XLWorkbook workbook) => _workbook = workbook;
        public ExcelWorksheets Worksheets => new ExcelWorksheets(_workbook);
    }

    public class ExcelWorksheets
    {
        private readonly XLWorkbook _workbook;
        internal ExcelWorksheets(XLWorkbook workbook) => _workbook = workbook;
        /// <summary>Zero-based, as in EPPlus 5.</summary>
        public ExcelWorksheet this[int index] => new ExcelWorksheet(_workbook.Worksheet(index + 1));
    }

    public class ExcelWorksheet
    {
        private readonly IXLWorksheet _sheet;
        internal ExcelWorksheet(IXLWorksheet sheet) => _sheet = sheet;

        /// <summary>The used range; null on an empty sheet.</summary>
        public ExcelAddressBase Dimension => _sheet.RangeUsed() is IXLRange used ? new ExcelAddressBase(used.RowCount()) : null;

        public ExcelRange Cells => new ExcelRange(_sheet);
    }

    public class ExcelAddressBase
    {
        internal ExcelAddressBase(int rows) => Rows = rows;
        public int Rows { get; }
    }

    public class ExcelRange
    {
        private readonly IXLWorksheet _sheet;
        internal ExcelRange(IXLWorksheet sheet) => _sheet = sheet;
        public ExcelCell this[int row, int column] => new ExcelCell(_sheet.Cell(row, column));
    }

    public class ExcelCell
    {
        private readonly IXLCell _cell;
        internal ExcelCell(IXLCell cell) => _cell = cell;
        /// <summary>The cell's value as it is shown.</summary>
        public string Text => _cell.GetFormattedString();
    }
}
