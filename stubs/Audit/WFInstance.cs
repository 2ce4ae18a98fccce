// Stand-in for the approval service's business info (UFIDA.U8.Audit.BusinessInfo.WFInstance), which is not
// available here: a process instance with the voucher and business object behind it. Only what the workflow
// admin uses.
namespace UFIDA.U8.Audit.BusinessInfo
{
    public class WFInstance
    {
        public string Piid { get; set; }
        public string Category { get; set; }
        public string VoucherType { get; set; }
        public string VoucherCode { get; set; }
        public string VoucherId { get; set; }
        public string CTime { get; set; }
        public string OperId { get; set; }
        public string BizObjectId { get; set; }
        public string BizObjectName { get; set; }
        public string BizEventId { get; set; }
    }
}
