// Stand-in for the engine's in-app purchasing module (namespace UnityEngine.Purchasing): the store's product list.
// There is no store behind it, so the list is empty.
namespace UnityEngine.Purchasing
{
    /// <summary>A product that the store sells.</summary>
    public class Product
    {
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}
