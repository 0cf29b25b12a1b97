// Replacement for the LZ4 codec assembly's LZ4.LZ4Codec (Wrap/Unwrap), keeping that assembly's layout:
// uint32 uncompressed length, uint32 stored length, then the LZ4 block, or the bytes as they are when
// compressing does not make them smaller (then both lengths are equal). The block itself is made and read
// by K4os.Compression.LZ4's LZ4Codec.Encode/Decode.
using System;
using System.IO;

namespace LZ4
{
    public static class LZ4Codec
    {
        // Compresses the whole of input into one block that Unwrap can expand without knowing its size.
        public static byte[] Wrap(byte[] input)
        {
            var block = new byte[input.Length];
            int stored = K4os.Compression.LZ4.LZ4Codec.Encode(input, 0, input.Length, block, 0, block.Length);
            if (stored <= 0 || stored >= input.Length)
            {
                block = input;
                stored = input.Length;
            }
            var output = new byte[8 + stored];
            BitConverter.GetBytes((uint)input.Length).CopyTo(output, 0);
            BitConverter.GetBytes((uint)stored).CopyTo(output, 4);
            Buffer.BlockCopy(block, 0, output, 8, stored);
            return output;
        }

        // Expands a block made by Wrap, starting at inputOffset.
        public static byte[] Unwrap(byte[] input, int inputOffset = 0)
        {
            int length = (int)BitConverter.ToUInt32(input, inputOffset);
            int stored = (int)BitConverter.ToUInt32(input, inputOffset + 4);
            var output = new byte[length];
            if (stored == length)
                Buffer.BlockCopy(input, inputOffset + 8, output, 0, length);
            else if (K4os.Compression.LZ4.LZ4Codec.Decode(input, inputOffset + 8, stored, output, 0, length) != length)
                throw new InvalidDataException("LZ4 block is corrupt");
            return output;
        }
    }
}
