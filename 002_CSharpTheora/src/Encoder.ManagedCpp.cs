using System.Text;

namespace CSharp_Theora
{
    public unsafe partial class Encoder
    {

        th_enc_ctx* encoder;
        th_info* format;
        th_comment* comment;

        a.c* inData;

        TheoraHeader header;

        private void _CppDestructor()
        {
            Module1.th_encode_free(encoder);
           // The info and comment contents are cleared before their structs are deleted, because
           // the structs must still be valid at that point.
           Module1.th_info_clear(format);
          
            Module1.delete(format);
           
           Module1.th_comment_clear(comment);
            Module1.delete(comment);
            Module1.gm(inData);
        }
    }
}
