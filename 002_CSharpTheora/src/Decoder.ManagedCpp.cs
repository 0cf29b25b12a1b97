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
     
        /// <summary>
        /// A decoder set up from an encoder's header packets; the frame size comes from them.
        /// </summary>
        public Decoder(int width, int height, TheoraHeader header)
        {
            format = Module1.New<th_info>();
            Module1.th_info_init(format);
            comment = Module1.New<th_comment>();
            Module1.th_comment_init(comment);
            th_setup_info* setup = null;
            for (int i = 0; i < header.Count; i++)
                Module1.Check(Module1.th_decode_headerin(format, comment, &setup, header.Headers[i].To_Ogg_Packet()), "th_decode_headerin");
            decoder = Module1.th_decode_alloc(format, setup);
            Module1.th_setup_free(setup);
            if (decoder == null) throw new System.ArgumentException("incomplete Theora header");
        }

        /// <summary>
        /// Decodes one packet into image; its planes point into this decoder's buffers until the
        /// next Decode.
        /// </summary>
        public void Decode(TheoraPacket packet, YCbCrImageDecoder image)
        {
            Module1.Check(Module1.th_decode_packetin(decoder, packet.To_Ogg_Packet(), null), "th_decode_packetin");
            a.c buffer;
            Module1.Check(Module1.th_decode_ycbcr_out(decoder, &buffer), "th_decode_ycbcr_out");
            *image.Y = buffer.Y;
            *image.Cb = buffer.Cb;
            *image.Cr = buffer.Cr;
        }

        private void _CppDestructor()
        {
            if (format == null) return;
            Module1.th_decode_free(decoder);
            Module1.th_info_clear(format);
            Module1.delete(format);
            Module1.th_comment_clear(comment);
            Module1.delete(comment);
            decoder = null; format = null; comment = null;
        }
    }
}
