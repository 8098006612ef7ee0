/*
 * Converts WPF colors to and from hue, saturation and value, so BrandingTheme can lower brightness
 * while keeping hue and saturation. All three components are fractions from 0 to 1, hue included.
 * FromRgb followed by ToRgb returns the starting color up to byte rounding.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Setup.Wix.Bootstrapper
{
    public class HsvColor
    {
        public double Hue;
        public double Saturation;
        public double Value;

        public HsvColor(double hue, double saturation, double value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        /// <summary>
        /// Subtracts from Value directly, so Darken(6) on a value of 1.0 gives 0.94, not 6 percent
        /// of the current value. Value stops at 0.
        /// </summary>
        public HsvColor Darken(int percentDarker)
        {
            return new HsvColor(Hue, Saturation, Math.Max(0, Value - ((double)percentDarker / 100)));
        }

        public Color ToRgb()
        {
            double h = Hue;
            double s = Saturation;
            double v = Value;

            // Splits the hue into sixths of the circle, so hue 0.0837 gives 0.502: segment 0,
            // fraction 0.502.
            int hueSegment = (int)Math.Floor(h * 6);
            double hueSegmentFraction = (h * 6) - hueSegment;

            // p, q and t are the lowest, falling and rising channel levels in the segment. For
            // #FF8000 (s 1, v 1), p is 0 and t is 0.502, which gives green 128.
            double p = v * (1 - s);
            double q = v * (1 - (hueSegmentFraction * s));
            double t = v * (1 - ((1 - hueSegmentFraction) * s));

            double r = 0;
            double g = 0;
            double b = 0;

            // Modulo 6 folds a hue of exactly 1.0 (segment 6) back to red.
            switch (hueSegment % 6)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;

                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;

                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;

                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;

                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;

                case 5:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }

            return new Color
            {
                A = 255,
                R = (byte)Math.Round(r * 255),
                G = (byte)Math.Round(g * 255),
                B = (byte)Math.Round(b * 255)
            };
        }

        public static HsvColor FromRgb(Color color)
        {
            double red = (double)color.R / 255;
            double green = (double)color.G / 255;
            double blue = (double)color.B / 255;

            double max = new[] { red, green, blue }.Max();
            double min = new[] { red, green, blue }.Min();

            double chroma = max - min;

            double h = 0;
            // Black (max 0) gets saturation 0, so there is no division by zero.
            double s = max == 0 ? 0 : chroma / max;
            double v = max;

            if (max == min)
            {
                h = 0;
            }
            else if (max == red)
            {
                // Adding 6 keeps hue positive when blue exceeds green: red 1, green 0, blue 0.5
                // gives -0.5 + 6 = 5.5.
                h = ((green - blue) / chroma) + (green < blue ? 6 : 0);
            }
            else if (max == green)
            {
                h = ((blue - red) / chroma) + 2;
            }
            else if (max == blue)
            {
                h = ((red - green) / chroma) + 4;
            }
            
            // Hue was in sixths of a turn, and dividing by 6 maps it into 0 to 1, so 5.5 becomes
            // 0.917. Grays keep hue 0.
            h /= 6;

            return new HsvColor(h, s, v);
        }
    }
}
