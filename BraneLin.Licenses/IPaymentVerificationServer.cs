/*
 * Internal contract with two asynchronous operations, a warmup and a verification, neither
 * returning a value.
 */
namespace BraneLin.Licenses
{
    using System.Threading.Tasks;

    internal interface IPaymentVerificationServer
    {
        Task Warmup();
        Task Verify();
    }
}
