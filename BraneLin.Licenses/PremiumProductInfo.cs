/*
 * Holds one settable string price and no behavior; it stays null until assigned.
 */
namespace BraneLin.Licenses;

public class PremiumProductInfo
{
	public string Price { get; set; }
}
