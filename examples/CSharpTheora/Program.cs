// Encodes a small BGR32 gradient to one Theora packet, decodes it and prints the difference.
using System;
using System.Runtime.InteropServices;
using CSharp_Theora;

const int width = 64, height = 48;
byte[] picture = new byte[4 * width * height];
for (int y = 0; y < height; y++)
    for (int x = 0; x < width; x++)
    {
        int i = 4 * (y * width + x);
        picture[i] = (byte)(255 * y / (height - 1));     // blue
        picture[i + 1] = (byte)(128 + y);                 // green
        picture[i + 2] = (byte)(255 * x / (width - 1));  // red
        picture[i + 3] = 255;
    }

using var encoder = new Encoder(width, height);
var packets = new TheoraPacket[10];
GCHandle pinned = GCHandle.Alloc(picture, GCHandleType.Pinned);
using (YCbCrImage image = YCbCrImage.CreateFromBGR32(pinned.AddrOfPinnedObject(), width, height))
    encoder.Encode(image, packets);
pinned.Free();
byte[] data = packets[0].ToArray();
Console.WriteLine($"{width}x{height} BGR32 picture: {picture.Length} bytes, {encoder.GetHeader().Count} header packets, frame packet {data.Length} bytes");

using var decoder = new Decoder(width, height, encoder.GetHeader());
using var decoded = new YCbCrImageDecoder(width, height);
decoder.Decode(new TheoraPacket(data), decoded);
byte[] output = new byte[4 * width * height];
decoded.ToBGR32(output);

int max = 0;
long sum = 0;
for (int i = 0; i < output.Length; i++)
{
    if (i % 4 == 3) continue;
    int d = Math.Abs(output[i] - picture[i]);
    max = Math.Max(max, d);
    sum += d;
}
Console.WriteLine($"decoded: mean difference {sum / (3.0 * width * height):F2}, largest {max} (of 255)");
