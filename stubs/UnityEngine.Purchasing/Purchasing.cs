// Stand-in for Unity IAP (UnityEngine.Purchasing): the Product and PurchaseFailureReason types that src lacks
// (Definition and ProductCollection are in src/UnityEngine/Purchasing).
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A store product; only held in ProductCollection.all.
    /// </summary>
    public class Product
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined = 5,
    }
}
