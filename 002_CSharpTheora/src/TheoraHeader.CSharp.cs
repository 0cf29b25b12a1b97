/*
 * Collects header packets in order in a fixed 50-slot array; Count is the number filled, and
 * Decoder reads Headers[0..Count).
 */
namespace CSharp_Theora
{
    public unsafe partial class TheoraHeader
    {
        public TheoraPacket[] Headers;
        public int Count;
     

        public TheoraHeader()
        {
            Headers = new TheoraPacket[50];
            Count = 0;
        }

        public void Add(TheoraPacket headerPacket)
        {
            Headers[Count] = headerPacket;
            Count = Count + 1;
        }
    }


}
