/*
 * Holds four shared sets of label styling: one unsuffixed set and three numbered 1 to 3. Each set
 * has text, font name, font size, text color and background color. Every member is static, so all
 * code that reads or writes these properties shares one copy. A value set anywhere stays in place
 * until something sets it again.
 */
using System.Drawing;

namespace e_inkAPP
{
    public class FontItem
    {
        /// <summary>
        /// All four texts start as empty strings rather than null, so readers can use them before
        /// any assignment.
        /// </summary>
        private static string text = "", text1 = "", text2 = "", text3 = "";

        /// <summary>
        /// 标签文本
        /// </summary>
        public static string Text { get => text; set => text = value; }
        public static string Text1 { get => text1; set => text1 = value; }
        public static string Text2 { get => text2; set => text2 = value; }
        public static string Text3 { get => text3; set => text3 = value; }


        /// <summary>
        /// Each slot uses the Arial font name until it is assigned.
        /// </summary>
        private static string fontName = "Arial", fontName1 = "Arial", fontName2 = "Arial", fontName3 = "Arial";
        /// <summary>
        /// 字体名称
        /// </summary>
        public static string FontName { get => fontName; set => fontName = value; }
        public static string FontName1 { get => fontName1; set => fontName1 = value; }
        public static string FontName2 { get => fontName2; set => fontName2 = value; }
        public static string FontName3 { get => fontName3; set => fontName3 = value; }


        /// <summary>
        /// Sizes start at 100. No unit is attached here, so whoever reads the value decides how to
        /// interpret it.
        /// </summary>
        private static int fontSize = 100, fontSize1 = 100, fontSize2 = 100, fontSize3 = 100;
        /// <summary>
        /// 字体大小
        /// </summary>
        public static int FontSize { get => fontSize; set => fontSize = value; }
        public static int FontSize1 { get => fontSize1; set => fontSize1 = value; }
        public static int FontSize2 { get => fontSize2; set => fontSize2 = value; }
        public static int FontSize3 { get => fontSize3; set => fontSize3 = value; }

        /// <summary>
        /// Left unassigned, these hold default(Color), which equals Color.Empty with all components
        /// zero, not opaque black.
        /// </summary>
        private static Color fontColor, fontColor1, fontColor2, fontColor3;
        /// <summary>
        /// 字体颜色
        /// </summary>
        public static Color FontColor { get => fontColor; set => fontColor = value; }
        public static Color FontColor1 { get => fontColor1; set => fontColor1 = value; }
        public static Color FontColor2 { get => fontColor2; set => fontColor2 = value; }
        public static Color FontColor3 { get => fontColor3; set => fontColor3 = value; }

        /// <summary>
        /// Background colors also start as Color.Empty, whose alpha component is zero.
        /// </summary>
        private static Color backColor, backColor1, backColor2, backColor3;
        /// <summary>
        /// 背景色
        /// </summary>
        public static Color BackColor { get => backColor; set => backColor = value; }
        public static Color BackColor1 { get => backColor1; set => backColor1 = value; }
        public static Color BackColor2 { get => backColor2; set => backColor2 = value; }
        public static Color BackColor3 { get => backColor3; set => backColor3 = value; }
    }
}
