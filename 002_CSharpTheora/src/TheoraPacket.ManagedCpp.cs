namespace CSharp_Theora
{
    public unsafe partial  class   TheoraPacket
    {

        ogg_packet* packet;

       
        private  void _CppDestructor()
        {
           // The packet's data pointer is read before the struct is deleted, since reading it
           // afterwards would touch freed memory.
           Module1.gm(packet->packet);
            Module1.delete(packet);
         
        }
    }
}
