/*
 * Configures and runs a libtheora encoder. The constructor fills a th_info, allocates the context
 * and drains th_encode_flushheader into a TheoraHeader that a Decoder must read first. Encode
 * points the reused inData buffer at an image's planes, submits it and drains every packet the
 * frame produced. Each packet is copied into a TheoraPacket because libtheora reuses the
 * ogg_packet memory on its next call.
 */
using System.Text;

namespace CSharp_Theora
{
    public unsafe partial class Encoder
    {

        th_enc_ctx* encoder;
        th_info* format;
        th_comment* comment;

        th_ycbcr_buffer* inData;

        TheoraHeader header;

        /// <summary>
        /// A 4:2:0 encoder for width x height frames (padded to multiples of 16, 30 fps, a key
        /// frame at least every 64 frames); header holds the stream's header packets.
        /// </summary>
        public Encoder(int width, int height)
        {
            format = Native.New<th_info>();
            Native.th_info_init(format);
            // Rounds up to a multiple of 16 because Theora codes whole 16x16 macroblocks: width
            // 100 gives (100+15)&~15 = 112, while pic_width keeps the visible 100.
            format->frame_width = (uint)(width + 15 & ~15);
            format->frame_height = (uint)(height + 15 & ~15);
            format->pic_width = (uint)width;
            format->pic_height = (uint)height;
            format->fps_numerator = 30;
            format->fps_denominator = 1;
            // Quality uses libtheora's 0 to 63 scale.
            format->quality = 48;
            // A shift of 6 leaves 6 granule-position bits to count frames since the last key
            // frame, so key frames are at most 2^6 = 64 frames apart.
            format->keyframe_granule_shift = 6;
            comment = Native.New<th_comment>();
            Native.th_comment_init(comment);
            inData = Native.New<th_ycbcr_buffer>();
            encoder = Native.th_encode_alloc(format);
            if (encoder == null) throw new System.ArgumentException("th_encode_alloc failed for " + width + "x" + height);
            header = new TheoraHeader();
            ogg_packet op;
            int r;
            // th_encode_flushheader returns a positive value for each header packet, 0 once all
            // are out, and a negative code on failure, which the Check below receives.
            while ((r = Native.th_encode_flushheader(encoder, comment, &op)) > 0)
                header.Add(new TheoraPacket(&op));
            Native.Check(r, "th_encode_flushheader");
        }

        /// <summary>
        /// Encodes one frame; its packets go to packets[0], packets[1], ... (one per frame).
        /// </summary>
        public void Encode(YCbCrImage image, TheoraPacket[] packets)
        {
            // Only the plane descriptors are copied; inData then refers to the image's own pixel
            // memory.
            inData->Y = *image.Y;
            inData->Cb = *image.Cb;
            inData->Cr = *image.Cr;
            Native.Check(Native.th_encode_ycbcr_in(encoder, inData), "th_encode_ycbcr_in");
            ogg_packet op;
            int r, n = 0;
            // Flag 0 marks this as not the last frame; n restarts at 0 on each call, so packets[]
            // must have room for all of one frame's packets.
            while ((r = Native.th_encode_packetout(encoder, 0, &op)) > 0)
                packets[n++] = new TheoraPacket(&op);
            Native.Check(r, "th_encode_packetout");
        }

        private void _CppDestructor()
        {
            // Each release is guarded and its pointer nulled, so a repeated call frees nothing
            // twice.
            if (encoder != null)
            {
                Native.th_encode_free(encoder);
                encoder = null;
            }
           if (format != null)
           {
               Native.th_info_clear(format);
          
               Native.delete(format);
               format = null;
           }
           
           if (comment != null)
           {
               Native.th_comment_clear(comment);
               Native.delete(comment);
               comment = null;
           }
            if (inData != null)
            {
                Native.free(inData);
                inData = null;
            }
        }
    }
}
