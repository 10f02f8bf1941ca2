using System.Drawing;

using FENVIVIK.DVI.GUI.Rendering;

using Xunit;

namespace FENVIVIK.Tests
{
	public class RenderingTests
	{
		[Fact]
		public void RulerAndArrowAreDrawnWhereTheirGeometrySays()
		{
			Bitmap bmpRuler = new Bitmap(103, 41);
			using (Graphics grf = Graphics.FromImage(bmpRuler))
			{
				// 10 ticks between x = 1 and x = 101 put tick 5 at x = 51; ticks reach a quarter of the height.
				ShapeRenderingUtilities.DrawRuler(grf, Pens.Black, Brushes.White, new Font(FontFamily.GenericSansSerif, 4), new Rectangle(0, 0, 102, 40), 10, 5);
			}
			Assert.Equal(Color.Black.ToArgb(), bmpRuler.GetPixel(51, 12).ToArgb());
			Assert.Equal(Color.White.ToArgb(), bmpRuler.GetPixel(31, 12).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), bmpRuler.GetPixel(31, 20).ToArgb());

			Bitmap bmpArrow = new Bitmap(50, 50);
			using (Graphics grf = Graphics.FromImage(bmpArrow))
			{
				grf.Clear(Color.White);
				// From (0,0) to (30,40) with width 10 and a right angle, the head's corners are (31,33) and (23,39).
				ShapeRenderingUtilities.DrawArrow(grf, Pens.Black, Brushes.Red, new Point(0, 0), new Point(30, 40), 10, System.Math.PI / 2);
			}
			Assert.Equal(Color.Red.ToArgb(), bmpArrow.GetPixel(28, 37).ToArgb());
			Assert.Equal(Color.White.ToArgb(), bmpArrow.GetPixel(35, 30).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), bmpArrow.GetPixel(15, 20).ToArgb());
		}
	}
}
