/*
 * Gives YCbCrImageDecoder the dispose pattern; Dispose() and the finalizer both reach
 * _CppDestructor, which deletes the three plane structs but not the pixel data they point at,
 * since that belongs to the Decoder.
 */
using System;

namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImageDecoder : IDisposable
    {
        
        private void NativeDestructor()
        {
            _CppDestructor();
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
        ~YCbCrImageDecoder()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the plane structs are already freed.
            GC.SuppressFinalize(this);
        }
    }
}
