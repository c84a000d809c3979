/*
 * Holds a fixed table of categories and products and maps a device's reported category and product
 * ID to its specific type, firmware base type, category type and descriptions. The constructor
 * fills both lists. Analysis writes its findings to the public result properties, taking the first
 * matching row and then applying a build-number override for category 1, product 7. Get_productID
 * does the reverse lookup from a specific type. Each Analysis call overwrites the type results of
 * the previous one.
 */
using RALVAVIK.Lib.Comm;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Devices
{
    public class TJ_products
    {
        // *****************************
        // --- device category
        // *****************************
        public enum C_types
        {
            Thermostat,
            B3x,
            B3x_FCU,
            B10_device,
            B12_device,
            /// <summary>
            /// Category type Analysis leaves in place when no product row matches.
            /// </summary>
            unknown
        }

        // *****************************
        // --- generic protocol type
        // *****************************
        public enum G_type
        {
            /// <summary>
            /// modbus is the protocol tag the device classes in this library set in their
            /// constructors.
            /// </summary>
            modbus,
            LC001,
        }

        // *****************************
        // --- specific product type
        // *****************************
        public enum S_types
        {
            /// <summary>
            /// Specific types name individual models, and several share one base type in the table;
            /// DL_B31K through DL_B31P all map to base DL_B33C.
            /// </summary>
            DL_B32C,
            DL_B33C,
            DL_B33D,
            DL_B31A,
            DL_B31K,
            DL_B31L,
            DL_B31M,
            DL_B31N,
            DL_B31O,
            DL_B31P,
            DL_B31Q,
            DL_TCx,
            DL_TA,
            DL_TA2,
            DL_B10C,
            DL_B10CE,
            DL_B10_ROC8,
            DL_B10_RM2D,
            DL_B10_RM5D,
            DL_B10_RM54,
            DL_B12C,
            DL_B12_ROC8,
            DL_B12_RM2D,
            DL_B12_RM5D,
            DL_B12_RM54,
            DL_MG,
            DL_G20xx_M,
            /// <summary>
            /// Starting value Analysis gives both type results; it stays when no row matches.
            /// </summary>
            unknown,
        }

        // *****************************
        // --- product information categories and products
        // *****************************
        /// <summary>
        /// product list
        /// </summary>
        private readonly List<Product> products = new List<Product>();

        /// <summary>
        /// category list
        /// </summary>
        private readonly List<Category> categories = new List<Category>();

        /// <summary>
        /// product defined by category and product type
        /// </summary>
        private class Product
        {
            // *****************************
            // --- properties
            // *****************************
            public int Category { get; set; }
            /// <summary>
            /// ID is unique only together with Category, and even then the table repeats category 1
            /// ID 7 and category 2 ID 1.
            /// </summary>
            public int ID { get; set; }
            public string Desc { get; set; }
            public S_types SpecificType { get; set; }
            public S_types BaseType { get; set; }
            public C_types CategoryType { get; set; }

            // *****************************
            // --- constructor
            // *****************************
            public Product(int category, int id, string desc, S_types sType, S_types baseType, C_types catType)
            {
                Category = category;
                ID = id;
                Desc = desc;
                SpecificType = sType;
                BaseType = baseType;
                CategoryType = catType;
            }
        }

        /// <summary>
        /// product category definition
        /// </summary>
        private class Category
        {
            public int ID { get; set; }
            public string Desc { get; set; }

            // *****************************
            // --- constructor
            // *****************************
            public Category(int id, string desc)
            {
                ID = id;
                Desc = desc;
            }
        }

        // *****************************
        // --- Analysis result
        // *****************************
        public S_types SpecificTYpe { get; set; }       // specific type for individual model
        public S_types BaseType { get; set; }           // base type for firmware purpose
        public C_types CategoryType { get; set; }       // product type

        public int ProductID { get; set; }
        public string ProductDesc { get; set; }          // product description
        public int CategoryID { get; set; }
        public string CategoryDesc { get; set; }         // category description

        // *****************************
        // --- constructor
        // *****************************
        public TJ_products()
        {
            // *****************************
            // --- add categoris
            // *****************************
            categories.Add(new Category(1, "Thermostat"));
            // Only category IDs 1 and 2 resolve to a description; any other ID leaves CategoryDesc
            // unchanged.
            categories.Add(new Category(2, "B10_System"));

            // *****************************
            // --- add thermostat devices
            // *****************************
            products.Add(new Product(1, 1, "Touch thermostat", S_types.DL_TCx, S_types.DL_TCx, C_types.Thermostat));
            // The B31A row keeps its own specific type but takes DL_B32C as base type and B3x_FCU
            // as category type.
            products.Add(new Product(1, 3, "DORLABEX-B31A", S_types.DL_B31A, S_types.DL_B32C, C_types.B3x_FCU));
            products.Add(new Product(1, 4, "DORLABEX-B32C", S_types.DL_B32C, S_types.DL_B32C, C_types.B3x));
            products.Add(new Product(1, 5, "DORLABEX-B33C", S_types.DL_B33C, S_types.DL_B33C, C_types.B3x));
            products.Add(new Product(1, 6, "DORLABEX-B31K", S_types.DL_B31K, S_types.DL_B33C, C_types.B3x_FCU));
            products.Add(new Product(1, 7, "DORLABEX-B31L", S_types.DL_B31L, S_types.DL_B33C, C_types.B3x_FCU));
            // Shares ID 7 with the B31L row above. The first-match loop in Analysis would pick
            // B31L, so the build-number override decides between the two.
            products.Add(new Product(1, 7, "LCD thermostat", S_types.DL_TA, S_types.DL_TA, C_types.Thermostat));
            products.Add(new Product(1, 8, "DORLABEX-B31M", S_types.DL_B31M, S_types.DL_B33C, C_types.B3x_FCU));
            products.Add(new Product(1, 11, "DORLABEX-B31N", S_types.DL_B31N, S_types.DL_B33C, C_types.B3x_FCU));
            products.Add(new Product(1, 12, "DORLABEX-B31O", S_types.DL_B31O, S_types.DL_B33C, C_types.B3x_FCU));
            products.Add(new Product(1, 13, "DORLABEX-B31P", S_types.DL_B31P, S_types.DL_B33C, C_types.B3x_FCU));
            products.Add(new Product(1, 14, "DORLABEX-B31Q", S_types.DL_B31Q, S_types.DL_B32C, C_types.B3x));
            // DL_TA also appears under ID 7, and Get_productID returns the first row, so
            // Get_productID(DL_TA) gives 7, not 15.
            products.Add(new Product(1, 15, "TA thermostat", S_types.DL_TA, S_types.DL_TA, C_types.Thermostat));
            products.Add(new Product(1, 16, "TA2 thermostat", S_types.DL_TA2, S_types.DL_TA2, C_types.Thermostat));

            // *****************************
            // --- add B10 devices
            // *****************************
            products.Add(new Product(2, 1, "DORLABEX-B10C", S_types.DL_B10C, S_types.DL_B10C, C_types.B10_device));
            // Shares category 2, ID 1 with B10C. Analysis stops at the first match, so it reports
            // DL_B10C for this pair and never DL_B10CE. Get_productID(DL_B10CE) still returns 1 in
            // category 2.
            products.Add(new Product(2, 1, "DORLABEX-B10CE", S_types.DL_B10CE, S_types.DL_B10C, C_types.B10_device));
            products.Add(new Product(2, 6, "DORLABEX-B10-ROC8", S_types.DL_B10_ROC8, S_types.DL_B10_ROC8, C_types.B10_device));
            products.Add(new Product(2, 7, "DORLABEX-B10-RM2D", S_types.DL_B10_RM2D, S_types.DL_B10_RM2D, C_types.B10_device));
            products.Add(new Product(2, 8, "DORLABEX-G20xx_M", S_types.DL_G20xx_M, S_types.DL_G20xx_M, C_types.B10_device));
            products.Add(new Product(2, 9, "DORLABEX-B10-RM5D", S_types.DL_B10_RM5D, S_types.DL_B10_RM5D, C_types.B10_device));
            products.Add(new Product(2, 11, "DORLABEX-B10-RM54", S_types.DL_B10_RM54, S_types.DL_B10_RM54, C_types.B10_device));
            products.Add(new Product(2, 12, "DORLABEX-B12C", S_types.DL_B12C, S_types.DL_B12C, C_types.B12_device));
            products.Add(new Product(2, 13, "DORLABEX-B12-ROC8", S_types.DL_B12_ROC8, S_types.DL_B12_ROC8, C_types.B12_device));
            products.Add(new Product(2, 14, "DORLABEX-B12-RM2D", S_types.DL_B12_RM2D, S_types.DL_B12_RM2D, C_types.B12_device));
            products.Add(new Product(2, 15, "DORLABEX-B12-RM5D", S_types.DL_B12_RM5D, S_types.DL_B12_RM5D, C_types.B12_device));
            products.Add(new Product(2, 16, "DORLABEX-B12-RM54", S_types.DL_B12_RM54, S_types.DL_B12_RM54, C_types.B12_device));
        }

        /// <summary>
        /// check product ID and product category, then fill the device types
        /// </summary>
        /// <param name="category"></param>
        /// <param name="productID"></param>
        /// <param name="softwareVersion"></param>
        /// <param name="buildNo"></param>
        public void Analysis(int category, int productID, int softwareVersion, int buildNo)
        {
            CategoryID = category;
            ProductID = productID;
            // The types are reset so that an unmatched pair reports unknown. ProductDesc and
            // CategoryDesc are written only on a match.
            SpecificTYpe = S_types.unknown;
            BaseType = S_types.unknown;
            CategoryType = C_types.unknown;

            for (int i = 0; i < products.Count; i++)
            {
                // Both category and ID must match, and the first matching row in insertion order
                // wins.
                if ((products[i].ID == productID) && (products[i].Category == category))
                {
                    SpecificTYpe = products[i].SpecificType;
                    BaseType = products[i].BaseType;
                    CategoryType = products[i].CategoryType;
                    ProductDesc = products[i].Desc;
                    break;
                }
            }

            // The category lookup does not depend on the product match, so a known category with
            // an unknown product still gets its description.
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].ID == category)
                {
                    CategoryDesc = categories[i].Desc;
                    break;
                }
            }

            // For this pair the table loop has already chosen the B31L row, and this block
            // overwrites every result, so the table row alone never decides. Build 51 gives
            // DL_B31L; any other build, e.g. 50, gives DL_TA as "LCD thermostat".
            if ((category == 1) && (productID == 7))
            {
                // this product was produced in several phases
                // some are DL_B31L, some are LCD_thermostat

                if (buildNo == 51)
                {
                    // Build 51 gets the B31L values the first table row gives.
                    SpecificTYpe = S_types.DL_B31L;
                    BaseType = S_types.DL_B33C;
                    CategoryType = C_types.B3x_FCU;
                    ProductDesc = "DORLABEX-B31L";
                    CategoryDesc = "Thermostat";
                }
                else
                {
                    // These values match the LCD thermostat table row. CategoryDesc is set
                    // directly because it is "Thermostat" for category 1 either way.
                    SpecificTYpe = S_types.DL_TA;
                    BaseType = S_types.DL_TA;
                    CategoryType = C_types.Thermostat;
                    ProductDesc = "LCD thermostat";
                    CategoryDesc = "Thermostat";

                }
            }
        }

        /// <summary>
        /// get product ID base on S-type
        /// </summary>
        public int Get_productID(S_types sType, out int category)
        {
            // Both outputs stay 0 when no row has this type. No row uses ID 0, so 0 means not
            // found; DL_MG or DL_B33D give 0.
            category = 0;
            int id = 0;

            for (int i = 0; i < products.Count; i++)
            {
                // The first row with this specific type wins, so a type listed twice returns its
                // earlier ID.
                if (products[i].SpecificType == sType)
                {
                    id = products[i].ID;
                    category = products[i].Category;
                    break;
                }
            }
            return id;
        }
    }
}
