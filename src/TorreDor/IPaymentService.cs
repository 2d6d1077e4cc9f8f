
namespace TorreDor
{
    public interface IPaymentService
    {
    }
}
