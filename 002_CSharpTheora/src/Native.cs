using System;
using System.Runtime.InteropServices;

namespace CSharp_Theora
{
    // Native structs of libtheora and libogg (Linux x86-64 layout: C long is 64 bits).
    [StructLayout(LayoutKind.Sequential)]
    public struct th_info
    {
        public byte version_major, version_minor, version_subminor;
        public uint frame_width, frame_height, pic_width, pic_height, pic_x, pic_y;
        public uint fps_numerator, fps_denominator, aspect_numerator, aspect_denominator;
        public int colorspace, pixel_fmt, target_bitrate, quality, keyframe_granule_shift;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct th_comment
    {
        public byte** user_comments;
        public int* comment_lengths;
        public int comments;
        public byte* vendor;
    }

    public struct th_enc_ctx { }
    public struct th_dec_ctx { }
    public struct th_setup_info { }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct ogg_packet
    {
        public byte* packet;
        public nint bytes, b_o_s, e_o_s;
        public long granulepos, packetno;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct th_img_plane
    {
        public int width, height, stride;
        public byte* data;
    }

    /// <summary>The three planes of a picture, luma first.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct th_ycbcr_buffer
    {
        public th_img_plane Y, Cb, Cr;
    }

    internal static unsafe class Native
    {
        const string Enc = "libtheoraenc.so.1", Dec = "libtheoradec.so.1";

        // libtheoraenc takes th_info/th_comment helpers from libtheoradec without linking it, so
        // libtheoradec's symbols are made global before libtheoraenc loads.
        static Native()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) dlopen(Dec, 0x102); // RTLD_NOW | RTLD_GLOBAL
        }

        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);

        [DllImport(Dec)] internal static extern void th_info_init(th_info* info);
        [DllImport(Dec)] internal static extern void th_info_clear(th_info* info);
        [DllImport(Dec)] internal static extern void th_comment_init(th_comment* tc);
        [DllImport(Dec)] internal static extern void th_comment_clear(th_comment* tc);

        [DllImport(Enc)] internal static extern th_enc_ctx* th_encode_alloc(th_info* info);
        [DllImport(Enc)] internal static extern void th_encode_free(th_enc_ctx* enc);
        [DllImport(Enc)] internal static extern int th_encode_flushheader(th_enc_ctx* enc, th_comment* tc, ogg_packet* op);
        [DllImport(Enc)] internal static extern int th_encode_ycbcr_in(th_enc_ctx* enc, th_ycbcr_buffer* ycbcr);
        [DllImport(Enc)] internal static extern int th_encode_packetout(th_enc_ctx* enc, int last, ogg_packet* op);

        [DllImport(Dec)] internal static extern int th_decode_headerin(th_info* info, th_comment* tc, th_setup_info** setup, ogg_packet* op);
        [DllImport(Dec)] internal static extern th_dec_ctx* th_decode_alloc(th_info* info, th_setup_info* setup);
        [DllImport(Dec)] internal static extern void th_setup_free(th_setup_info* setup);
        [DllImport(Dec)] internal static extern int th_decode_packetin(th_dec_ctx* dec, ogg_packet* op, long* granpos);
        [DllImport(Dec)] internal static extern int th_decode_ycbcr_out(th_dec_ctx* dec, th_ycbcr_buffer* ycbcr);
        [DllImport(Dec)] internal static extern void th_decode_free(th_dec_ctx* dec);

        /// <summary>A zeroed native struct; freed with delete.</summary>
        internal static T* New<T>() where T : unmanaged
        {
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *p = default;
            return p;
        }

        /// <summary>A native copy of count bytes; freed with free.</summary>
        internal static byte* Copy(byte* source, long count)
        {
            byte* p = (byte*)Marshal.AllocHGlobal((IntPtr)Math.Max(count, 1));
            Buffer.MemoryCopy(source, p, count, count);
            return p;
        }

        internal static void delete(void* p) => Marshal.FreeHGlobal((IntPtr)p);
        internal static void free(void* p) => Marshal.FreeHGlobal((IntPtr)p);

        internal static void Check(int result, string call)
        {
            if (result < 0) throw new InvalidOperationException(call + " failed: " + result);
        }
    }
}
