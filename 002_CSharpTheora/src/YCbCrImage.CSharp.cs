/*
 * Gives YCbCrImage the dispose pattern; Dispose() and the finalizer both end in _CppDestructor,
 * which frees the three planes and their buffers and returns early once Y is null.
 */
using System;

namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImage : IDisposable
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
        ~YCbCrImage()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the native memory is already released.
            GC.SuppressFinalize(this);
        }
    }
}
