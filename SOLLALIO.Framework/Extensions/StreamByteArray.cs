/*
 * Reads fixed-width doubles and integers from a byte array at an offset or from the next bytes of
 * a stream. Each method copies the bytes into a small buffer, reverses it when the source is
 * big-endian, and hands it to BitConverter. BitConverter reads in the machine's own byte order, so
 * the flag gives correct results on little-endian machines.
 */
using System;
using System.IO;
using System.Linq;

namespace SOLLALIO.Framework.Extensions
{
    public static class StreamByteArray
    {
        public static double ParseDouble(this byte[] data, int offset, bool isBigEndian)
        {
            // Needs eight bytes from the offset onward; fewer throws IndexOutOfRangeException.
            // Because the bytes are copied, the reverse leaves the caller's array unchanged.
            var buffer = new byte[8];

            buffer[0] = data[offset + 0];
            buffer[1] = data[offset + 1];
            buffer[2] = data[offset + 2];
            buffer[3] = data[offset + 3];
            buffer[4] = data[offset + 4];
            buffer[5] = data[offset + 5];
            buffer[6] = data[offset + 6];
            buffer[7] = data[offset + 7];

            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToDouble(buffer, 0);
        }

        public static double ParseDouble(this Stream stream, bool isBigEndian)
        {
            var buffer = new byte[8];
            // Reads byte by byte. If the stream ends partway, the bytes already read stay consumed
            // and EndOfStreamException is thrown.
            for (int i = 0; i < 8; i++)
            {
                int read = stream.ReadByte();
                if (read == -1)
                {
                    throw new EndOfStreamException();
                }
                buffer[i] = (byte)read;
            }
            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToDouble(buffer, 0);
        }

        public static short ParseInt16(this byte[] data, int offset, bool isBigEndian)
        {
            var buffer = new byte[2];

            buffer[0] = data[offset + 0];
            buffer[1] = data[offset + 1];

            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToInt16(buffer, 0);
        }

        /// <summary>
        /// The stream overload returns the 16-bit value widened to int. A negative short keeps its
        /// sign: bytes FF FE read big-endian come back as -2.
        /// </summary>
        public static int ParseInt16(this Stream stream, bool isBigEndian)
        {
            var buffer = new byte[2];
            for (int i = 0; i < 2; i++)
            {
                int read = stream.ReadByte();
                if (read == -1)
                {
                    throw new EndOfStreamException();
                }
                buffer[i] = (byte)read;
            }
            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToInt16(buffer, 0);
        }

        public static int ParseInt32(this byte[] data, int offset, bool isBigEndian)
        {
            var buffer = new byte[4];

            buffer[0] = data[offset + 0];
            buffer[1] = data[offset + 1];
            buffer[2] = data[offset + 2];
            buffer[3] = data[offset + 3];

            // For example, bytes 00 00 01 00 read big-endian are reversed to 00 01 00 00, which
            // BitConverter reads as 256.
            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToInt32(buffer, 0);
        }

        public static int ParseInt32(this Stream stream, bool isBigEndian)
        {
            var buffer = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                int read = stream.ReadByte();
                if (read == -1)
                {
                    throw new EndOfStreamException();
                }
                buffer[i] = (byte)read;
            }
            if (isBigEndian)
            {
                Array.Reverse(buffer);
            }
            return BitConverter.ToInt32(buffer, 0);
        }
    }
}
