namespace CSharp_Theora
{
    public unsafe partial  class YCbCrImage
    {
         /// <summary>
         /// Frame dimensions stored next to the three native planes.
         /// </summary>
         public int Width;
         public int Height;

        
         /// <summary>
         /// One native plane per channel: luma first, then blue and red chroma.
         /// </summary>
         internal th_img_plane* Y;
         internal th_img_plane* Cb;
         internal th_img_plane* Cr;

       
       
   
    }
}
