using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace AutoCorrect
{
    /// <summary>
    /// Builds plain-text G-code strings for engraving a calibration grid of short marks, or
    /// arbitrary polylines, at a given Z height, feed F and laser power S.
    /// </summary>
    public static class GenGcode
    {
        /// <summary>
        /// Order matters: the header sets Z, feed and power; then the grid marks are engraved; then
        /// the seed circle; the tail always runs last.
        /// </summary>
        public static string generate_map_gcode(string Z, string F, string S,
            PointF[,] pt, Point seed)
        {
            // The seed point is left out of the grid and drawn as a circle instead, so it can be
            // told apart from the other marks.
            string gcode = gcode_head(Z, F, S) +
                gcode_scan(F, S, pt, seed) +
                gcode_seed(F, S, seed) +
                gcode_tail();
            return gcode;
        }
        public static string generate_gcode(PointF[][] path, string Z, string F, string S)
        {
            string gcode = gcode_head(Z, F, S) +
                gcode_scan(F, S, path) +
                gcode_tail();
            return gcode;
        }
        /// <summary>
        /// Z, F and S are inserted as text exactly as given, so they must already be valid G-code
        /// numbers.
        /// </summary>
        private static string gcode_head(string Z, string F, string S)
        {
            string gcode = "G0 X50 Y0\n" +
                "M31 Z75\n" +
                $"G0 Z{Z}\n" +
                "standard\n" +
                "M34 S0\n" +
                "M4 S0\n" +
                "G1 F10000\n" +
                "M19 S1\n" +
                "M18 S0\n" +
                "G0 F10000\n" +
                "(engrave start) color=rgb(253,147,40)\n" +
                "G4 P0.1\n" +
                "M104 S0\n" +
                "M4 S500\n" +
                "M34 S0\n" +
                "G0 F20000\n" +
                "M32 P12.4\n" +
                "M33 P12.4\n" +
                $"G1 F{F}\n" +
                $"M4 S{S}\n";
            return gcode;
        }
        private static string gcode_tail()
        {
            string gcode = "M4 S0\n" +
                "(engrave end)\n" +
                "M4 S0\n" +
                "G4 P0.1\n" +
                "M34 S0\n" +
                "G0 F10000\n" +
                "M6 P1\n";
            return gcode;
        }
        /// <summary>
        /// Counts a point as the seed when both axes are within 1 unit of it. A grid point 0.9 away
        /// in X and Y still matches.
        /// </summary>
        private static bool equal(PointF pt, Point seed)
        {
            const float e = 1.0f;
            bool eq_x = Math.Abs(pt.X - seed.X) < e;
            bool eq_y = Math.Abs(pt.Y - seed.Y) < e;
            return eq_x && eq_y;
        }
        /// <summary>
        /// Each grid point becomes a 1-unit horizontal stroke from to X+0.5. The moves
        /// between strokes run with S0, so only the strokes themselves are burned.
        /// </summary>
        private static string gcode_scan(string F, string S, PointF[,] pt, Point seed)
        {
            string gcode = "\n";
            for (int y = 0; y < pt.GetLength(0); y++)
            {
                // The whole row uses the Y of its first point, so every mark in row y is engraved
                // on one line.
                float ty = pt[y, 0].Y;
                for (int x = 0; x < pt.GetLength(1); x++)
                {
                    float tx = pt[y, x].X;
                    if (equal(pt[y, x], seed))
                        continue;
                    // Only the first point written in a row carries a Y word, also when the seed
                    // takes the first column. Later moves keep the same Y and change only X.
                    if (x == 0 || (x == 1 && equal(pt[y, 0], seed)))
                    {
                        gcode += String.Format(CultureInfo.InvariantCulture, "G1 X{0:0.0000} Y{1:0.0000} S0\n", tx - 0.5f, ty);
                    }
                    else
                    {
                        gcode += String.Format(CultureInfo.InvariantCulture, "G1 X{0:0.0000} S0\n", tx - 0.5f);
                    }
                    gcode += String.Format(CultureInfo.InvariantCulture, "G1 X{0:0.0000} S{1}\n", tx + 0.5f, S);
                }
            }
            return gcode;
        }
        /// <summary>
        /// Moves to 0,0 and then to the seed, then draws a 0.5-radius circle around it in
        /// 0.1-radian steps until the angle reaches 6.3.
        /// </summary>
        private static string gcode_seed(string F, string S, Point seed)
        {
            string gcode = String.Format("G0 X{0:0} Y{1:0} F15000\n", 0, 0);
            gcode += String.Format("G0 X{0:0} Y{1:0} F15000\n", seed.X, seed.Y);
            float r = 0.5f;
            for (float radian = 0; radian < 6.3f; radian += 0.1f)
            {
                float x = seed.X + r * (float)Math.Cos(radian);
                float y = seed.Y + r * (float)Math.Sin(radian);
                gcode += String.Format(CultureInfo.InvariantCulture, "G1 X{0:0.0000} Y{1:0.0000} F{2:0} S{3:0}\n", x, y, F, S);
            }
            return gcode;
        }
        /// <summary>
        /// Each inner array is one polyline. Its first point is a G0 travel and the rest are G1
        /// cuts, so the lines are not joined to each other.
        /// </summary>
        private static string gcode_scan(string F, string S, PointF[][] path)
        {
            string gcode = "";
            for (int i = 0; i < path.Length; i++)
            {
                for (int k = 0; k < path[i].Length; k++)
                {
                    // Clamps the coordinates to X 1..499 and Y 1..299.
                    float x = Math.Max(1, Math.Min(499, path[i][k].X));
                    float y = Math.Max(1, Math.Min(299, path[i][k].Y));
                    if (k == 0)
                    {
                        gcode += FormattableString.Invariant($"G0 X{x:0.000} Y{y:0.000}\n");
                    }
                    else
                    {
                        gcode += FormattableString.Invariant($"G1 X{x:0.000} Y{y:0.000}\n");
                    }
                }
            }
            return gcode;
        }
    }
}
