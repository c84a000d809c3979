/*
 * Lays out a device's operand space and hands out free storage. Bit operands put Q at 0, R at 32
 * and M at 64, where four system bits reserved by name take 64 to 67. Word operands put D first
 * and W after it. Generate_PhyAddr_bit, Generate_PhyAddr_word or Setup_lastValue sets Last_m and
 * Last_w, and Get_next_m and Get_next_w allocate upward from there, so one of them must run first.
 */
using System.Collections.Generic;

namespace RALVAVIK.Lib.Devices.B12
{
    public class Cls_storageAllocator
    {
        //-- output of variables.
        public int RSize { get; set; }
        public int QSize { get; set; }
        public int DSize { get; set; }
        public int MSize { get; set; }
        public int WSize { get; set; }
        public Dictionary<string, int> ReservedStorage { get; set; }
        //----
        public int Bit_size { get { return MSize + 1; } }
        public int Word_size { get { return WSize + 1; } }
        //-----
        public int Last_m {get;set;}
        public int Last_w { get; set; }
        public Cls_storageAllocator()
        {
            ReservedStorage = new Dictionary<string, int>();
            ReservedStorage.Add("$Always_on", 64);
            ReservedStorage.Add("$First_scan", 65);
            ReservedStorage.Add("$Blinking_pulse", 66);
            ReservedStorage.Add("$Scan_pulse",67);
        }
        public void Setup_lastValue()
        {
            // The free bit search starts after the first range that is not full. With QSize 8,
            // Last_m is 7 and the first bit handed out is 8. With QSize 32 and RSize 16, the
            // search starts after 47.
            if (QSize < 32) Last_m = QSize - 1;
            else
            if (RSize < 32) Last_m = RSize + 32 - 1; else
            Last_m = MSize + 64 - 1;
            Last_w = DSize + WSize - 1;
        }
        private bool Is_allocated(int m)
        {
            if (m < QSize) { return true; }
            else
                if (m >= 32 && m < 32 + RSize) { return true; }
            else
            {
                // When MSize is above 0, the whole range 64 to 64+MSize counts as taken, and the
                // reserved operands past it stay taken as well.
                if (MSize > 0)
                {
                    if ((m >= 64 && m < 64 + MSize) || Is_reserved(m)) { return true; }
                }
                else
                {
                    if (Is_reserved(m)) return true;
                }
                return false;

            }
        }
        public int Get_next_m()
        {

            // With QSize 32, RSize 32 and MSize 0, Last_m is 63. Operands 64 to 67 are reserved
            // and are skipped, so this returns 68.
            int next_m = Last_m + 1;
            while (true)
            {
                if (!Is_allocated(next_m)) break;
                next_m++;
            }
            Last_m = next_m;
            return next_m;
        }
        public int Get_next_w(int length)
        {
            int next_w = Last_w + 1;
            // Last_w moves forward by length, which keeps the block from next_w to
            // next_w+length-1. A length of 0 returns a start that the next call returns again.
            Last_w = Last_w + length;
            return next_w;
        }
        public bool Is_reserved(int operand)
        {
            bool flag = false;
            // Matches on the operand value only; the name keys are not checked.
            foreach (KeyValuePair<string, int> p in ReservedStorage)
            {
                if (p.Value == operand) return true;
            }
            return flag;
        }

        public Addr Generate_PhyAddr_bit()
        {
            Addr phyAddr_bit = new Addr();
            for (int i = 0; i < QSize; i++)
            {
                phyAddr_bit.Rows.Add("Q" + i.ToString(),i);
            }

            for (int i = 0; i < RSize; i++)
            {
                phyAddr_bit.Rows.Add("R" + i.ToString(), 32 + i);
            }

            // Reserved operands get no M row, so the M names skip them. The first M row is M4 at
            // operand 68.
            for (int i = 0; i < MSize; i++)
            {
                if (Is_reserved(64 + i)) continue;
                phyAddr_bit.Rows.Add("M" + i.ToString(), 64 + i);
            }
            if (QSize < 32) Last_m = QSize - 1;
            else
            if (RSize < 32) Last_m = RSize + 32 - 1; else
            Last_m = MSize + 64 - 1;

            return phyAddr_bit;

        }

        public Addr Generate_PhyAddr_word()
        {
            Addr phyAddr_word = new Addr();
            for (int i = 0; i < DSize; i++)
            {
                phyAddr_word.Rows.Add("D" + i.ToString(), i);
            }

            for (int i = 0; i < WSize; i++)
            {
                phyAddr_word.Rows.Add("W" + i.ToString(), i + DSize);
            }
            Last_w = DSize + WSize - 1;
            return phyAddr_word;
        }
    }
}
