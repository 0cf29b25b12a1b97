namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImageDecoder
    {
         public int Width;
         public int Height;

        
         internal th_img_plane* Y;
         internal th_img_plane* Cb;
         internal th_img_plane* Cr;
        /// <summary>
        /// Releases each of the three plane structs with its own delete call.
        /// </summary>
        private void _CppDestructor()
        {
            Module1.delete(Y);
            Module1.delete(Cb);
            Module1.delete(Cr);
        }

    }
}
