// The program's images, sounds and shader sources. Each is a file in Properties/Resources, built
// in as an embedded resource named DRABEVEL.Properties.Resources.<file name>. The images are blank
// placeholders (32 x 32, transparent) and the sounds silent ones (0.1 s), standing in for the
// missing art.
using System.Drawing;
using System.IO;

namespace DRABEVEL.Properties
{
    /// <summary>
    /// Nothing is cached here. Every property opens its resource again, so each read pays for a
    /// fresh decode or copy.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The manifest name is the fixed prefix plus the file name with its extension, for example
        /// "DRABEVEL.Properties.Resources.rec.png". A name that was not built in throws
        /// FileNotFoundException instead of returning null, so a misspelled getter fails on its
        /// first use.
        /// </summary>
        private static Stream Open(string fileName)
        {
            Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("DRABEVEL.Properties.Resources." + fileName);
            if (stream == null) throw new FileNotFoundException("Resource not built in: " + fileName);
            return stream;
        }

        /// <summary>
        /// A new bitmap each time, as the callers dispose or hand on what they get.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            // The stream and the first decoded bitmap are both disposed on leaving, and only the
            // copy survives.
            using (Stream stream = Open(name + ".png"))
            using (Bitmap bitmap = new Bitmap(stream))
            {
                // Copied so the bitmap no longer needs the stream.
                return new Bitmap(bitmap);
            }
        }

        /// <summary>
        /// The cast relies on GetManifestResourceStream returning an UnmanagedMemoryStream for a
        /// resource embedded in a loaded assembly. Any other stream type would throw
        /// InvalidCastException here. The stream is not disposed here, so the caller owns it, and
        /// it starts at position 0.
        /// </summary>
        private static UnmanagedMemoryStream GetSound(string name)
        {
            return (UnmanagedMemoryStream)Open(name + ".wav");
        }

        /// <summary>
        /// Unlike GetBitmap and GetSound, the caller passes the extension, as the shader getters do
        /// with ".glsl". The whole resource is copied into a new array on every call, and no text
        /// decoding is done.
        /// </summary>
        private static byte[] GetBytes(string name)
        {
            using (Stream stream = Open(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
        /// <summary>
        /// Every read of a bitmap property decodes the PNG again and returns a new Bitmap. Two
        /// reads of AngleProtractor give two objects, and the caller disposes each of them.
        /// </summary>
        internal static Bitmap AngleProtractor { get { return GetBitmap("AngleProtractor"); } }
        internal static Bitmap BoneV2 { get { return GetBitmap("BoneV2"); } }
        internal static Bitmap BoneV2_Selected { get { return GetBitmap("BoneV2_Selected"); } }
        internal static Bitmap BoneV3_Black { get { return GetBitmap("BoneV3_Black"); } }
        internal static Bitmap BoneV3_Blue { get { return GetBitmap("BoneV3_Blue"); } }
        internal static Bitmap BoneV3_Blue_2 { get { return GetBitmap("BoneV3_Blue_2"); } }
        internal static Bitmap BoneV3_Gray { get { return GetBitmap("BoneV3_Gray"); } }
        internal static Bitmap Depth3D { get { return GetBitmap("Depth3D"); } }
        internal static Bitmap Depth3D_BodySelected { get { return GetBitmap("Depth3D_BodySelected"); } }
        internal static Bitmap Depth3D_NoEnable { get { return GetBitmap("Depth3D_NoEnable"); } }
        internal static Bitmap Depth3D_Selected { get { return GetBitmap("Depth3D_Selected"); } }
        internal static Bitmap EvaluationEdit { get { return GetBitmap("EvaluationEdit"); } }
        internal static Bitmap EvaluationView { get { return GetBitmap("EvaluationView"); } }
        internal static Bitmap FingerPaint_Number2 { get { return GetBitmap("FingerPaint_Number2"); } }
        internal static Bitmap FrameMark { get { return GetBitmap("FrameMark"); } }
        internal static Bitmap FrameMark_NotSelected { get { return GetBitmap("FrameMark_NotSelected"); } }
        internal static Bitmap Fusion { get { return GetBitmap("Fusion"); } }
        internal static Bitmap Fusion_Selected { get { return GetBitmap("Fusion_Selected"); } }
        internal static Bitmap GuideLineB { get { return GetBitmap("GuideLineB"); } }
        internal static Bitmap GuideLineB_Selected { get { return GetBitmap("GuideLineB_Selected"); } }
        internal static Bitmap KINECT { get { return GetBitmap("KINECT"); } }
        internal static Bitmap KINECT_NOT_ADVICE { get { return GetBitmap("KINECT_NOT_ADVICE"); } }
        internal static Bitmap KagamiV2 { get { return GetBitmap("KagamiV2"); } }
        internal static Bitmap KagamiV2_Selected { get { return GetBitmap("KagamiV2_Selected"); } }
        internal static Bitmap Mark { get { return GetBitmap("Mark"); } }
        internal static Bitmap Mark_Selected { get { return GetBitmap("Mark_Selected"); } }
        internal static Bitmap MicNote_Add_Blue_ { get { return GetBitmap("MicNote_Add_Blue_"); } }
        internal static Bitmap MicNote_Add_White_ { get { return GetBitmap("MicNote_Add_White_"); } }
        internal static Bitmap MicNote_Play_Blue_ { get { return GetBitmap("MicNote_Play_Blue_"); } }
        internal static Bitmap MicNote_Play_White_ { get { return GetBitmap("MicNote_Play_White_"); } }
        internal static Bitmap PLY { get { return GetBitmap("PLY"); } }
        internal static Bitmap PLY_Live { get { return GetBitmap("PLY_Live"); } }
        internal static Bitmap Protractor { get { return GetBitmap("Protractor"); } }
        internal static Bitmap Protractor_Selected { get { return GetBitmap("Protractor_Selected"); } }
        internal static Bitmap SubScreen { get { return GetBitmap("SubScreen"); } }
        internal static Bitmap SubScreen_Activated { get { return GetBitmap("SubScreen_Activated"); } }
        internal static Bitmap Trash_can { get { return GetBitmap("Trash_can"); } }
        internal static Bitmap Trash_can_Selected { get { return GetBitmap("Trash_can_Selected"); } }
        internal static Bitmap anglePortait360 { get { return GetBitmap("anglePortait360"); } }
        internal static Bitmap arrowLeft { get { return GetBitmap("arrowLeft"); } }
        internal static Bitmap arrowRight { get { return GetBitmap("arrowRight"); } }
        internal static Bitmap playcontrol_pause { get { return GetBitmap("playcontrol_pause"); } }
        internal static Bitmap playcontrol_play { get { return GetBitmap("playcontrol_play"); } }
        internal static Bitmap playcontrol_stop { get { return GetBitmap("playcontrol_stop"); } }
        internal static Bitmap privacyModo { get { return GetBitmap("privacyModo"); } }
        internal static Bitmap privacyModo_NoEnable { get { return GetBitmap("privacyModo_NoEnable"); } }
        internal static Bitmap privacyModo_Selected { get { return GetBitmap("privacyModo_Selected"); } }
        internal static Bitmap rec { get { return GetBitmap("rec"); } }
        internal static Bitmap viewControler { get { return GetBitmap("viewControler"); } }
        internal static Bitmap viewControlerDisable { get { return GetBitmap("viewControlerDisable"); } }
        internal static Bitmap viewControlerSelect { get { return GetBitmap("viewControlerSelect"); } }
        /// <summary>
        /// The property name has a prefix that the resource file name lacks. Renaming the property
        /// leaves the resource name as it is, and renaming the file breaks only this getter.
        /// </summary>
        internal static Bitmap 所作美RangeOfMotion_Report_GraphBackground { get { return GetBitmap("RangeOfMotion_Report_GraphBackground"); } }
        internal static Bitmap wait1 { get { return GetBitmap("wait1"); } }
        internal static Bitmap wait2 { get { return GetBitmap("wait2"); } }
        internal static Bitmap wait3 { get { return GetBitmap("wait3"); } }
        internal static Bitmap wait4 { get { return GetBitmap("wait4"); } }
        internal static Bitmap wait5 { get { return GetBitmap("wait5"); } }
        internal static Bitmap wait6 { get { return GetBitmap("wait6"); } }
        internal static Bitmap wait7 { get { return GetBitmap("wait7"); } }
        internal static Bitmap wait8 { get { return GetBitmap("wait8"); } }

        // Sounds (silent placeholders), as streams for SoundPlayer.
        internal static UnmanagedMemoryStream CameraShutter { get { return GetSound("CameraShutter"); } }
        internal static UnmanagedMemoryStream 所作美RangeOfMotion_Completed { get { return GetSound("RangeOfMotion_Completed"); } }
        /// <summary>
        /// Here the property and the file name match, so the non-ASCII characters are part of the
        /// manifest name and must stay identical in both places.
        /// </summary>
        internal static UnmanagedMemoryStream 計測に失敗しました { get { return GetSound("計測に失敗しました"); } }

        internal static byte[] vertexShader { get { return GetBytes("vertexShader.glsl"); } }
        internal static byte[] geometryShader { get { return GetBytes("geometryShader.glsl"); } }
        internal static byte[] fragmentShader { get { return GetBytes("fragmentShader.glsl"); } }
        internal static byte[] vertexShader_Points { get { return GetBytes("vertexShader_Points.glsl"); } }
        internal static byte[] fragmentShader_Points { get { return GetBytes("fragmentShader_Points.glsl"); } }
    }
}
