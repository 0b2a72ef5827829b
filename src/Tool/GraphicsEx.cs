/*
 * Shrinks a font until text fits within a share of an area's width, and divides font sizes by the
 * screen DPI relative to 96.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Tool
{
    class GraphicsEx
    {
        /// <summary>
        /// This method check the actual font size and cacluates a new one if needed.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="areaWidth">The width of the area in the image devuser dpi independent</param>
        /// <param name="graphics"></param>
        /// <param name="originalFont"></param>
        /// <returns></returns>
        public static Font ReCalculateFont(string text, float areaWidth, Graphics graphics, Font originalFont, double maxTextWidthInPercent)
        {
            Log.WriteWarning("ReCalculateFont. Original font size='{0}'", originalFont.Size);
            Log.WriteWarning("ReCalculateFont. Image width='{0}'", areaWidth);

            float displayScale = GetDisplayScale(graphics);
            Log.WriteWarning("ReCalculateFont. GetDisplayScale='{0}'", displayScale);

            Font font = null;

            double actualTextWidth = graphics.MeasureString(text, originalFont).Width;
            Log.WriteWarning("ReCalculateFont. Actual font width='{0}'", actualTextWidth);

            if (areaWidth * maxTextWidthInPercent <= actualTextWidth)
            {
                float fontSize = originalFont.Size;
                
                // Steps down one point at a time until the text fits or the size falls below 8, so
                // a font that started at 9pt or larger ends no smaller than 7pt before scaling.
                // Example: with a limit of 400 * 0.9 = 360 and text measuring 380 at 12pt and 350
                // at 11pt, the result is 11pt at 96 DPI.
                do
                {
                    fontSize--;
                    if (font != null)
                        font.Dispose();
                    font = new Font(originalFont.FontFamily, fontSize);

                    actualTextWidth = graphics.MeasureString(text, font).Width;
                    Log.WriteWarning("ReCalculateFont. Actual font width='{0}'", actualTextWidth);
                }
                while (fontSize >= 8 && areaWidth * maxTextWidthInPercent <= actualTextWidth);

                if (font != null)
                {
                    font.Dispose();
                    font = new Font(originalFont.FontFamily, fontSize / displayScale);

                    Log.WriteWarning("ReCalculateFont. New font size='{0}'", font.Size);

                    return font;
                }
            }

            Log.WriteWarning("ReCalculateFont. No change.");

            font = new Font(originalFont.FontFamily, originalFont.Size / displayScale);

            return font;
        }

        /// <summary>
        /// Returns the display scale relative to 96 DPI.
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns></returns>
        public static float GetDisplayScale(Graphics graphics)
        {
            float scale = 1.0f;

            if (graphics != null)
                scale = graphics.DpiX / 96.0f;

            return scale;
        }
    }
}
