/*
 * Request body uploading store purchase receipts, tagged with the store they came from.
 */
using PrideTia.Licenses.Types;

namespace PrideTia.Licenses.Dto;

public class PurchasesDto
{
    public StoreType StoreType { get; set; }

    public List<string> StoreReceipts { get; set; }
}
