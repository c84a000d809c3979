/*
 * Holds the model of one device and turns it into operand tables and code words: function blocks,
 * timer and counter entities, variables, address maps and the emitted code lists. The steps run in
 * order. DeviceInfo is assigned, then Create_addrMap builds the physical map, and Create_variMap
 * gives operands to variables, entity fields and internal storage bits. After that,
 * Create_globalMsg and the code emitters resolve names through VariMap_bit and VariMap_word. B12VM
 * keeps a list of these devices and emits a configuration header that lists them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.ComponentModel;
using System.Data;

namespace RALVAVIK.Lib.Devices.B12
{
    public class B12DVM
    {
        private const string FNAME = "B12DVM";
        private const string LPAD = "     ";
        //vars.
        public string ProductCode { get; set; }
        /// <summary>
        /// MSize and WSize keep the sizes passed to the constructor. AddrMap.Add_device and
        /// Create_variMap copy them into each new allocator they build.
        /// </summary>
        public int MSize { get; set; }
        public int WSize { get; set; }
        public int DeviceNo { get; set; }
        public BindingList<FunBlockData> FunBlocks { get; set; }
        public BindingList<AdvEntity> AdvEntities { get; set; }
        public string DeviceDesc { get; set; }
        public BindingList<VariableData> Variables_data { get; set; }
        public AddrMap AddrMap { get; set; }
        /// <summary>
        /// PhyAddr_bit and PhyAddr_word each hold one kind of address, taken from AddrMap by
        /// Create_addrMap. VariMap_bit and VariMap_word are the name-to-operand tables that
        /// Create_variMap fills and the code emitters read.
        /// </summary>
        public Addr PhyAddr_bit { get; set; }
        public Addr PhyAddr_word { get; set; }
        public Addr VariMap_bit { get; set; }
        public Addr VariMap_word { get; set; }
        public Cls_globalMsg GlobalMsg { get; set; }
        public Cls_deviceInfo DeviceInfo { get; set; }
        public List<Cls_vCode> AdvEntity_vCode { get; set; }
        public List<Cls_vCode> Device_vCode { get; set; }
        /// <summary>
        /// Add_device and Create_variMap both replace this allocator, so Last_m and Last_w count
        /// only from the latest of those calls.
        /// </summary>
        public Cls_storageAllocator StorageAllocator { get; set; }
        //--
        public string Diag
        {
            get
            {
                // Only the first function block and the first entity are written in full, while
                // every variable is listed. Only the AddrMap part is guarded, so a null allocator
                // or a null list makes the whole property throw.
                var sb = new StringBuilder();
                sb.AppendLine(string.Format("Device no: {0}",this.DeviceNo));
                sb.AppendLine(string.Format("Product code: {0}",this.ProductCode));
                sb.AppendLine(string.Format("M size: {0}",this.StorageAllocator.MSize));
                sb.AppendLine(string.Format("W size: {0}", this.StorageAllocator.WSize));                
                sb.AppendLine("-----");
                sb.AppendLine("Function blocks");
                if (this.FunBlocks.Count > 0) sb.AppendLine(this.FunBlocks[0].Diag(false));
                sb.AppendLine("-----");
                sb.AppendLine(string.Format("AdvEntity: {0}",this.AdvEntities.Count));
                if (this.AdvEntities.Count > 0)
                {
                    sb.AppendLine(AdvEntities[0].ToString());
                }
                sb.AppendLine("-----");
                sb.AppendLine(string.Format("Variables_dat: {0}",this.Variables_data.Count));

                foreach (var v in this.Variables_data)
                {
                    sb.AppendLine(v.Diag);
                }
                sb.AppendLine("-----");
                sb.AppendLine("AddrMap");
                try
                {
                    sb.AppendLine(this.AddrMap.Diag);
                }
                catch (Exception ex)
                {
                    sb.AppendLine("Diag: " + ex.Message);
                }

                return sb.ToString();
            }
        }
        public string Diag_vCodeSize
        {
            get
            {
                // Reads the allocator's current counters, so after Create_variMap, Last_m and
                // Last_w show how far automatic allocation has gone.
                var sb = new StringBuilder();
                sb.AppendLine(string.Format("MSize:{0} | WSize:{1}", StorageAllocator.MSize, StorageAllocator.WSize));
                sb.AppendLine(string.Format("Last_m:{0} | Last_w:{1}", StorageAllocator.Last_m, StorageAllocator.Last_w));
                sb.AppendLine(string.Format("Bit_size:{0} | Word_sze{1}",StorageAllocator.Bit_size, StorageAllocator.Word_size));
                sb.AppendLine(string.Format("Var size:{0} | AdvEntity size:{1} | FunBlock size:{2}", Variables_data.Count, AdvEntities.Count, FunBlocks.Count));
                return sb.ToString();
            }
        }
        //Methods
        public B12DVM(int mSize, int wSize, int deviceNo, string productCode)
        {
            // The device starts without DeviceInfo. It must be assigned before Create_addrMap or
            // Create_variMap, which read its sizes.
            DeviceNo = deviceNo;
            ProductCode = productCode;
            DeviceDesc = string.Empty;
            FunBlocks = new BindingList<FunBlockData>();
            AdvEntities = new BindingList<AdvEntity>();
            Variables_data = new BindingList<VariableData>();

            var deviceInfo = new Cls_deviceInfo();

            // An exception here is written to the console and not passed on. The properties after
            // the failing assignment then stay null, and Normalized restores only the lists and
            // AddrMap.
            try
            {
                AddrMap = new AddrMap();
                PhyAddr_bit = new Addr();
                PhyAddr_word = new Addr();
                VariMap_bit = new Addr();
                VariMap_word = new Addr();
                GlobalMsg = new Cls_globalMsg { TableName = "GlobalMsg" };
                AdvEntity_vCode = new List<Cls_vCode>();
                Device_vCode = new List<Cls_vCode>();
                StorageAllocator = new Cls_storageAllocator();
                // The allocator starts with only the M and W sizes. Q, R and D stay 0 until a
                // later step reads DeviceInfo.
                StorageAllocator.WSize = WSize = wSize;
                StorageAllocator.MSize = MSize = mSize;

            }
            catch (Exception ex)
            {
                Console.WriteLine(FNAME + " constructor: Exception: " + ex.Message);
            }
        }
        public void Pr_diag()
        {
            Console.WriteLine(this.Diag);
        }
        public void Normalized()
        {
            // Only replaces null members with empty ones. Existing content, the Addr tables,
            // GlobalMsg and the allocator are left as they are.
            if (this.FunBlocks == null)
                this.FunBlocks = new BindingList<FunBlockData>();
            if (this.AdvEntities == null)
                this.AdvEntities = new BindingList<AdvEntity>();
            if (this.Variables_data == null)
                this.Variables_data = new BindingList<VariableData>();

            if (this.AddrMap == null)
                this.AddrMap = new AddrMap(); 
        }
        /// <summary>
        /// DeviceInfo must be set before this runs. Add_device reads it, and if it is null the
        /// error is logged and thrown on.
        /// </summary>
        public void Create_addrMap()
        {
            try
            {
                // A new table is built on every call, so calling again discards the old map
                // instead of adding its rows twice.
                this.AddrMap = new AddrMap();
                this.AddrMap.Add_device(this);
                this.AddrMap.TableName = "AddrMap";
                // DT_addr is given the whole map and one kind, and its result is stored for that
                // kind.
                this.PhyAddr_bit = B12_sFun.DT_addr(this.AddrMap, AddrType.BitAddr);
                this.PhyAddr_word = B12_sFun.DT_addr(this.AddrMap, AddrType.WordAddr);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Create_addrMap: exception: " + ex.Message);
                throw;
            }
        }
       
        public void Create_variMap()
        {
            // Every lookup in the loop below shares this one view. Each bound variable sets its
            // RowFilter again before reading row 0.
            var dv = new DataView(this.AddrMap);

            // A new allocator discards any counters set by Add_device. Generate_PhyAddr_bit and
            // Generate_PhyAddr_word below set the starting points again.
            StorageAllocator = new Cls_storageAllocator()
            {
                QSize = DeviceInfo.Q_size,
                RSize = DeviceInfo.R_size,
                DSize = DeviceInfo.D_size,
                MSize = this.MSize,
                WSize = this.WSize
            };

            // Both tables start with the physical rows, so names such as Q0 or D3 resolve as well
            // as the variable names added after them.
            VariMap_bit = StorageAllocator.Generate_PhyAddr_bit();
            VariMap_bit.TableName = "VariMap_bit";
            VariMap_word = StorageAllocator.Generate_PhyAddr_word();
            VariMap_word.TableName = "VariMap_word";

            foreach (var v in this.Variables_data)
            {
                if (v.AddrType == AddrType.BitAddr)
                {
                    // A bit variable with no physical address gets the next free bit operand. One
                    // with an address takes that address's operand from AddrMap. If the address is
                    // not in AddrMap, the view is empty and dv[0] throws.
                    if (string.IsNullOrWhiteSpace(v.PhyAddr))
                    {
                        VariMap_bit.Rows.Add(v.Name, StorageAllocator.Get_next_m());
                    }
                    else
                    {
                        dv.RowFilter = string.Format("PhyAddr = '{0}'", v.PhyAddr.Replace("'", "''"));
                        VariMap_bit.Rows.Add(v.Name, dv[0]["operand"]);
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(v.PhyAddr))
                    {
                        // Words are reserved in blocks of MaxMsgLength_word. With DSize 16 and
                        // WSize 32, Last_w starts at 47, so a variable of length 4 gets 48 and the
                        // next one gets 52.
                        VariMap_word.Rows.Add(v.Name, StorageAllocator.Get_next_w(v.MaxMsgLength_word));
                    }
                    else
                    {
                        dv.RowFilter = string.Format("PhyAddr = '{0}'", v.PhyAddr.Replace("'", "''"));
                        VariMap_word.Rows.Add(v.Name, dv[0]["operand"]);
                    }
                }

            }

            foreach (var a in this.AdvEntities)
            {
                // Each entity takes two bits and two single words, named after the entity with
                // .EN, .DN, .PRE and .CNT.
                VariMap_bit.Rows.Add(a.Name + ".EN", StorageAllocator.Get_next_m());
                VariMap_bit.Rows.Add(a.Name + ".DN", StorageAllocator.Get_next_m());
                VariMap_word.Rows.Add(a.Name + ".PRE", StorageAllocator.Get_next_w(1));
                VariMap_word.Rows.Add(a.Name + ".CNT", StorageAllocator.Get_next_w(1));
            }

            // The reserved system bits are added by name with their fixed operands, which are 64
            // to 67 in a default allocator.
            foreach (var r in StorageAllocator.ReservedStorage)
            {
                VariMap_bit.Rows.Add(r.Key, r.Value);
            }

            // Four _or_ bits and two bits per function block are allocated after all variables.
            // Their names match Cls_vCode_handler.Get_or_storage and Fun_storage, which the code
            // emitters resolve.
            for (int i=0 ; i<4; i++)
            {
                string vari = string.Format("_or_{0}_storage", i);
                VariMap_bit.Rows.Add(vari, StorageAllocator.Get_next_m());
            }
            for (int i=0; i< FunBlocks.Count; i++)
            {
                string vari = string.Format("_fun_{0}_storage",i);
                VariMap_bit.Rows.Add(vari, StorageAllocator.Get_next_m());
                vari = string.Format("_fun_{0}_storage2", i);
                VariMap_bit.Rows.Add(vari, StorageAllocator.Get_next_m());
            }
        }

        public void Create_globalMsg()
        {
            // Both decoders copy the maps when they are built, so Create_variMap must already have
            // run. A global variable missing from its map throws and stops the table build.
            var Vari_bit = new ClsVari_bit(VariMap_bit);
            var Vari_word = new ClsVari_word(VariMap_word);
            // GlobalMsg is built again from nothing, with one row for each variable whose IsGlobal
            // is true.
            GlobalMsg = new Cls_globalMsg { TableName = "GlobalMsg" };

            foreach (var v in Variables_data)
            {
                if (v.IsGlobal== false) continue;
                var row = GlobalMsg.NewRow();
                row["DeviceNo"] = v.DeviceNo;
                row["VariName"] = v.Name;
                row["MsgCmd"] = v.MsgSet_csString;
                row["Length"] = v.MaxMsgLength_word;
                row["VariDesc"] = v.VariDesc;

                if (v.AddrType == AddrType.BitAddr)
                {
                    row["Operand"] = Vari_bit.Get_operand(v.Name);
                }
                else
                {
                    // The word decoder accepts no prefix and looks the name up exactly as written.
                    Vari_word.Decode(v.Name);
                    row["Operand"] = Vari_word.Operand;
                }
                GlobalMsg.Rows.Add(row);

            }

        }
        public void Create_funBLock_vCode()
        {
            var vc = new VCodeGenerator(this);
            // The generator is given the whole device, and block i gets the code for index i. The
            // first failure stops the loop and is thrown again as an ArgumentException that names
            // the block and keeps the original as its inner exception.
            for (int i=0; i<this.FunBlocks.Count; i++)
            {
                try
                {
                    FunBlocks[i].VCode = vc.Generate(i);
                }
                catch (Exception ex)
                {
                    string msg = string.Format("Fun block:{0}",i);
                    throw new System.ArgumentException(msg,ex);
                }
            }
        }
        public void Diag_funBlock_Code()
        {
            for (int i=0; i<this.FunBlocks.Count; i++)
            {
                Console.WriteLine(FunBlocks[i].Diag_vCode());
            }
        }
        public void Create_advEntity_vCode()
        {
            // The handler keeps a reference to AdvEntity_vCode, so the Clear below empties the
            // same list it appends to. Its decoders read the VariMap tables, so Create_variMap
            // must run first.
            var v = new Cls_vCode_handler(this, 999, this.AdvEntity_vCode);
            AdvEntity_vCode.Clear();
            // Layout is the count, then for each entity its class (64 for a timer, 80 for a
            // counter), its number, the EN and DN bits and the PRE and CNT words. Other entity
            // types emit nothing and are left out of the count.
            v.Append_num(AdvEntities.Count(a => a.EntityType == EntityEnum.Timer || a.EntityType == EntityEnum.Counter),"Adv entity count");
            // With one timer T1 of number 3 and no counter, the list becomes 1, 64, 3 and then the
            // operands of T1's four fields, seven entries in all.
            foreach (var a in AdvEntities)
            {
                switch (a.EntityType)
                {
                    case EntityEnum.Timer:
                        v.Append_num(64, "Timer class");
                        v.Append_num(a.EntityNo,"Entity no");
                        v.Append_addr(a.Name + ".en");
                        v.Append_addr(a.Name + ".dn");
                        v.Append_addr_word(a.Name + ".pre");
                        v.Append_addr_word(a.Name + ".cnt");
                        break;
                    case EntityEnum.Counter:
                        v.Append_num(80, "Counter class");
                        v.Append_num(a.EntityNo, "Entity no");
                        v.Append_addr(a.Name + ".en");
                        v.Append_addr(a.Name + ".dn");
                        v.Append_addr_word(a.Name + ".pre");
                        v.Append_addr_word(a.Name + ".cnt");
                        break;
                }
            }

        }
    }

    /// <summary>
    /// Holds every device of a project and the configuration code that lists them.
    /// </summary>
    public class B12VM
    {
        public BindingList<B12DVM> B12_devices { get; set; }
        public List<Cls_vCode> B12_config_vCode { get; set; }
        public B12VM()
        {
            B12_devices = new BindingList<B12DVM>();
            B12_config_vCode = new List<Cls_vCode>();
        }
        public void Normalized()
        {
            // A null list is replaced by an empty one. Otherwise each device fills in its own null
            // members.
            if (B12_devices == null)
                B12_devices = new BindingList<B12DVM>();
            else
                foreach(var d in B12_devices) d.Normalized();
        }
        public void Generate_config_vCode()
        {
            // Built again on each call: a 0xFFF1 start code, the device count, then two words per
            // device. With ProductType 2 and DeviceNo 5 the pair is 0x02FF and 0xFE05. Every
            // device needs DeviceInfo set.
            B12_config_vCode.Clear();
            B12_config_vCode.Add(new Cls_vCode { Vcode = 0xFFF1, Source = "Config start" });
            B12_config_vCode.Add(new Cls_vCode { Vcode = this.B12_devices.Count, Source = "Devices count" });
            foreach(var d in B12_devices)
            {
                B12_config_vCode.Add(new Cls_vCode { Vcode = d.DeviceInfo.ProductType * 0x100 + 0xff, Source = "deviceType, SID0" });
                B12_config_vCode.Add(new Cls_vCode { Vcode = 0xFE00 + d.DeviceNo, Source = "SID 1, deviceNo" });
            }
        }
    }

}
