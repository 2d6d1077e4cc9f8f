/*
 * Contract for the payment service: RetryToBuy tries the last purchase again.
 */
namespace TorreDor
{
    public interface IPaymentService
    {
        void RetryToBuy();
    }
}
