/*
 * Turns a bit reference such as "/Name" into a numeric operand. An optional first character
 * selects a modifier, the rest of the name is looked up in a private copy of a name-to-operand
 * table, and the modifier adds a flag to the operand found. One instance is reused across calls.
 * Each Get_operand overwrites the result properties, and a name missing from the table throws
 * ArgumentException.
 */
using System;
using System.Data;

using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Devices.B12
{
    public class ClsVari_bit
    {
        public string Vari_full { get; private set; }
        public string Vari { get; private set; }
        public ModifierType Modifier { get; private set; }
        public string Str_modifier { get; private set; }
        public int Operand { get; private set; }
        public bool Valid { get; private set; }
        public Addr VariMap_bit { get; private set; }

        private DataView dv;

        public string Diag
        {
            get
            {
                // Operand is shown twice, once in hex and once in decimal.
                return string.Format("{0} | {1} | {2} | 0x{3:X2} | {3}", Vari_full, Vari, Modifier.ToString(), Operand);
            }
        }

        public ClsVari_bit(Addr varNap_bit)
        {
            // The map is copied, so rows added to the source table afterwards are not found by
            // this decoder.
            VariMap_bit =(Addr)(varNap_bit.Copy());
            dv = new DataView(VariMap_bit);

        }
        public ClsVari_bit(Addr varMap_bit, string var_full)
        {

            VariMap_bit = (Addr)(varMap_bit.Copy());
            dv = new DataView(VariMap_bit);
            Vari_full = var_full.Trim();
            // Decodes straight away, so this constructor throws for an unknown name.
            Decode();
        }
        
        public int Get_operand(string var_full)
        {
            // Null or blank input resets the results to empty with operand 0 instead of throwing.
            if (string.IsNullOrWhiteSpace(var_full))
                Vari_full = string.Empty;
            else
                Vari_full = var_full.Trim();
            Decode();
            return Operand;
        }
        private void Decode()
        {
            if (string.IsNullOrWhiteSpace(Vari_full))
            {
                Operand = 0;
                Vari_full = string.Empty;
                Vari = string.Empty;
                Modifier = ModifierType.Nothing;
                Str_modifier = string.Empty;
                return;
            }
            // Only the first character is checked, so "//X" is read as a rising edge on the name
            // "/X".
            switch (Vari_full.Substring(0, 1))
            {
                case @"\":
                    Modifier = ModifierType.FallingEgde;
                    Vari = Vari_full.Substring(1);
                    Str_modifier = @"\";
                    break;
                case "/":
                    Modifier = ModifierType.RisingEdge;
                    Vari = Vari_full.Substring(1);
                    Str_modifier = "/";
                    break;
                case "-":
                    Modifier = ModifierType.Not;
                    Vari = Vari_full.Substring(1);
                    Str_modifier = "-";
                    break;
                case "#":
                    Modifier = ModifierType.LongPress;
                    Vari = Vari_full.Substring(1);
                    Str_modifier = "#";
                    break;
                default:
                    Modifier = ModifierType.Nothing;
                    Str_modifier = string.Empty;
                    Vari = Vari_full;
                    break;
            }

            // Deleted rows are left out of the match.
            dv.RowStateFilter = DataViewRowState.CurrentRows;
            dv.RowFilter = string.Format("PhyAddr = '{0}'",Vari.Replace("'", "''"));

            Valid = (dv.Count > 0);
            if (!Valid)
            {
                Operand = 0;
                throw new ArgumentException("invalid address <" + Vari_full + ">");
            }

            Operand = dv[0]["Operand"].ToString().Parse_int(0);

            // Each modifier sets one high flag. With a base operand of 70 (0x46), "/" gives
            // 0x8046, "\" gives 0x4046, "-" gives 0x2046 and "#" gives 0x1046.
            switch (Modifier)
            {
                case ModifierType.RisingEdge:
                    Operand += 0x8000;
                    break;
                case ModifierType.FallingEgde:
                    Operand += 0x4000;
                    break;
                case ModifierType.Not:
                    Operand += 0x2000;
                    break;
                case ModifierType.LongPress:
                    Operand += 0x1000;
                    break;
            }

        }
    }

}
