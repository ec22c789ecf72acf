/*
 * Named colors for message text, each built as a new RGBA Color on every read, with channels
 * between 0 and 1 and alpha set to 1 for every entry.
 */
using TaleWorlds.Library;

namespace BloodLust.helpers
{
    /// <summary>
    /// A static class with getter-only properties: nothing is stored, and each read builds a new
    /// value.
    /// </summary>
    public static class TextColor
    {
        // 简单黑白系
        public static Color White     { get => new Color(1f, 1f, 1f, 1f); }
        /// <summary>
        /// Black is zero red, green and blue; the fourth argument is alpha, and it is 1 in every
        /// entry, so all these colors are opaque.
        /// </summary>
        public static Color Black     { get => new Color(0f, 0f, 0f, 1f); }

        // 基础色
        public static Color Red       { get => new Color(1f, 0f, 0f, 1f); }
        public static Color Green     { get => new Color(0f, 1f, 0f, 1f); }
        public static Color Blue      { get => new Color(0f, 0f, 1f, 1f); }
        public static Color Cyan      { get => new Color(0f, 1f, 1f, 1f); }
        public static Color Magenta   { get => new Color(1f, 0f, 1f, 1f); }
        public static Color Yellow    { get => new Color(1f, 1f, 0f, 1f); }
        /// <summary>
        /// Orange is full red with half green; this is the color PromotionHelper passes for the
        /// promotion message.
        /// </summary>
        public static Color Orange    { get => new Color(1f, 0.5f, 0f, 1f); }
        /// <summary>
        /// Darker shades here come from scaling channels below 1, e.g. Purple halves red and blue,
        /// Maroon is half red and Navy is half blue.
        /// </summary>
        public static Color Purple    { get => new Color(0.5f, 0f, 0.5f, 1f); }
        public static Color Pink      { get => new Color(1f, 0.4f, 0.7f, 1f); }
        public static Color Brown     { get => new Color(0.6f, 0.4f, 0.2f, 1f); }
        public static Color Teal      { get => new Color(0f, 0.5f, 0.5f, 1f); }
        public static Color Indigo    { get => new Color(0.3f, 0f, 0.5f, 1f); }

        // 金属和珠宝色
        public static Color Gold      { get => new Color(1f, 0.84f, 0f, 1f); }
        /// <summary>
        /// Silver is an equal grey at 0.75 on all three channels; equal channels always give a
        /// neutral grey.
        /// </summary>
        public static Color Silver    { get => new Color(0.75f, 0.75f, 0.75f, 1f); }
        public static Color Bronze    { get => new Color(0.8f, 0.5f, 0.2f, 1f); }
        public static Color Lavender  { get => new Color(0.9f, 0.7f, 1f, 1f); }
        public static Color Emerald   { get => new Color(0.31f, 0.78f, 0.47f, 1f); }
        public static Color Ruby      { get => new Color(0.88f, 0.07f, 0.24f, 1f); }
        public static Color Turquoise { get => new Color(0.25f, 0.88f, 0.82f, 1f); }

        // 常用UI色
        public static Color SlateGray { get => new Color(0.44f, 0.5f, 0.56f, 1f); }
        public static Color MidnightBlue { get => new Color(0.1f, 0.1f, 0.44f, 1f); }
        public static Color Chocolate { get => new Color(0.82f, 0.41f, 0.12f, 1f); }
        public static Color Olive     { get => new Color(0.5f, 0.5f, 0f, 1f); }
        public static Color Orchid    { get => new Color(0.85f, 0.44f, 0.84f, 1f); }
        public static Color SkyBlue   { get => new Color(0.53f, 0.81f, 0.92f, 1f); }
        public static Color Lime      { get => new Color(0.74f, 1f, 0f, 1f); }
        public static Color Maroon    { get => new Color(0.5f, 0f, 0f, 1f); }
        public static Color Navy      { get => new Color(0f, 0f, 0.5f, 1f); }
        public static Color Salmon    { get => new Color(0.98f, 0.5f, 0.45f, 1f); }
        public static Color SteelBlue { get => new Color(0.27f, 0.51f, 0.71f, 1f); }
        public static Color Tomato    { get => new Color(1f, 0.39f, 0.28f, 1f); }
        public static Color Mint      { get => new Color(0.67f, 0.93f, 0.82f, 1f); }
        public static Color Peach     { get => new Color(1f, 0.8f, 0.64f, 1f); }
        public static Color Coral     { get => new Color(1f, 0.5f, 0.31f, 1f); }
        public static Color DeepSkyBlue { get => new Color(0f, 0.75f, 1f, 1f); }
        public static Color DarkGreen { get => new Color(0f, 0.39f, 0f, 1f); }
        public static Color DarkViolet { get => new Color(0.58f, 0f, 0.83f, 1f); }
        /// <summary>
        /// DarkOrange differs from Orange only in green, 0.55 against 0.5, so the two look close
        /// when shown side by side.
        /// </summary>
        public static Color DarkOrange { get => new Color(1f, 0.55f, 0f, 1f); }
        public static Color LightPink { get => new Color(1f, 0.71f, 0.76f, 1f); }
        public static Color MediumAquamarine { get => new Color(0.4f, 0.8f, 0.67f, 1f); }
        public static Color MediumPurple { get => new Color(0.58f, 0.44f, 0.86f, 1f); }
        public static Color OliveDrab { get => new Color(0.42f, 0.56f, 0.14f, 1f); }
        public static Color PaleGoldenrod { get => new Color(0.93f, 0.91f, 0.67f, 1f); }
    }
}
