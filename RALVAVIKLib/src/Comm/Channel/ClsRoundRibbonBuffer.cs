using System;

namespace RALVAVIK.Lib.Comm.Channel
{
    /// <summary>
    /// Ring buffer of received bytes: Append adds at the end, Peek looks from the front without
    /// taking, Skip drops from the front, Read takes. When full, the oldest bytes make room.
    /// </summary>
    public class ClsRoundRibbonBuffer
    {
        private readonly byte[] _buf;
        private int _head;
        private int _length;

        public ClsRoundRibbonBuffer(int xSize)
        {
            _buf = new byte[xSize];
        }

        public int Length => _length;

        public string PtrStatus => $"head: {_head}, length: {_length}, size: {_buf.Length}";

        public void Append(ClsDataFrame xFrame)
        {
            for (int i = 0; i < xFrame.Length; i++)
            {
                if (_length == _buf.Length) Skip(1);
                _buf[(_head + _length) % _buf.Length] = xFrame.Frame[i];
                _length++;
            }
        }

        public byte Peek(int xOffset)
        {
            if (xOffset < 0 || xOffset >= _length)
                throw new IndexOutOfRangeException($"Peek({xOffset}) with {_length} bytes");
            return _buf[(_head + xOffset) % _buf.Length];
        }

        /// <summary>
        /// Copies the first xCount bytes into xTarget and sets its Length; the buffer keeps them.
        /// </summary>
        public void Peek(ClsDataFrame xTarget, int xCount)
        {
            for (int i = 0; i < xCount; i++)
                xTarget.Frame[i] = Peek(i);
            xTarget.Length = xCount;
        }

        public void Skip(int xCount)
        {
            if (xCount > _length) xCount = _length;
            _head = (_head + xCount) % _buf.Length;
            _length -= xCount;
        }

        public void Read(ClsDataFrame xTarget, int xCount)
        {
            Peek(xTarget, xCount);
            Skip(xCount);
        }
    }
}
