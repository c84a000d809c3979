/*
 * Lookup tables that turn a bit position from 0 to 15 into a 16-bit mask: OneMask has only that
 * bit set, and ZeroMask has every bit set except that one.
 */
namespace RALVAVIK.Lib.Tools {
    public class BitOper16 {
        public static int OneMask(byte bitPos) {
            int[] mask = new int[16] {
                1,2,4,8,16,32,64,128,256,512,1024,2048,4096,8192,16384,32768
            };
            // Any bitPos above 15 falls outside the table and throws IndexOutOfRangeException.
            return mask[bitPos];
        }
        public static int ZeroMask(byte bitPos) {
            int[] mask = new int[16] {
                0xfffe,0xfffd,0xfffb,0xfff7,0xffef,0xffdf,0xffbf,0xff7f,
                0xfeff,0xfdff,0xfbff,0xf7ff,0xefff,0xdfff,0xbfff,0x7fff
            };
            return mask[bitPos];
        }
    }
}
