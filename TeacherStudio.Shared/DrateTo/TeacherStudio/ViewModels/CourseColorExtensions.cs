using DrateTo.Common;
using System;
using System.Globalization;

namespace DrateTo.TeacherStudio.ViewModels
{
    public static class CourseColorExtensions
    {
        public static string ColorString(this CourseColor courseColor)
        {
            return $"#{(uint)courseColor:x8}";
        }
        public static string ColorString(this string courseColor)
        {
            // A "#" is stripped anywhere in the string. A 6-digit RRGGBB gets an opaque "FF"
            // alpha, so "#A1B2C3" becomes "#ffa1b2c3". Other lengths pass through unchanged.
            string val = courseColor.ToString().Replace("#","");
            if (val.Length == 6)
            {
                val = "FF" + val;
            }
            return ("#" + val).ToLowerInvariant();
        }

        public static (byte a, byte r, byte g, byte b) ToRgb(this CourseColor color) => color.ColorString().ToRgb();
        public static (byte a, byte r, byte g, byte b) ToRgb(this string colorString)
        {
            var c = colorString.RemoveString("#");
            // Eight digits are read as AARRGGBB. Any other length is read as RRGGBB with alpha
            // 255, and fewer than six digits throws.
            byte alpha = (c.Length == (8)) ? byte.Parse(c.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) : byte.MaxValue;
            int pos = c.Length == 8 ? 2 : 0;

            byte r = byte.Parse(c.Substring(pos, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(c.Substring(pos + 2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(c.Substring(pos + 4, 2), System.Globalization.NumberStyles.HexNumber);

            return (alpha, r, g, b);
        }
        public static (byte r, byte g, byte b) ChangeColorBrightness(byte r, byte g, byte b, float correctionFactor)
        {
            float red = (float)r;
            float green = (float)g;
            float blue = (float)b;

            // A negative factor darkens toward black, so -0.25 scales 200 to 150. A positive
            // factor moves toward white, so 0.5 turns 100 into 177.5, which the cast truncates to
            // 177. Factors outside -1..1 leave the byte range before the cast.
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return ((byte)red, (byte)green, (byte)blue);
        }
    }
}
