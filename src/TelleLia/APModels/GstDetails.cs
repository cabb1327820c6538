/*
 * Holds decimal tax amounts as plain settable properties with no logic, each starting at 0 until
 * set. Most figures come as a set of three named by the suffixes Igst, Cgst and Sgst. The cess
 * figures stand alone, and the CrIgstCgst and CrIgstSgst pairs hold only the two heads their names
 * give.
 */
namespace APModels.ResultModel
{
    public class GstDetails
    {
        /// <summary>
        /// decimal keeps base-ten amounts exact, so sums of these values do not pick up binary
        /// rounding.
        /// </summary>
        public decimal TaxPayableIgst { get; set; }
        public decimal TaxPayableCgst { get; set; }
        public decimal TaxPayableSgst { get; set; }
        public decimal ItcIgst { get; set; }
        public decimal ItcCgst { get; set; }
        public decimal ItcSgst { get; set; }
        public decimal CessTP { get; set; }
        public decimal CessITC { get; set; }
        public decimal CessRevChar { get; set; }
        public decimal FinalCessTP { get; set; }
        public decimal ReverseChargesIgst { get; set; }
        public decimal ReverseChargesCgst { get; set; }
        public decimal ReverseChargesSgst { get; set; }
        public decimal TaxPayableExcludingReverseChargesIgst { get; set; }
        public decimal TaxPayableExcludingReverseChargesCgst { get; set; }
        public decimal TaxPayableExcludingReverseChargesSgst { get; set; }
        public decimal LessTaxCreditIncludingReverseChargesIgst { get; set; }
        public decimal LessTaxCreditIncludingReverseChargesCgst { get; set; }
        public decimal LessTaxCreditIncludingReverseChargesSgst { get; set; }
        public decimal GTpIgst { get; set; }
        public decimal GTpCgst { get; set; }
        public decimal GTpSgst { get; set; }
        public decimal ItcRemainingIgst { get; set; }
        public decimal ItcRemainingCgst { get; set; }
        public decimal ItcRemainingSgst { get; set; }
        public decimal CrCgst_Igst { get; set; }
        public decimal CrCgst_Cgst { get; set; }
        public decimal CrCgst_Sgst { get; set; }
        public decimal CrSgst_Igst { get; set; }
        public decimal CrSgst_Cgst { get; set; }
        public decimal CrSgst_Sgst { get; set; }
        public decimal CrIgstCgst_Igst { get; set; }
        public decimal CrIgstCgst_Cgst { get; set; }
        public decimal CrIgstSgst_Igst { get; set; }
        public decimal CrIgstSgst_Sgst { get; set; }
        public decimal NetTp_Igst { get; set; }
        public decimal NetTp_Cgst { get; set; }
        public decimal NetTp_Sgst { get; set; }
        public decimal ItcCF_Igst { get; set; }
        public decimal ItcCF_Cgst { get; set; }
        public decimal ItcCF_Sgst { get; set; }
    }
}
