using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DRABEVEL.Lib
{
    /// <summary>
    /// Reads a name written in kanji as katakana, through the Japanese IME of Windows (the
    /// IFELanguage COM interface of "MSIME.Japan"). Throws when that IME is not installed.
    /// </summary>
    public class KanjiToKatakana : IDisposable
    {
        [ComImport]
        [Guid("019F7152-E6DB-11d0-83C3-00C04FDDB82E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFELanguage
        {
            int Open();
            int Close();
            int GetJMorphResult(uint dwRequest, uint dwCMode, int cwchInput, [MarshalAs(UnmanagedType.LPWStr)] string pwchInput, IntPtr pfCInfo, out object ppResult);
            int GetConversionModeCaps(ref uint pdwCaps);
            int GetPhonetic([MarshalAs(UnmanagedType.BStr)] string @string, int start, int length, [MarshalAs(UnmanagedType.BStr)] out string result);
        }

        private IFELanguage ifeLanguage;

        public KanjiToKatakana()
        {
            Type type = Type.GetTypeFromProgID("MSIME.Japan");
            if (type == null) throw new NotSupportedException("The Japanese IME (MSIME.Japan) is not available.");
            ifeLanguage = (IFELanguage)Activator.CreateInstance(type);
            Marshal.ThrowExceptionForHR(ifeLanguage.Open());
        }

        /// <summary>
        /// The reading of the text in katakana.
        /// </summary>
        public string GetYomi(string text)
        {
            string yomi;
            Marshal.ThrowExceptionForHR(ifeLanguage.GetPhonetic(text, 1, -1, out yomi));
            // The IME answers in hiragana; each hiragana lies 0x60 below its katakana.
            StringBuilder sb = new StringBuilder(yomi.Length);
            foreach (char c in yomi)
                sb.Append((c >= '\u3041' && c <= '\u3096') ? (char)(c + 0x60) : c);
            return sb.ToString();
        }

        public void Dispose()
        {
            if (ifeLanguage != null)
            {
                ifeLanguage.Close();
                Marshal.ReleaseComObject(ifeLanguage);
                ifeLanguage = null;
            }
        }
    }
}
