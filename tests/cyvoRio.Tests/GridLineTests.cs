using System;
using System.Windows;
using BEV;
using Xunit;

namespace cyvoRio.Tests
{
    public class GridLineTests
    {
        private static LineData Line(double x1, double y1, double x2, double y2)
        {
            return new LineData(new Point(x1, y1), new Point(x2, y2));
        }

        [Fact]
        public void ContainsPointsOnTheLineEndsIncluded()
        {
            LineData vertical = Line(960, 1080, 960, 0);
            Assert.True(vertical.Contains(new Point(960, 0)));
            Assert.True(vertical.Contains(new Point(960, 540)));
            Assert.True(vertical.Contains(new Point(960, 1080)));
            Assert.False(vertical.Contains(new Point(961, 540)));
            Assert.False(vertical.Contains(new Point(960, 1081)));
        }

        [Fact]
        public void UnionCoversTouchingAndOverlappingLines()
        {
            LineData touching = Line(960, 0, 960, 540);
            touching.Union(Line(960, 540, 960, 1080));
            Assert.Equal(0, touching.Y1);
            Assert.Equal(1080, touching.Y2);
            Assert.Equal(960, touching.X1);

            LineData overlapping = Line(500, 300, 1200, 300);
            overlapping.Union(Line(100, 300, 800, 300));
            Assert.Equal(100, overlapping.X1);
            Assert.Equal(1200, overlapping.X2);
        }

        [Fact]
        public void IntersectsWithCrossingOrTouchingPerpendicularLinesOnly()
        {
            LineData vertical = Line(960, 0, 960, 1080);
            Assert.True(vertical.IntersectsWith(Line(0, 540, 1920, 540)));
            Assert.True(vertical.IntersectsWith(Line(0, 540, 960, 540)));
            Assert.True(Line(960, 540, 1920, 540).IntersectsWith(vertical));
            Assert.False(vertical.IntersectsWith(Line(0, 540, 959, 540)));
            Assert.False(vertical.IntersectsWith(Line(0, 1100, 1920, 1100)));
            Assert.Throws<InvalidOperationException>(() => vertical.IntersectsWith(Line(100, 0, 100, 1080)));
        }
    }
}
