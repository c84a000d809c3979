/*
 * Appends code words to a list the caller owns, and keeps a reference to that list rather than a
 * copy. Names are resolved to operands by bit and word decoders built from the device's VariMap
 * tables at construction. So Create_variMap must have run first, and rows added later are not
 * seen. Each entry carries its source: an opcode description, the trimmed name, or the caller's
 * text.
 */
using System;
using System.Collections.Generic;

namespace RALVAVIK.Lib.Devices.B12
{
    public class Cls_vCode_handler
    {
        private B12DVM _targetDevice;
        private ClsVari_bit _vari;
        private ClsVari_word _vari_word;
        List<Cls_vCode> XvCode;
        public int FunBlock_pos { get; set; }
        public string Fun_storage
        {
            // The name matches the per-block storage bits that Create_variMap allocates for block
            // FunBlock_pos.
            get { return String.Format("_fun_{0}_storage", FunBlock_pos); }
        }
        public Cls_vCode_handler(B12DVM device, int funBlock_pos, List<Cls_vCode> vCode)
        {
            _targetDevice = device;
            FunBlock_pos = funBlock_pos;
            XvCode = vCode;
            _vari = new ClsVari_bit(_targetDevice.VariMap_bit);
            _vari_word = new ClsVari_word(_targetDevice.VariMap_word);
        }

        public void Append_OpCode2(int opCode, string vari_full_1, string vari_full_2)
        {

            XvCode.Add(new Cls_vCode(opCode, OpCode.Get_desc(opCode)));
            // Each operand is decoded as a bit reference and may carry a prefix. A name that fails
            // throws after the earlier entries were added, so a failing second name leaves the
            // opcode and the first operand in the list.
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full_1), _vari.Vari_full));
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full_2), _vari.Vari_full));
        }
        public void Append_OpCode3(int xOpCode, string vari_full_1, string vari_full_2, string vari_full_3)
        {
            XvCode.Add(new Cls_vCode(xOpCode, OpCode.Get_desc(xOpCode)));
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full_1), _vari.Vari_full));
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full_2), _vari.Vari_full));
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full_3), _vari.Vari_full));
        }
        public void Append_fun(int opCode)
        {
            XvCode.Add(new Cls_vCode(opCode, OpCode.Get_desc(opCode)));
        }
        public void Append_num(int num, string src)
        {
            XvCode.Add(new Cls_vCode(num, src));
        }
        public void Append_addr(string vari_full)
        {
            XvCode.Add(new Cls_vCode(_vari.Get_operand(vari_full), _vari.Vari_full));
        }
        public void Append_addr_word(string vari_full)
        {
            XvCode.Add(new Cls_vCode(_vari_word.Get_operand(vari_full), _vari_word.Vari_full));
            
        }

        public void AppendFrom(List<Cls_vCode> src)
        {
            foreach (var s in src)
                XvCode.Add(s);
        }
        public void AppendTo(List<Cls_vCode> dest)
        {
            foreach (var x in XvCode)
                dest.Add(x);
        }
        public static string Get_or_storage(int or_num)
        {
            return String.Format("_or_{0}_storage", or_num);
        }
    }
}
