/*
 * Resolves a virtual address string to a numeric operand through a lookup table. An optional
 * leading modifier is stripped first: backslash for a falling edge, slash for a rising edge, minus
 * for not. The rest is looked up in the virAddr column of the given DataTable, and the first
 * match's operand column supplies the number, with one flag bit added for the modifier.
 */
using System;
using System.Data;

namespace RALVAVIK.Lib.Devices.B12
{
    /// <summary>
    /// 1. only accept the following format:   R.U0009.H(或L,或M),   
    /// </summary>
    public class VirAddr
    {
        private ModifierType _modifier;
        private string _addr;
        readonly DataTable _addrMap;
        private string _addr_full;

        private int _operand;
        private bool _valid = false;

        public bool Valid
        {
            get
            {
                return _valid;
            }

        }

        public string ToStr
        {
            get
            {
                return _addr;

            }
        }
        public string VirAddr_full
        {
            get
            {

                return _addr_full;

            }
        }
        public int Operand
        {
            get
            {
                return _operand;

            }
        }

        public VirAddr(DataTable xAddrMap, string xVirAddr_full)
        {
            _addrMap = xAddrMap;
            Decode(xVirAddr_full);

        }
        void Decode(string xVirtualAddr_full)
        {
            _addr_full = xVirtualAddr_full;

            // An empty string makes Substring throw here, before any lookup.
            switch (_addr_full.Substring(0, 1))
            {
                case "\\":
                    _modifier = ModifierType.FallingEgde;
                    break;
                case "/":
                    _modifier = ModifierType.RisingEdge;
                    break;
                case "-":
                    _modifier = ModifierType.Not;
                    break;
                default:
                    _modifier = ModifierType.Nothing;
                    break;
            }

            // ToStr returns this stripped form, while VirAddr_full keeps the text as it was given.
            if (_modifier == ModifierType.Nothing) _addr = _addr_full;
            else
            {
                _addr = _addr_full.Substring(1, _addr_full.Length - 1);
            }

            // Single quotes are doubled so the address stays a single quoted literal in the filter
            // expression.
            var dataView = new DataView(_addrMap)
            {
                RowFilter = "virAddr = " + "'" + _addr.Replace("'", "''") + "'"
            };
           _valid = (dataView.Count > 0);
            // An unknown address throws from the constructor, so any instance that does get
            // created reports Valid as true.
            if (!_valid) throw new Exception("address not valid");
            int operand = Convert.ToInt32(dataView[0]["operand"]);
            switch (_modifier)
            {
                case ModifierType.RisingEdge:
                    // Example: operand 5 with the '/' prefix becomes 5 + 32768 = 32773; the '\'
                    // prefix adds 16384 and the '-' prefix adds 8192.
                    operand += (1 << 15);
                    break;
                case ModifierType.FallingEgde:
                    operand += (1 << 14);
                    break;
                case ModifierType.Not:
                    operand += (1 << 13);
                    break;

            }
            _operand = operand;

        }
    }
}
