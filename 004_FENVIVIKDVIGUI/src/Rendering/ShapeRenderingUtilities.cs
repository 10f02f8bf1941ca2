namespace FENVIVIK.DVI.GUI.Rendering
{
	using System;
    using System.Drawing;
    using System.Windows.Forms;

	/// <summary>
	/// A collection of utility methods for rendering various shapes on a
	/// <code>System.Drawing.Graphics</code>.
	/// </summary>
	/// <seealso cref="System.Drawing.Graphics"/>
	public class ShapeRenderingUtilities
    {
        private ShapeRenderingUtilities()
        { }

		/// <summary>
		/// Draw an arrow on the specified <code>Graphics</code> context from a to b with an
		/// arrow head c.
		/// </summary>
		/// <param name="grpCanvas">The graphics context on which to draw.</param>
		/// <param name="penPen">The pen to use to stroke the lines.</param>
		/// <param name="brsBrush">The brush to use to fill the arrow head.</param>
		/// <param name="pntFrom">A <code>Point</code> that represents the starting point (a) of the arrow.</param>
		/// <param name="pntTo">A <code>Point</code> that represents the terminating point (b; c) of the arrow.</param>
		/// <param name="dblHeadWidth">The width of the arrow head.</param>
		/// <param name="dblHeadTheta">The internal angle of the arrow head in radians, measured from a to before a perpendicular from the head base.</param>
		/// <seealso cref="System.Drawing.Graphics"/>
		public static void DrawArrow(Graphics grpCanvas,
									 Pen penPen, Brush brsBrush,
									 Point pntFrom, Point pntTo,
									 double dblHeadWidth, double dblHeadTheta)
		{
			// first, draw the connecting lines
			grpCanvas.DrawLine(penPen, pntFrom, pntTo);

			// calculate the arrowhead
			double dX = pntTo.X - pntFrom.X;
			double dY = pntTo.Y - pntFrom.Y;
			double dD = Math.Sqrt(Math.Pow(dX, 2) + Math.Pow(dY, 2));

			// calculate the geometry
			double dL = 0.5 * dblHeadWidth * Math.Tan(Math.PI / 2 - dblHeadTheta / 2);

			// avoid division by zero; when b and c overlap the ratio is zero (b by default)
			double dR = (dD != 0 ? (dD - dL) / dD : 1);

			// Point on the shaft at distance dL before the tip. Example: (0,0) to (30,40) gives dD
			// = 50 and dR = 0.9, so the base centre is (27,36).
			double dNewX = pntFrom.X + dR * dX;
			double dNewY = pntFrom.Y + dR * dY;

			// the flat head has two corners offset perpendicularly from the new to-point using
			// a slope-intercept calculation (except when the slope is infinite, in which case we
			// use direct calculation)

			double dOffsetX, dOffsetY;
			// when dY is zero, the slope is infinite, so we use direct calculation
			if (dY == 0)
			{
				// A horizontal shaft (dY = 0) has a vertical perpendicular, so the whole width
				// goes into Y.
				dOffsetX = 0;
				dOffsetY = dblHeadWidth;
			}
			else
			{
				// Slope of the line perpendicular to the shaft. For (30,40), dS = -0.75.
				double dS = -(dX / dY);
				// Scales the perpendicular to length dblHeadWidth. For dS = -0.75 the factor is
				// 0.8, giving offsets (8, -6) and corners (31,33) and (23,39).
				dOffsetX = dblHeadWidth * Math.Sqrt(1.0 / (Math.Pow(dS, 2) + 1));
				dOffsetY = dOffsetX * dS;
			}

			// convert new coordinates to int's so they'll work for Graphics functions
			int nNewX1 = (int) (dNewX + 0.5 * dOffsetX);
			// Casting to int truncates toward zero, so a corner can sit up to one pixel from its
			// exact position.
			int nNewY1 = (int) (dNewY + 0.5 * dOffsetY);
			Point p1 = new Point(nNewX1, nNewY1);

			int nNewX2 = (int) (dNewX - 0.5 * dOffsetX);
			int nNewY2 = (int) (dNewY - 0.5 * dOffsetY);
			Point p2 = new Point(nNewX2, nNewY2);

			// draw the arrowhead
			Point[] arrPoints = new Point[3];
			{
				// The head triangle is the tip plus the two base corners.
				arrPoints[0] = pntTo;
				arrPoints[1] = p2;
				arrPoints[2] = p1;
			}

			// Filling before outlining keeps the pen outline visible on top of the fill.
			grpCanvas.FillPolygon(brsBrush, arrPoints);
			grpCanvas.DrawPolygon(penPen, arrPoints);
		}

		/// <summary>
		/// Draw a ruler on the specified <code>Graphics</code> object.
		/// </summary>
		/// <param name="grpCanvas">The graphics context on which to draw.</param>
		/// <param name="penPen">The pen to use to stroke the lines.</param>
		/// <param name="brsBrush">The brush to use to fill the rectangle.</param>
		/// <param name="fntFont">The font to use to draw the tick labels.</param>
		/// <param name="recBounds">The area to draw the ruler into.</param>
		/// <param name="lonTotalTicks">The number of ticks on the ruler (its length).</param>
		/// <param name="lonTicksPerUnit">The number of ticks in each unit.</param>
		/// <seealso cref="System.Drawing.Graphics"/>
		public static void DrawRuler(Graphics grpCanvas,
									 Pen penPen, Brush brsBrush, Font fntFont,
									 Rectangle recBounds, long lonTotalTicks, long lonTicksPerUnit)
		{
			// first, fill the background
			grpCanvas.FillRectangle(brsBrush, recBounds);
			grpCanvas.DrawRectangle(penPen, recBounds);

			// horizontal, vertical, and tick parameters
			int nX1 = recBounds.Left + 1;
			// Inset by one pixel so the centre line stays inside the rectangle's outline.
			int nX2 = recBounds.Right - 1;
			int nY = recBounds.Top + recBounds.Height / 2;

			grpCanvas.DrawLine(penPen, new Point(nX1, nY), new Point(nX2, nY));

			// ticks
			long lonTick = 0;
			// Each tick reaches a quarter of the height above and below the centre line, so ticks
			// span half the ruler's height.
			int nUnitSize = recBounds.Height / 4;

			// this is a convenient way to make a brush of the same color
			Brush brFontBrush = new SolidBrush(penPen.Color);

			// Only multiples of lonTicksPerUnit are visited, so one labelled tick is drawn per
			// unit, including 0 and the last multiple not above lonTotalTicks.
			for (; lonTick <= lonTotalTicks; lonTick += lonTicksPerUnit)
			{
				// a "full" tick
				if (lonTick % lonTicksPerUnit == 0)
				{
					double dPercent = ((double) lonTick) / lonTotalTicks;
					// Linear interpolation between the ends. Example: 10 total ticks, nX1 = 1 and
					// nX2 = 101 place tick 5 at x = 51.
					int nX = (int) ((1 - dPercent) * nX1 + dPercent * nX2);
					grpCanvas.DrawLine(penPen, new Point(nX, nY + nUnitSize),
									   new Point(nX, nY - nUnitSize));

					string strTickLabel = lonTick.ToString();
					SizeF szFont = grpCanvas.MeasureString(strTickLabel, fntFont);
					// The label is centred horizontally on its tick and placed one pixel below the
					// tick's lower end.
					PointF pntUpperLeft = new PointF(nX - szFont.Width / 2.0F, nY + nUnitSize + 1);

					grpCanvas.DrawString(strTickLabel, fntFont, brFontBrush, pntUpperLeft);
				}
			}

			brFontBrush.Dispose();
		}
	}
}
