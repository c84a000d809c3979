/*
 * Resolves a word variable name to its operand through a private copy of a name-to-operand table.
 * Unlike the bit decoder it takes no prefix, so the name is looked up as written, and an unknown
 * name throws a plain Exception. The results stay in the properties until the next Decode.
 */
using System;
using System.Data;

using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices.B12
{
    public class ClsVari_word
    {
        public string Vari_full { get; private set; }
        public string Vari { get; private set; }
        public ModifierType Modifier { get; private set; }
        public string Str_modifier { get; private set; }
        public int Operand { get; private set; }
        public bool Valid { get; private set; }
        public Addr VariMap_word { get; private set; }
        public string Diag
        {
            get
            {
                return string.Format("{0} | {1} | {2} | 0x{3:X2} | {3}", Vari_full, Vari, Modifier.ToString(), Operand);
            }
        }
 

        public ClsVari_word(Addr variMap_word)
        {
            // The table is copied, so rows added to the source later are not seen.
            VariMap_word = (Addr)variMap_word.Copy();
        }
        public ClsVari_word(Addr variMap_word, string var_full)
        {
            VariMap_word = (Addr)variMap_word.Copy();
            Decode(var_full);
        }
        public int Get_operand(string var_full)
        {
            Decode(var_full);
            return Operand;
        }
        public void Decode(string var_full)
        {
            // Trim is called on the argument directly, so callers must pass an empty string, not
            // null, to get the zero result.
            Vari_full = var_full.Trim();
            Decode();
        }
        private void Decode()
        {
            if (string.IsNullOrWhiteSpace(Vari_full))
            {
                Operand = 0;
                Vari_full = string.Empty;
                Vari = string.Empty;
                Modifier = ModifierType.Nothing;
                return;
            }

            Modifier = ModifierType.Nothing;
            Vari = Vari_full;
            Str_modifier = string.Empty;

            // A new view over the copied table is built on every decode.
            var dv = new DataView(VariMap_word);
            dv.RowFilter = String.Format("phyAddr = '{0}'", Vari.Replace("'", "''"));

            Valid = (dv.Count > 0);
            if (!Valid)
            {
                Operand = 0;
                throw new Exception("invalid address <" + Vari_full + ">");
            }
            Operand = dv[0]["operand"].ToString().Parse_int(0);
        }
    }

}
