// Replacement for the LZ4 codec assembly's LZ4.LZ4Codec (Wrap/Unwrap: a compressed block that carries its
// own lengths). It hands the work on to K4os.Compression.LZ4's self-describing LZ4Pickler format.
using K4os.Compression.LZ4;

namespace LZ4
{
    public static class LZ4Codec
    {
        // Compresses the whole of input into one block that Unwrap can expand without knowing its size.
        public static byte[] Wrap(byte[] input) => LZ4Pickler.Pickle(input);

        // Expands a block made by Wrap, starting at inputOffset.
        public static byte[] Unwrap(byte[] input, int inputOffset = 0) =>
            LZ4Pickler.Unpickle(input, inputOffset, input.Length - inputOffset);
    }
}
