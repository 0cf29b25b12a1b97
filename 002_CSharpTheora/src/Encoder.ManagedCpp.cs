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

        /// <summary>
        /// A 4:2:0 encoder for width x height frames (padded to multiples of 16, 30 fps, a key
        /// frame at least every 64 frames); header holds the stream's header packets.
        /// </summary>
        public Encoder(int width, int height)
        {
            format = Module1.New<th_info>();
            Module1.th_info_init(format);
            format->frame_width = (uint)(width + 15 & ~15);
            format->frame_height = (uint)(height + 15 & ~15);
            format->pic_width = (uint)width;
            format->pic_height = (uint)height;
            format->fps_numerator = 30;
            format->fps_denominator = 1;
            format->quality = 48;
            format->keyframe_granule_shift = 6;
            comment = Module1.New<th_comment>();
            Module1.th_comment_init(comment);
            inData = Module1.New<a.c>();
            encoder = Module1.th_encode_alloc(format);
            if (encoder == null) throw new System.ArgumentException("th_encode_alloc failed for " + width + "x" + height);
            header = new TheoraHeader();
            ogg_packet op;
            int r;
            while ((r = Module1.th_encode_flushheader(encoder, comment, &op)) > 0)
                header.Add(new TheoraPacket(&op));
            Module1.Check(r, "th_encode_flushheader");
        }

        /// <summary>
        /// Encodes one frame; its packets go to packets[0], packets[1], ... (one per frame).
        /// </summary>
        public void Encode(YCbCrImage image, TheoraPacket[] packets)
        {
            inData->Y = *image.Y;
            inData->Cb = *image.Cb;
            inData->Cr = *image.Cr;
            Module1.Check(Module1.th_encode_ycbcr_in(encoder, inData), "th_encode_ycbcr_in");
            ogg_packet op;
            int r, n = 0;
            while ((r = Module1.th_encode_packetout(encoder, 0, &op)) > 0)
                packets[n++] = new TheoraPacket(&op);
            Module1.Check(r, "th_encode_packetout");
        }

        private void _CppDestructor()
        {
            if (encoder != null)
            {
                Module1.th_encode_free(encoder);
                encoder = null;
            }
           // The info and comment contents are cleared before their structs are deleted, because
           // the structs must still be valid at that point.
           if (format != null)
           {
               Module1.th_info_clear(format);
          
               Module1.delete(format);
               format = null;
           }
           
           if (comment != null)
           {
               Module1.th_comment_clear(comment);
               Module1.delete(comment);
               comment = null;
           }
            if (inData != null)
            {
                Module1.gm(inData);
                inData = null;
            }
        }
    }
}
