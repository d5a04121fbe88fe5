/*
 * Plain data carrier for a store receipt: signed data, signature, product and transaction ids,
 * license name, installation id and test flag.
 */
namespace BraneLin.Licenses.Dto
{
    public class VerifyReceiptDto
    {
        public string SignedData { get; set; }
        public string Signature { get; set; }
        public string ProductId { get; set; }
        public string TransactionId { get; set; }
        public string LicenseName { get; set; }
        public string InstallationId { get; set; }
        public bool IsTest { get; set; }
    }
}
