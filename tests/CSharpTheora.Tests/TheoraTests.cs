/*
 * Tests the Theora codec wrapper by round trip and by resource handling: gradient BGRA pictures
 * become YCbCr images, are encoded and decoded, and are compared back byte by byte within a
 * tolerance. The other tests check the header's fifty-packet limit and that native memory is freed
 * once, whether objects are disposed twice or left to finalizers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CSharp_Theora;
using Xunit;

public class TheoraTests
{
    // Odd size: not a multiple of 16, odd chroma edge.
    const int W = 50, H = 31;

    /// <summary>
    /// Each pixel takes four bytes: the first is 8*y (0 to 240), the second 60+2x+shift, the third
    /// 4x and the fourth 255, which the comparison skips. The largest shift used, 50, gives at most
    /// 60+98+50 = 208, so no byte wraps.
    /// </summary>
    static byte[] Picture(int shift)
    {
        byte[] p = new byte[4 * W * H];
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
            {
                int i = 4 * (y * W + x);
                p[i] = (byte)(8 * y);
                p[i + 1] = (byte)(60 + 2 * x + shift);
                p[i + 2] = (byte)(4 * x);
                p[i + 3] = 255;
            }
        return p;
    }

    static YCbCrImage Image(byte[] picture)
    {
        // The array is pinned only for the duration of this call, so its address cannot move while
        // it is read.
        GCHandle h = GCHandle.Alloc(picture, GCHandleType.Pinned);
        try { return YCbCrImage.CreateFromBGR32(h.AddrOfPinnedObject(), W, H); }
        finally { h.Free(); }
    }

    // BodyFile's way: each block of frames from its own encoder, played back by one decoder
    // set up from a fresh encoder's header that is disposed at once.
    [Fact]
    public void FramesOfSeveralBlocksDecodeBackToThePictures()
    {
        var pictures = new List<byte[]>();
        var stored = new List<byte[]>();
        var packets = new TheoraPacket[10];
        for (int block = 0; block < 2; block++)
        {
            var encoder = new Encoder(W, H);
            for (int f = 0; f < 3; f++)
            {
                // The shifts 0, 10 and 20 in block 0 and 30, 40 and 50 in block 1 make every frame
                // differ.
                byte[] picture = Picture(10 * (3 * block + f));
                using (YCbCrImage image = Image(picture))
                    encoder.Encode(image, packets);
                pictures.Add(picture);
                // Only the first packet that each Encode call fills is kept as that frame's data.
                stored.Add(packets[0].ToArray());
            }
            encoder.Dispose();
        }

        var header = new Encoder(W, H);
        using var decoder = new Decoder(W, H, header.GetHeader());
        // The header's encoder is disposed before any frame is decoded, so decoding has to go on
        // without it.
        header.Dispose();
        using var decoded = new YCbCrImageDecoder(W, H);
        for (int f = 0; f < stored.Count; f++)
        {
            decoder.Decode(new TheoraPacket(stored[f]), decoded);
            byte[] output = new byte[4 * W * H];
            decoded.ToBGR32(output);
            long sum = 0;
            for (int i = 0; i < output.Length; i++)
                if (i % 4 != 3)
                {
                    int d = Math.Abs(output[i] - pictures[f][i]);
                    Assert.True(d <= 40, $"frame {f} byte {i}: {output[i]} vs {pictures[f][i]}");
                    sum += d;
                }
            // The sum bound keeps the mean per colour byte below 4: 50 by 31 pixels give 4650
            // colour bytes and a limit of 18600, while any single byte may still be off by up to
            // 40.
            Assert.True(sum < 4 * 3 * W * H, $"frame {f}: mean difference {sum / (3.0 * W * H)}");
        }
    }

    [Fact]
    public void HeaderHoldsFiftyPacketsAndRefusesTheFiftyFirst()
    {
        var header = new TheoraHeader();
        var packet = new TheoraPacket(new byte[1]);
        for (int i = 0; i < 50; i++) header.Add(packet);
        Assert.Throws<IndexOutOfRangeException>(() => header.Add(packet));
        Assert.Equal(50, header.Count);
    }

    /// <summary>
    /// NoInlining keeps these objects local to this frame, so once it returns nothing refers to
    /// them and the test's collections can reclaim them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void LeaveToFinalizers(bool dispose)
    {
        var encoder = new Encoder(W, H);
        var packets = new TheoraPacket[10];
        YCbCrImage image = Image(Picture(0));
        encoder.Encode(image, packets);
        var decoder = new Decoder(W, H, encoder.GetHeader());
        var decoded = new YCbCrImageDecoder(W, H);
        var packet = new TheoraPacket(packets[0].ToArray());
        decoder.Decode(packet, decoded);
        // Disposed twice: the second Dispose frees nothing again.
        for (int i = 0; dispose && i < 2; i++)
        {
            decoded.Dispose();
            decoder.Dispose();
            packet.Dispose();
            packets[0].Dispose();
            image.Dispose();
            encoder.Dispose();
        }
    }

    // Native memory is freed once on either path: a double or foreign free aborts the test run.
    [Fact]
    public void DisposeAndFinalizerPathsFreeNativeMemoryOnce()
    {
        LeaveToFinalizers(true);
        LeaveToFinalizers(false);
        // Two rounds are needed because objects reachable from an object awaiting finalization
        // survive until a later collection.
        for (int i = 0; i < 2; i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
