/*
 * Holds 2D helpers: a signed distance from a point to a line, the intersection of two infinite
 * lines each given by two points, and WPF text drawing with a dark shadow.
 */
using OpenTK;
using System;
using System.Windows;
using System.Windows.Media;

namespace DRABEVEL
{
    class _2D_geometric
    {

        /// <summary>
        /// Distância entre ponto e Reta (de 2 pontos) em 2D
        /// </summary>
        public static double Point_to_2PointLine_Distant(Vector2 point, Vector2 line_p1, Vector2 line_p2)
        {
            // Divides the cross product of the line direction and the point's offset by the line
            // length, and the sign shows which side the point is on. For example, line (0,0)-(1,0)
            // with point (0,3) gives (1*3-0*0)/1 = 3.
            double distance = ((line_p2.X - line_p1.X) * (point.Y - line_p1.Y)
                                          - (line_p2.Y - line_p1.Y) * (point.X - line_p1.X))
                                          / Math.Sqrt(Math.Pow(line_p2.X - line_p1.X, 2) + Math.Pow(line_p2.Y - line_p1.Y, 2));

            return distance;
        }

        public static Vector2 LineIntersectionPoint(Vector2 p1_1, Vector2 p1_2, Vector2 p2_1, Vector2 p2_2)
        {
            // Each line is rewritten as a*x + b*y = c and the pair is solved with Cramer's rule.
            // For example, (0,0)-(2,2) and (0,2)-(2,0) give delta -8 and the point (1,1).
            float a1 = p1_2.Y - p1_1.Y;
            float b1 = p1_1.X - p1_2.X;
            float c1 = a1 * p1_1.X + b1 * p1_1.Y;

            float a2 = p2_2.Y - p2_1.Y;
            float b2 = p2_1.X - p2_2.X;
            float c2 = a2 * p2_1.X + b2 * p2_1.Y;

            // A zero determinant means the lines are parallel or the same line, so there is no
            // single crossing point.
            float delta = a1 * b2 - a2 * b1;
            if(delta == 0)
                throw new Exception("Lines are parallel");
  
            return new Vector2((b2 * c1 - b1 * c2) / delta, (a1 * c2 - a2 * c1) / delta);
        }

        public static void DrawText(DrawingContext dc, string text, Brush color, int size, Point draw_position)
        {
            FormattedText ftext = new System.Windows.Media.FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface("Verdana"), size, color);
            // The two black copies are drawn first, at (+2,-2) and (-2,-2) from the start point.
            // The last moves return to the start, so the colored text is drawn on top.
            ftext.SetForegroundBrush(System.Windows.Media.Brushes.Black);

            //sombra
            draw_position.X += 2;
            draw_position.Y -= 2;
            dc.DrawText(ftext, draw_position);
            draw_position.X -= 4;
            dc.DrawText(ftext, draw_position);

            draw_position.X += 2;
            draw_position.Y += 2;
            ftext.SetForegroundBrush(color);
            dc.DrawText(ftext, draw_position);
        }

    }
}
