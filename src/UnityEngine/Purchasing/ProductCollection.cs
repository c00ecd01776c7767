/*
 * Wraps the Product array all, which starts empty rather than null.
 */
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        public Product[] all = new Product[0];

        public ProductCollection()
        {
        }
    }
}
