using System.Text;

namespace CSharp_Theora
{
    public unsafe partial class  Decoder
    {
        /// <summary>
        /// Native stream info, comment and decoder context kept for this decoder.
        /// </summary>
        th_info* format;
        th_comment* comment;
        th_dec_ctx* decoder;
     
    }
}
