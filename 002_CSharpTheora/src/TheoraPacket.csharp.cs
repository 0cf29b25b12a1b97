/*
 * Gives TheoraPacket the dispose pattern and hands its native ogg_packet to libtheora calls.
 * _CppDestructor frees the copied data and the struct, then returns early once packet is null.
 */
using System;

namespace CSharp_Theora
{
    public unsafe partial  class   TheoraPacket : IDisposable
    {
        
     
       
        private void NativeDestructor()
        {
             _CppDestructor();
        }
        /// <summary>
        /// Returns the owned pointer without copying; it is null after Dispose, so callers must not
        /// keep it past that.
        /// </summary>
        public ogg_packet* To_Ogg_Packet()
        {
            return packet;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean disposing)
        {
            if (disposing)
            {
                NativeDestructor();
            }
            else
            {
                _CppDestructor();
            }
        }
        ~TheoraPacket()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
