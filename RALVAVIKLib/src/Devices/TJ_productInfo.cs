/*
 * Read-only view of a product: the constructor runs TJ_products.Analysis once on the four numbers,
 * and each property then just returns the matching field of that analysed instance.
 * softwareVersion and buildNo are only passed to Analysis; no property here returns them.
 */
namespace RALVAVIK.Lib.Devices
{
    public class TJ_productInfo
    {

        readonly TJ_products p = new TJ_products();
        public TJ_productInfo(int category, int productID, int softwareVersion, int buildNo)
        {
            p.Analysis(category, productID, softwareVersion, buildNo);
        }

        public TJ_products.S_types SpecificTYpe
        {
            get { return p.SpecificTYpe; }
        }

        public TJ_products.S_types BaseType
        {
            get { return p.BaseType; }
        }

        public TJ_products.C_types CategoryType
        {
            get { return p.CategoryType; }
        }

        public int ProductID
        {
            get { return p.ProductID; }
        }

        public string ProductDesc
        {
            get { return p.ProductDesc; }
        }

        public int CategoryID
        {
            get { return p.CategoryID; }
        }

        public string CategoryDesc
        {
            get { return p.CategoryDesc; }
        }
    }
}
