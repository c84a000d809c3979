/*
 * Contract for an address object: a register type, a starting register and count, an optional bit
 * position and bit count, text and word forms, two masks, a number, a range and diagnostic text.
 */
namespace RALVAVIK.Lib.Comm.Modbus
{
    public interface I_MAddr
    {
        bool Valid { get; set; }
        RegType XRegType { get; }

        int StartingRegister { get; set; }
        int NoOfRegister { get; set; }

        bool IsBitAddr { get; set; }
        int BitPosition { get; set; }
        int NoOfBit { get; set; }

        string Addr { get; set; }
        string WordAddr { get; }

        int SelectMask { get; set; }
        int DeSelectMask { get; set; }
        int AddrNumber { get; set; }
        int AddrRange { get; set; }
        string Diag { get; }

    }


}
