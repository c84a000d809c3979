/*
 * Describes one product type and its register counts, and Info renders them as text.
 */
using System;
using System.Text;

using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices.B12
{
    public class Cls_deviceInfo
    {
        public string ProductCode { get; set; }
        public string ProductDesc { get; set; }
        /// <summary>
        /// B12VM.Generate_config_vCode puts ProductType in the high byte of each device's first
        /// configuration word.
        /// </summary>
        public int ProductType { get; set; }
        /// <summary>
        /// AddrMap.Add_device turns R_size into bit operands from 32, Q_size into bit operands from
        /// 0, and D_size into word operands from 0.
        /// </summary>
        public int R_size { get; set; }
        public int Q_size { get; set; }
        public int D_size { get; set; }
        public string Info
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendLine(string.Format("Product code: {0}",this.ProductCode));
                sb.AppendLine(string.Format("Product Desc: {0}",this.ProductDesc));
                sb.AppendLine(string.Format("Product Type: {0}",this.ProductType));
                sb.AppendLine("Register size");
                sb.AppendLine("   R :" + this.R_size.ToString());
                sb.AppendLine("   Q :" + this.Q_size.ToString());
                sb.AppendLine("   D :" + this.D_size.ToString());
                return sb.ToString();
            }
        }

        public Cls_deviceInfo()
        {
            ProductCode = string.Empty;
            ProductDesc = string.Empty;
            ProductType = 0;
            R_size = 0;
            Q_size = 0;
            D_size = 0;
        }
        public Cls_deviceInfo ObjectCopy()
        {
            // A shallow copy is independent here, because every member is a string or an int.
            return (Cls_deviceInfo)MemberwiseClone();
        }
    }

}
