namespace CSharp_Theora
{
    public unsafe partial  class   TheoraPacket
    {

        ogg_packet* packet;

        /// <summary>A data packet holding its own native copy of data.</summary>
        public TheoraPacket(byte[] data)
        {
            ogg_packet op = default(ogg_packet);
            op.bytes = data.Length;
            op.granulepos = -1;
            fixed (byte* p = data)
            {
                op.packet = p;
                Init(&op);
            }
        }

        /// <summary>A copy of a packet that libtheora owns (its data is valid only until its next call).</summary>
        internal TheoraPacket(ogg_packet* source)
        {
            Init(source);
        }

        private void Init(ogg_packet* source)
        {
            packet = Native.New<ogg_packet>();
            *packet = *source;
            packet->packet = Native.Copy(source->packet, source->bytes);
        }

        public byte[] ToArray()
        {
            byte[] data = new byte[(int)packet->bytes];
            System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)packet->packet, data, 0, data.Length);
            return data;
        }
       
        private  void _CppDestructor()
        {
           // The packet's data pointer is read before the struct is deleted, since reading it
           // afterwards would touch freed memory.
           if (packet == null) return;
           Native.free(packet->packet);
            Native.delete(packet);
            packet = null;
         
        }
    }
}
