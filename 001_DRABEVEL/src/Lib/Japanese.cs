namespace DRABEVEL.Lib
{
    /// <summary>
    /// Checks on Japanese text.
    /// </summary>
    public static class Japanese
    {
        /// <summary>
        /// True when every character is katakana (full or half width, with the long-vowel mark and
        /// the middle dot) or a space, as a name reading (furigana) is written.
        /// </summary>
        public static bool IsKatakana(string text)
        {
            if (text == null) return false;
            foreach (char c in text)
            {
                bool katakana = (c >= '\u30A1' && c <= '\u30FF') || (c >= '\uFF66' && c <= '\uFF9F');
                bool space = c == ' ' || c == '\u3000';
                if (!katakana && !space) return false;
            }
            return true;
        }
    }
}
