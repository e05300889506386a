using System.Threading.Tasks;

namespace ComanderoMovil.Interface
{
    /// <summary>
    /// Opens the bank terminal's card-payment app; the device's head hands it in.
    /// </summary>
    public interface IPayment
    {
        Task Launch();
    }
}
