using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SpectrumAnalyzerControl
{
    /// <summary>
    /// This class provides one static method to generate an image of a spectrum mask.
    /// </summary>
    public class MaskImage
    {
        /// <summary>
        /// Both the grid lines and the axis labels divide by this count, so labels stay on their
        /// lines only while both use it.
        /// </summary>
        private static int MINOR_GRID = 10; // division count in minor grid
        /// <summary>
        /// Gap on every side of the plot area, and also the width of the Y label column. Example:
        /// an 800x600 canvas gives a 720x520 plot area at (40,40).
        /// </summary>
        private static int GRID_MARGIN = 40;
        private static Brush BACKGROUND_BRUSH = new SolidBrush(Color.FromArgb(30, 30, 30)); // dark
        private static Brush BORDER_BRUSH = new SolidBrush(Color.Gray);
        private static Brush LABEL_BRUSH = new SolidBrush(Color.FromArgb(0, 180, 187));
        private static Pen MASK_PEN = new Pen(Color.DarkRed, 2);
        private static Font LABEL_FONT = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel);

        /// <summary>
        /// draws the coordinate grid, major and minor
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="maskArea"></param>
        private static void drawGrid(Graphics grfx, Rectangle maskArea)
        {
            int borderWidth = 2;
            int minorGridWidth = 1;

            using (Pen borderPen = new Pen(BORDER_BRUSH, borderWidth))
                grfx.DrawRectangle(borderPen, maskArea);

            double minorGridSpacingX = (double)maskArea.Width / MINOR_GRID;
            double minorGridSpacingY = (double)maskArea.Height / MINOR_GRID;

            Pen gridPen = new Pen(BORDER_BRUSH, minorGridWidth);
            // Only the 9 inner lines are drawn; the border rectangle already covers both edges.
            for (int i = 1; i < MINOR_GRID; ++i)
            {
                grfx.DrawLine(gridPen,
                    new Point(maskArea.X, maskArea.Y + (int)(i * minorGridSpacingY)),
                    new Point(maskArea.X + maskArea.Width, maskArea.Y + (int)(i * minorGridSpacingY)));
                grfx.DrawLine(gridPen,
                    new Point(maskArea.X + (int)(i * minorGridSpacingX), maskArea.Y),
                    new Point(maskArea.X + (int)(i * minorGridSpacingX), maskArea.Height + maskArea.Y));
            }
            gridPen.Dispose();
        }
        /// <summary>
        /// Prints axis labels.
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="maskArea"></param>
        /// <param name="minX"></param>
        /// <param name="maxX"></param>
        /// <param name="minY"></param>
        /// <param name="maxY"></param>
        private static void drawLabels(Graphics grfx, Rectangle maskArea, double minX, double maxX, double minY, double maxY)
        {
            double minorGridSpacingX = (double)maskArea.Width / MINOR_GRID;
            double minorGridSpacingY = (double)maskArea.Height / MINOR_GRID;
            double valueDistanceX = (maxX - minX) / MINOR_GRID;
            double valueDistanceY = (maxY - minY) / MINOR_GRID;

            StringFormat verticalLegendFormat = new StringFormat();
            verticalLegendFormat.LineAlignment = StringAlignment.Center;
            verticalLegendFormat.Alignment = StringAlignment.Far;
            StringFormat HorizontalLegendFormat = new StringFormat();
            HorizontalLegendFormat.LineAlignment = StringAlignment.Center;
            HorizontalLegendFormat.Alignment = StringAlignment.Center;
            // Eleven labels, i = 0..10, one per line including both edges.
            for (int i = 0; i < MINOR_GRID + 1; ++i)
            {
                // Y labels are right-aligned in a GRID_MARGIN-wide box centred on each line. X
                // labels use a box two spacings wide that starts one spacing left of the line, so
                // the text centres on it; for i = 0 that box reaches into the left margin.
                grfx.DrawString(Math.Round(i * valueDistanceY + minY, 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    LABEL_FONT,
                    LABEL_BRUSH,
                    new Rectangle(0, (int)(maskArea.Y + maskArea.Height - i * minorGridSpacingY - LABEL_FONT.Height / 2), GRID_MARGIN, LABEL_FONT.Height),
                    verticalLegendFormat
                    );
                // plot only half the major grid numbers on horizontal axis so the labels don't overlap
                if (i % 2 == 0)
                    grfx.DrawString(Math.Round(i * valueDistanceX + minX, 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        LABEL_FONT,
                        LABEL_BRUSH,
                        new Rectangle(
                            maskArea.X + (int)(i * minorGridSpacingX - minorGridSpacingX),
                            maskArea.Y + maskArea.Height + 10, (int)(minorGridSpacingX * 2), LABEL_FONT.Height),
                        HorizontalLegendFormat
                    );
            }
            verticalLegendFormat.Dispose();
            HorizontalLegendFormat.Dispose();
        }
        
        /// <summary>
        /// Draw additional items, like ticks and cursors
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="maskArea"></param>
        /// <param name="points"></param>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        private static void drawOverlay(Graphics grfx, Rectangle maskArea, Dictionary<double, double> points,
            double xMin, double xMax, double yMin, double yMax)
        {
        }
        /// <summary>
        /// Draw graphical representation of the mask
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="maskArea"></param>
        /// <param name="points"></param>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        private static void drawMask(Graphics grfx, Rectangle maskArea, Dictionary<double, double> points,
            double xMin, double xMax, double yMin, double yMax)
        {
            // Pixels per data unit. Draw only calls this with two distinct X keys and a widened Y
            // range, so neither divisor is zero.
            double widthPerPoint = (double)maskArea.Width / (xMax - xMin);
            double heightPerPoint = (double)maskArea.Height / (yMax - yMin);
            GraphicsPath path = new GraphicsPath();
            // Pixel position of value 0 on each axis. Screen Y grows downward, so a point lands at
            // Y + (yMax - y) * heightPerPoint. Example: Y range -80..-20 over 520 px gives about
            // 8.67 px per unit; origoY is 173 px above the area, and y = -20 maps to the top edge.
            int origoX = maskArea.X + (int)((0 - xMin) * widthPerPoint); // origo point
            int origoY = maskArea.Y + (int)((0 + yMax) * heightPerPoint);
            // Point.Empty marks that no starting point has been placed yet.
            Point lastPoint = Point.Empty;
            
            // Dictionary order is unspecified, so keys are sorted to draw the line left to right.
            List<double> sortedX = new List<double>(points.Keys);
            sortedX.Sort();
            
            // adding lines to the graphic one at a time; with many points only every n-th point is used
            if (sortedX.Count < 30000)
            {
                // The first point only starts the path; each later point adds a segment from the
                // previous one.
                foreach (double x in sortedX)
                {
                    if (lastPoint.IsEmpty)
                    {
                        lastPoint = new Point(origoX + (int)(x * widthPerPoint), origoY - (int)(points[x] * heightPerPoint));
                    }
                    else
                    {
                        Point p = new Point(origoX + (int)(x * widthPerPoint), origoY - (int)(points[x] * heightPerPoint));
                        path.AddLine(lastPoint, p);
                        lastPoint = p;
                    }
                }
            }
            else // use only selected points
            {
                // The step equals the digit count of the point count. Example: 45000 points gives
                // 5, so every 5th point is used, and 250000 gives 6. The first point is always
                // used; the last one only when its index is a multiple of the step.
                double divider = (Math.Floor(Math.Log10(sortedX.Count) + 1));
                for (int i = 0; i < sortedX.Count; ++i)
                {
                    if (lastPoint.IsEmpty)
                    {
                        lastPoint = new Point(origoX + (int)(sortedX[i] * widthPerPoint), origoY - (int)(points[sortedX[i]] * heightPerPoint));
                    }
                    else if (i % divider == 0)
                    {
                        Point p = new Point(origoX + (int)(sortedX[i] * widthPerPoint), origoY - (int)(points[sortedX[i]] * heightPerPoint));
                        path.AddLine(lastPoint, p);
                        lastPoint = p;
                    }
                }
            }
            grfx.DrawPath(MASK_PEN, path);
            path.Dispose();
        }
        /// <summary>
        /// Converts mask description arrays to nice, multiple-of-dive values. This is to make sure it can be
        /// drawn in a "nice" way.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="divideBy"></param>
        /// <returns></returns>
        private static double[] prettifyRange(double min, double max, int divideBy)
        {
            double[] a = new double[] { Math.Round(min,0), Math.Round(max,0) };
            // Each bound is moved outward to a multiple of divideBy. Example: (-73.2, -24.8)
            // becomes (-80, -20).
            if (Math.Round(min,0) % divideBy != 0)
                a[0] = Math.Round(min,0) - (min < 0 ? divideBy + (Math.Round(min,0) % divideBy) : (Math.Round(min,0) % divideBy));
            if (Math.Round(max,0) % divideBy != 0)
                a[1] = Math.Round(max,0) + (max < 0 ? Math.Abs((Math.Round(max,0) % divideBy)) : divideBy - Math.Abs(Math.Round(max,0) % divideBy));
            // A bound already on a multiple is pushed one more step out, so data never lies on the
            // frame. Example: (-80, -20) becomes (-90, -10).
            if (Math.Round(min,0) == a[0])
                a[0] = a[0] - divideBy;
            if (Math.Round(max,0) == a[1])
                a[1] = a[1] + divideBy;
            return a;
        }
        /// <summary>
        /// This is the function to call
        /// </summary>
        /// <param name="grfx"></param>
        /// <param name="canvas"></param>
        /// <param name="isRelative"></param>
        /// <param name="points"></param>
        public static void Draw(Graphics grfx, Rectangle canvas, bool isRelative, Dictionary<double, double> points)
        {
            grfx.SmoothingMode = SmoothingMode.AntiAlias;
            grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // The plot area is placed at (GRID_MARGIN, GRID_MARGIN) regardless of canvas.X/Y. The
            // canvas must exceed 2 * GRID_MARGIN in each dimension, or the width or height becomes
            // zero or negative.
            Rectangle maskArea = new Rectangle(GRID_MARGIN, GRID_MARGIN, canvas.Width - (GRID_MARGIN * 2), canvas.Height - (GRID_MARGIN * 2)); // plot area size without labels

            grfx.FillRectangle(BACKGROUND_BRUSH, canvas);
            drawGrid(grfx, maskArea);
            // Keys are unique, so two or more keys guarantee maxX > minX. With fewer points only
            // the background and grid are drawn.
            if (points.Keys.Count > 1)
            {
                List<double> sortedx = new List<double>(points.Keys);
                sortedx.Sort();
                // Values are sorted only to take the smallest and largest.
                List<double> sortedy = new List<double>(points.Values);
                sortedy.Sort();
                
                double minX = sortedx[0];
                double maxX = sortedx[sortedx.Count - 1];
                // Only Y is widened to multiples of 10; X uses the exact data extent.
                double[] preciseRange = prettifyRange(sortedy[0], sortedy[sortedy.Count - 1], 10);
                double minY = preciseRange[0];
                double maxY = preciseRange[1];
                
                drawLabels(grfx, maskArea, minX, maxX, minY, maxY);
                drawMask(grfx, maskArea, points, minX, maxX, minY, maxY);
                drawOverlay(grfx, maskArea, points, minX, maxX, minY, maxY);
            
            }            
        }
    }
}
