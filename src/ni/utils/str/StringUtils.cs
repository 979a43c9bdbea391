namespace ni.utils.str
{
    public static class StringUtils
    {
        /// <summary>A localization key is written between percent signs: "%key%".</summary>
        public static bool isValidLocalizationKey(string text) =>
            text != null && text.Length > 2 && text[0] == '%' && text[text.Length - 1] == '%';
    }
}
