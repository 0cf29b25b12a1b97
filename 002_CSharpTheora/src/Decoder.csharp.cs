/*
 * Gives Decoder the dispose pattern; Dispose() and the finalizer both end in _CppDestructor, which
 * frees the native libtheora state and ignores repeat calls.
 */
using System;
using System.Text;

namespace CSharp_Theora
{
    public unsafe partial  class Decoder : IDisposable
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
        ~Decoder()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the native state is already gone, so the finalizer is
            // suppressed instead of running again.
            GC.SuppressFinalize(this);
        }
    }
}
