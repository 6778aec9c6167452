/*
 * Tests for axis-aligned LineData segments and for turning lines into grid rectangles. They cover
 * point containment, joining segments with Union, and perpendicular intersection. They also check
 * how NViewDisplayData.createGridRects splits a 1920x1080 area into rectangles or returns an error
 * code for the first fault it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BEV;
using Interop;
using Xunit;

namespace cyvoRio.Tests
{
    public class GridLineTests
    {
        /// <summary>
        /// Keeps the endpoints in the order given, so tests can pass segments drawn in either
        /// direction.
        /// </summary>
        private static LineData Line(double x1, double y1, double x2, double y2)
        {
            return new LineData(new Point(x1, y1), new Point(x2, y2));
        }

        [Fact]
        public void ContainsPointsOnTheLineEndsIncluded()
        {
            // Drawn bottom to top. Both ends still count as on the line, and one pixel beside it
            // (961) or past its end (1081) does not.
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
            // The segments share only the point at 540. The union runs from 0 to 1080 on the same
            // X.
            touching.Union(Line(960, 540, 960, 1080));
            Assert.Equal(0, touching.Y1);
            Assert.Equal(1080, touching.Y2);
            Assert.Equal(960, touching.X1);

            LineData overlapping = Line(500, 300, 1200, 300);
            // 500..1200 joined with 100..800 takes the smaller start and the larger end, giving
            // 100..1200.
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
            // Two parallel verticals are expected to throw rather than return false.
            Assert.Throws<InvalidOperationException>(() => vertical.IntersectsWith(Line(100, 0, 100, 1080)));
        }

        private static uint GridRects(out List<Rect> rects, params LineData[] lines)
        {
            // Fixes the area at 1920x1080 and passes the rectangles back through the out argument.
            return NViewDisplayData.createGridRects(lines, new Size(1920, 1080), out rects);
        }

        [Fact]
        public void LinesBecomeGridRectsOrTheErrorCodeOfTheirFault()
        {
            List<Rect> rects;
            Assert.Equal((uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE, GridRects(out rects));
            // With no lines, the whole area is a single rectangle.
            Assert.Equal(new[] { new Rect(0, 0, 1920, 1080) }, rects);

            // Left split, the lines given unsorted and the vertical one bottom to top
            Assert.Equal((uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE,
                         GridRects(out rects, Line(0, 540, 960, 540), Line(960, 1080, 960, 0)));
            // Expected order: top-left cell, the full-height right column, then the bottom-left
            // cell.
            Assert.Equal(new[] { new Rect(0, 0, 960, 540), new Rect(960, 0, 960, 1080), new Rect(0, 540, 960, 540) }, rects);

            uint width = (uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_WIDTH_ERROR;
            // A vertical at X 50 leaves a column 50 pixels wide. The horizontal reaching neither
            // edge and the diagonal are expected to fail with the same width code.
            Assert.Equal(width, GridRects(out rects, Line(50, 0, 50, 1080)));
            Assert.Equal(width, GridRects(out rects, Line(500, 300, 1200, 300)));
            Assert.Equal(width, GridRects(out rects, Line(0, 0, 1920, 1080)));
            // After a failure the out list is null rather than a partial result.
            Assert.Null(rects);

            uint height = (uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_HEIGHT_ERROR;
            Assert.Equal(height, GridRects(out rects, Line(0, 50, 1920, 50)));
            // A repeated line is expected to leave a row of zero height between the copies, so it
            // fails like the 50-pixel-high row above.
            Assert.Equal(height, GridRects(out rects, Line(0, 540, 1920, 540), Line(0, 540, 1920, 540)));

            // 16 columns by 3 rows: 48 grids, each wide and high enough
            LineData[] many = Enumerable.Range(1, 15).Select(i => Line(i * 120, 0, i * 120, 1080))
                .Concat(new[] { Line(0, 360, 1920, 360), Line(0, 720, 1920, 720) }).ToArray();
            // Every cell is 120x360, so size passes and only the cell count can fail. The count
            // error means 48 cells are over the limit.
            Assert.Equal((uint)GridEditConstraintCode.NViewContstants_NVIEW_MAX_GRID_COUNT_ERROR, GridRects(out rects, many));
        }
    }
}
