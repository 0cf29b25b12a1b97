/*
 * Wraps libtheora decoding. The constructor feeds each stored header packet to th_decode_headerin
 * to fill format, comment and a setup table, then builds the decoding context from them. Decode
 * pushes one data packet in and hands the decoded frame's plane descriptors to a
 * YCbCrImageDecoder. _CppDestructor releases the native state.
 */
using System.Text;

namespace CSharp_Theora
{
    public unsafe partial class  Decoder
    {
        th_info* format;
        th_comment* comment;
        th_dec_ctx* decoder;
     
        /// <summary>
        /// A decoder set up from an encoder's header packets; the frame size comes from them.
        /// </summary>
        public Decoder(int width, int height, TheoraHeader header)
        {
            format = Native.New<th_info>();
            Native.th_info_init(format);
            comment = Native.New<th_comment>();
            Native.th_comment_init(comment);
            th_setup_info* setup = null;
            // Headers must come in stream order; libtheora builds the setup table across these
            // calls, so setup stays null until the setup header has been read.
            for (int i = 0; i < header.Count; i++)
                Native.Check(Native.th_decode_headerin(format, comment, &setup, header.Headers[i].To_Ogg_Packet()), "th_decode_headerin");
            decoder = Native.th_decode_alloc(format, setup);
            // The setup table is needed only by th_decode_alloc, so it is freed right after,
            // whether or not allocation succeeded.
            Native.th_setup_free(setup);
            if (decoder == null) throw new System.ArgumentException("incomplete Theora header");
        }

        /// <summary>
        /// Decodes one packet into image; its planes point into this decoder's buffers until the
        /// next Decode.
        /// </summary>
        public void Decode(TheoraPacket packet, YCbCrImageDecoder image)
        {
            Native.Check(Native.th_decode_packetin(decoder, packet.To_Ogg_Packet(), null), "th_decode_packetin");
            th_ycbcr_buffer buffer;
            // Only the three th_img_plane structs are copied into image; no pixel data moves.
            Native.Check(Native.th_decode_ycbcr_out(decoder, &buffer), "th_decode_ycbcr_out");
            *image.Y = buffer.Y;
            *image.Cb = buffer.Cb;
            *image.Cr = buffer.Cr;
        }

        private void _CppDestructor()
        {
            // format serves as the released flag: it is nulled with the others below, so a second
            // call returns here.
            if (format == null) return;
            Native.th_decode_free(decoder);
            Native.th_info_clear(format);
            Native.delete(format);
            Native.th_comment_clear(comment);
            Native.delete(comment);
            decoder = null; format = null; comment = null;
        }
    }
}
