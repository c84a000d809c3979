/*
 * Builds a table that gives each physical address name of a device an address kind and a numeric
 * operand, and writes it out as text. Add_device puts a new storage allocator on the device and
 * fills the table from its sizes: bit names Q, R and M, then word names D and W. It then sets the
 * allocator's last-used markers, which later allocation starts from.
 */
using System.Text;

using RALVAVIK.Lib.Tools;
using System.Data;

namespace RALVAVIK.Lib.Devices.B12
{
    public class AddrMap:DataTable
    {
        public string Diag
        {
            get
            {
                var sb = new StringBuilder();
                // Rows are read by "PhyAddr" and "Operand", but the columns are named "phyAddr"
                // and "operand". These still match because a DataTable falls back to a lookup that
                // ignores case when no exact name exists.
                for (int i=0; i<=Rows.Count-1; i++)
                {
                    sb.AppendLine(string.Format("{0} : {1} : 0x{2:x2}",
                        Rows[i]["PhyAddr"].ToString(), Rows[i]["AddrType"].ToString(), Rows[i]["Operand"].ToString().Parse_int().Value));
                }
                return sb.ToString();
            }
        }

        public AddrMap()
        {
            Rows.Clear();
            Columns.Clear();
            // Rows.Add below passes its values by position, so the column order of name, kind and
            // operand must stay as it is.
            Columns.Add("phyAddr");
            Columns.Add("AddrType");
            Columns.Add("operand");
        }
        public void Dump_AddMap(string filename_fullPath)
        {
            using (var sw = new System.IO.StreamWriter(filename_fullPath))
            {
                sw.Write(Diag);
                sw.Close();
            }
        }
        public void Add_device(B12DVM vm)
        {
            vm.StorageAllocator = new Cls_storageAllocator()
            {
                QSize = vm.DeviceInfo.Q_size,
                RSize = vm.DeviceInfo.R_size,
                DSize = vm.DeviceInfo.D_size,
                MSize = vm.MSize,
                WSize = vm.WSize
            };

            for (int i=0; i<vm.StorageAllocator.QSize; i++) Rows.Add("Q" + i.ToString(), AddrType.BitAddr, i);
            for (int i = 0; i < vm.StorageAllocator.RSize; i++) Rows.Add("R" + i.ToString(), AddrType.BitAddr, 32 + i);
            for (int i=0; i<vm.StorageAllocator.MSize; i++)
            {
                // The allocator built above reserves 64 to 67 by default. So M0 to M3 get no row,
                // and the first M row is M4 at operand 68.
                if (vm.StorageAllocator.Is_reserved(64 + i)) continue;
                Rows.Add("M" + i.ToString(), AddrType.BitAddr, 64 + i);
            }
            for (int i=0; i<vm.StorageAllocator.DSize; i++) Rows.Add("D" + i.ToString(), AddrType.WordAddr, i);
            for (int i=0; i<vm.StorageAllocator.WSize; i++) Rows.Add("W" + i.ToString(), AddrType.WordAddr, i + vm.StorageAllocator.DSize);
            vm.StorageAllocator.Setup_lastValue();
        }
    }

}
