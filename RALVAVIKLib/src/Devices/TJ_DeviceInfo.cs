/*
 * Decodes a device identification frame, given as a Modbus frame or as hex text, into product
 * identity, COM port settings, Modbus addresses and a firmware string. Both filling constructors
 * store the frame and then call Init_2, which builds the product info and COM objects from fixed
 * byte positions. Most properties read those objects or the frame directly. The parameterless
 * constructor skips Init_2 and leaves them null, so properties that use them need one of the other
 * constructors. Info combines the results into a one-line summary.
 */
using System;
using System.Linq;
using System.Text;

using RALVAVIK.Lib.Comm;
using RALVAVIK.Lib.Comm.Modbus;

namespace RALVAVIK.Lib.Devices
{
    /// <summary>
    /// this is a combination of productInfo (stored in EEPROM) and operational status
    /// </summary>
    public class TJ_DeviceInfo
    {
        /// <summary>
        /// deviceInfo from EEPROM, contents fixed for a device
        /// </summary>
        private TJ_productInfo _productInfo;

        /// <summary>
        /// dataframe from modbus
        /// </summary>
        private readonly Modbus_dataFrame _df = new Modbus_dataFrame();

        /// <summary>
        /// extended descp list at the end of EEPROM_1
        /// </summary>
        public string ExtDesc { get; set; } = string.Empty;

        // *****************************
        // *****************************
        private ClsComByte _com0;
        /// <summary>
        /// Created only for base types DL_B32C and DL_B33C; for every other type it stays null.
        /// </summary>
        private ClsComByte _com1;

        // *****************************
        // --- results
        // *****************************
        public bool DeviceUnknown
        {
            get
            {
                // Goes through SpecificTYpe, so it needs filled product info.
                return (SpecificTYpe == TJ_products.S_types.unknown);
            }
        }

        /// <summary>
        /// modbus_no for 485-0
        /// </summary>
        public byte Modbus_no
        {
            get
            {
                return _df.Modbus_deviceNo();
            }
        }

        /// <summary>
        /// modbus_no for room temperature sensor
        /// </summary>
        public byte TD_modbus_no
        {
            get
            {
                // Byte 14 of the stored frame.
                return _df.DataFrame.Frame[14];
            }
        }

        /// <summary>
        /// FCU modbus no for FCU type
        /// </summary>
        public byte FCU_modbus_no
        {
            get 
            {
                // Byte 12 of the stored frame.
                return _df.Frame[12];
            }
        }

        public ClsComByte COM0
        {
            get
            {
                return _com0;
            }
        }

        public ClsComByte COM1
        {
            get
            {
                return _com1;
            }
        }

        // *****************************
        // --- constructor
        // *****************************
        public TJ_DeviceInfo(string xHexSpaceString)
        {
            string[] ss = new string[] { "," };
            // Text before the first comma is the main frame, and the text after it, if any, is an
            // extended-descriptor frame. Any parts past the second are ignored.
            string[] ps = xHexSpaceString.Split(ss, StringSplitOptions.None);

            _df.DataFrame.HexSpaceString = ps[0];

            // An upper bound above 0 means the split produced at least two parts.
            if (ps.GetUpperBound(0) > 0)
            {
                // The extended part is parsed into a 256-byte frame before Set_extDesc pulls its
                // text out.
                ClsDataFrame fr2 = new ClsDataFrame(256)
                {
                    HexSpaceString = ps[1],
                };
                Set_extDesc(fr2);
            }

            Init_2();
        }

        // *****************************
        // --- constructor
        // *****************************
        public TJ_DeviceInfo(Modbus_dataFrame xModbus_frame)
        {
            // Replaces the default frame with the caller's object, so later reads see that
            // object's bytes.
            _df = xModbus_frame;
            Init_2();
        }

        // *****************************
        // --- constructor
        // *****************************
        public TJ_DeviceInfo()
        {
        }

        // *****************************
        // --- specific product type
        // *****************************
        public TJ_products.S_types SpecificTYpe
        {
            get
            {
                return _productInfo.SpecificTYpe;
            }
        }

        /// <summary>
        /// base type for firmware selection
        /// </summary>
        public TJ_products.S_types BaseType
        {
            get
            {
                return _productInfo.BaseType;
            }
        }

        /// <summary>
        /// product type 
        /// </summary>
        public TJ_products.C_types CategoryType
        {
            get 
            {
                return _productInfo.CategoryType;
            }
        }

        /// <summary>
        /// product ID
        /// </summary>
        public int ProductID
        {
            get
            {
                return _productInfo.ProductID;
            }
        }

        /// <summary>
        /// product description
        /// </summary>
        public string ProductDesc
        {
            get
            {
                return _productInfo.ProductDesc;
            }
        }

        /// <summary>
        /// product category
        /// </summary>
        public int CategoryID
        {
            get
            {
                return _productInfo.CategoryID;
            }
        }

        /// <summary>
        /// Cateogry description
        /// </summary>
        public string CategoryDesc
        {
            get
            {
                return _productInfo.CategoryDesc;
            }
        }

        /// <summary>
        /// get firmware version
        /// </summary>
        public string Firmware
        {
            get 
            {
                // Major and minor come from bytes 5 and 6, and the build from bytes 33–34 read
                // high byte first. Bytes 2, 1, 0x01, 0x2C give "V2.1.300".
                return "V" + _df.DataFrame.Frame[5].ToString() + "."
                    + _df.DataFrame.Frame[6].ToString() + "."
                    + (_df.DataFrame.Frame[33] * 256 + _df.DataFrame.Frame[34]).ToString();
            }
        }

        public string Info
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(ProductDesc);
                // For an unknown type only the product description is returned; COM, address and
                // firmware details are added only for recognised products.
                if (SpecificTYpe != TJ_products.S_types.unknown)
                {
                    sb.Append(string.Format(", {0}", BaseType));
                    sb.Append("  || COM0: " + _com0.ComPortInfo_shortForm + ",");
                    sb.Append(string.Format(" #{0}", Modbus_no));

                    // COM1 is read only for these two base types, the same ones for which Init_2
                    // creates _com1, so it is non-null here.
                    if ((BaseType == TJ_products.S_types.DL_B32C)
                        || (BaseType == TJ_products.S_types.DL_B33C))
                    {
                        sb.Append("  || COM1: " + _com1.ComPortInfo_shortForm + ",");
                        sb.Append(string.Format(" TD: #{0}", TD_modbus_no));

                        // An FCU address of 0 is left out of the text.
                        if (FCU_modbus_no != 0) 
                            sb.Append(string.Format(", FCU: #{0}", FCU_modbus_no));
                    }

                    // A descriptor shorter than 3 characters, including the empty default, counts
                    // as absent and the version string is shown. Otherwise it is shown as a .hex
                    // file name.
                    if (ExtDesc.Length < 3)
                        sb.Append(" || firmware: " + Firmware + ",");
                    else
                        sb.Append(" || firmware file: " + ExtDesc + ".hex");
                }
                return sb.ToString();
            }
        }

        // *****************************
        // --- initialization
        // *****************************
        private void Init_2()
        {
            // Bytes 3 and 4 and two 16-bit values, from bytes 5–6 and 33–34, are passed in this
            // order. The same bytes 5–6 and 33–34 also feed Firmware.
            _productInfo = new TJ_productInfo(
                _df.DataFrame.Frame[3],
                _df.DataFrame.Frame[4],
                _df.DataFrame.Frame[5] * 256 + _df.DataFrame.Frame[6],
                _df.DataFrame.Frame[33] * 256 + _df.DataFrame.Frame[34]
                );

            _com0 = new ClsComByte(_df.DataFrame.Frame[10]);

            switch (_productInfo.BaseType)
            {
                case TJ_products.S_types.DL_B32C:
                case TJ_products.S_types.DL_B33C:
                    _com1 = new ClsComByte(_df.DataFrame.Frame[16]);
                    break;
                default:
                    _com1 = null;
                    break;
            }
        }

        /// <summary>
        /// set ext desp at EEPROM position 256 ~ end
        /// each descriptor has a terminating 0 at the end
        /// </summary>
        /// <param name="fr"></param>
        public void Set_extDesc(ClsDataFrame fr)
        {
            StringBuilder sb = new StringBuilder();

            // Starts at index 3 and stops at the first zero byte or at the frame end; each byte
            // becomes one char by its value. For bytes 'A', 'B', 0, 'C' after the header, ExtDesc
            // is "AB".
            for (int a = 3; a < fr.Length; a++)
            {
                if (fr.Frame[a] == 0)
                {
                    break;
                }

                sb.Append((char)(fr.Frame[a]));
            }
            ExtDesc = sb.ToString();
        }
    }
}
