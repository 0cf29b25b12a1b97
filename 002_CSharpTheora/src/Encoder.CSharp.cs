/*
 * Exposes the header packets the constructor collected and gives Encoder the dispose pattern.
 * Dispose() and the finalizer both reach _CppDestructor, which nulls each pointer it frees, so it
 * can run more than once.
 */
using System;
using System.Text;

namespace CSharp_Theora
{
    public unsafe partial class Encoder : IDisposable
    {
        public TheoraHeader GetHeader()
        {
            // Returns the same instance every time, so disposing its packets affects every later
            // caller.
            return header;
        }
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
        ~Encoder()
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
