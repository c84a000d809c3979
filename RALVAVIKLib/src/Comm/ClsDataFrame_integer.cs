/*
 * Keeps a list of integer values in a fixed-capacity int array, with _length counting the slots in
 * use from index 0. Values arrive through Append or by parsing hex text, where the width (8, 16 or
 * 32) picks the ClsHexString conversion, and they leave again as hex text. Constructors either
 * allocate, 256 slots by default, or wrap the caller's array.
 */
using System.Text;
using RALVAVIK.Lib.Tools;

namespace RALVAVIK.Lib.Comm
{
    public class ClsDataFrame_integer
    {

        private int _maxSize;
        private int[] _frame;
        private int _length;
        private const int cMaxSize = 256;

        public int[] Frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public int MaxSize
        {
            get { return _maxSize; }
        }

        /// <summary>
        /// Builds a trace made of the count, then " /", then each of the first len values as at
        /// least four uppercase hex digits; frame is taken by ref but never reassigned.
        /// </summary>
        public static string DiagFrame(ref int[] frame, int len)
        {
            //'=============== Util to provide string format of the data frame
            StringBuilder StrB = new StringBuilder();
            StrB.Append(len.ToString() + " /");
            for (int i = 0; i < len; i++)
            {
                StrB.Append(" 0x" + string.Format("0x{0:X4}", frame[i]));
            }
            return StrB.ToString();
        }

        public string HexSpaceString
        {
            get
            {
                return ClsHexSpaceString.From_integerArray(_frame, 0, _length, 2);
            }
            set
            {
                // The parsed values are written from index 0 into the existing array, and _length
                // becomes the count returned; the same holds for the three width setters below.
                _length = ClsHexSpaceString.To_integerArray(_frame, value);
            }
        }

        public string Hex8String
        {
            get
            {
                return ClsHexString.From_intArray(_frame, 0, _length, 8);
            }
            set
            {
                _length = ClsHexString.To_intArray(_frame, value, 8);
            }
        }

        public string Hex16String
        {
            get
            {
                return ClsHexString.From_intArray(_frame, 0, _length, 16);
            }
            set
            {
                _length = ClsHexString.To_intArray(_frame, value, 16);
            }
        }

        public string Hex32String
        {
            get
            {
                return ClsHexString.From_intArray(_frame, 0, _length, 32);
            }
            set
            {
                _length = ClsHexString.To_intArray(_frame, value, 32);
            }
        }

        private void New2(int Xsize)
        {
            _frame = new int[Xsize];
            _maxSize = Xsize;
            _length = 0;
        }

        public ClsDataFrame_integer(int FrameSize)
        {
            New2(FrameSize);
        }

        public ClsDataFrame_integer()
        {
            New2(cMaxSize);
        }

        public ClsDataFrame_integer(int[] Frame, int Len)
        {
            _frame = Frame;
            // A null array is accepted and gives MaxSize 0. A non-null array is wrapped, not
            // copied.
            _maxSize = Frame == null ? 0 : Frame.Length;
            _length = Len;
        }

        public ClsDataFrame_integer(string hexString, int dataWidth)
        {
            New2(cMaxSize);
            // Only 16 and 32 are matched, so any other width, whether 8 or not, is parsed as 8-bit
            // hex.
            switch (dataWidth)
            {
                case 16:
                    Hex16String = hexString;
                    break;
                case 32:
                    Hex32String = hexString;
                    break;
                default:
                    Hex8String = hexString;
                    break;
            }
        }

        public ClsDataFrame_integer(string hexSpaceString)
        {
            New2(cMaxSize);
            this.HexSpaceString = hexSpaceString;
        }

        public void Clear()
        {
            _length = 0;
        }

        public void ClearAndFill(byte xHex = 0x00)
        {
            // The byte fill value is widened to int; all MaxSize slots are set before the count is
            // cleared.
            for (int i = 0; i < _maxSize; i++)
                _frame[i] = xHex;
            _length = 0;
        }

        public void Append(int Data)
        {
            // There is no capacity check: once _length reaches the array size, the index throws
            // IndexOutOfRangeException.
            _frame[_length] = Data;
            _length++;
        }

        public void Append(ClsDataFrame_integer Data)
        {
            // Goes through the single-value Append, so unlike the ranged overloads it does not
            // clamp, and it throws once this frame fills.
            for (int i = 0; i <= Data.Length - 1; i++)
            {
                Append(Data.Frame[i]);
            }
        }

        public int Append(int[] Fr, int Offset, int Len)
        {
            int maxRemaining = 0;
            // Len is clamped to the free slots, and the count actually copied is returned.
            maxRemaining = _maxSize - _length;
            if (Len > maxRemaining)
            {
                Len = maxRemaining;
            }

            for (int i = 0; i <= Len - 1; i++)
            {
                _frame[_length + i] = Fr[Offset + i];
            }

            _length += Len;
            return Len;
        }

        public int Append(ClsDataFrame_integer Df, int Offset, int MaxLen)
        {
            int maxRemaining = 0;
            maxRemaining = _maxSize - _length; // remaining capacity
            if (MaxLen > maxRemaining)
            {
                MaxLen = maxRemaining;
            }

            // A second clamp stops at the end of Df's used values. For example, 6 free slots,
            // Df.Length 10, Offset 7 and MaxLen 20 is cut to 6 and then to 3, so 3 values are
            // copied and 3 returned.
            if (MaxLen > Df.Length - Offset)
            {
                MaxLen = Df.Length - Offset;
            }

            for (int i = 0; i <= MaxLen - 1; i++)
            {
                _frame[_length + i] = Df.Frame[Offset + i];
            }
            _length += MaxLen;
            return MaxLen;

        }
    }
}
