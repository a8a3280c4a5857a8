/*
 * Tests that Interpolation shows a marker ellipse and a label in the viewer service for each
 * working-distance location present, and that it replaces, removes and hides those markers. The
 * assertions read the ellipses and labels that the ViewerObjectsService holds at each step.
 */
using System.Linq;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Plugin.SEM.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public class InterpolationTests
    {
        /// <summary>
        /// Any of the three locations can be null, which stands for a point that is not set.
        /// </summary>
        private class FocusData : IFocusInterpolationData
        {
            public Position? StageLocation1 { get; set; }

            public Position? StageLocation2 { get; set; }

            public Position? StageLocation3 { get; set; }
        }

        private static Position At(double x, double y)
        {
            // Only X and Y are given; the remaining position parts are null.
            return new Position(x, y, null, null, null, null);
        }

        private readonly ViewerObjectsService viewer = new ViewerObjectsService();
        private readonly TileLayer layer = new TileLayer();

        [Fact]
        public void EachPresentLocationShowsAnEllipseAndALabel()
        {
            using (var interpolation = new Interpolation(viewer))
            {
                // Location 2 is not set, so only points 1 and 3 get markers.
                interpolation.ShowWDInterpolation(new FocusData { StageLocation1 = At(1, 2), StageLocation3 = At(5, 6) }, layer);

                Assert.Equal(new[] { 1.0, 5.0 }, viewer.Ellipses.Select(e => e.Position.X.Value.Meters));
                // Every ellipse must be a visible 10 by 10 screen-sized marker that does not move
                // with its parent.
                Assert.All(viewer.Ellipses, e => Assert.True(e.Visible && e.ScreenWidth == 10 && e.ScreenHeight == 10 && !e.StickWithParent));
                Assert.Equal(new[] { "WD Point 1", "WD Point 3" }, viewer.Labels.Select(l => l.Text));
                // A label sits at the same stage position as its ellipse and is shifted 5 on the
                // screen, as the first label shows.
                Assert.Equal(new[] { 6.0, 6.0 }, new[] { viewer.Labels[1].Position.Y.Value.Meters, viewer.Ellipses[1].Position.Y.Value.Meters });
                Assert.Equal(new System.Drawing.Point(0, 5), viewer.Labels[0].ScreenDisplacement);
            }
            // Leaving the using block disposes the interpolation, which must remove every marker
            // it added.
            Assert.Empty(viewer.Ellipses);
            Assert.Empty(viewer.Labels);
        }

        [Fact]
        public void MarkersAreReplacedRemovedAndHidden()
        {
            var interpolation = new Interpolation(viewer);
            var data = new FocusData { StageLocation1 = At(1, 2), StageLocation2 = At(3, 4), StageLocation3 = At(5, 6) };
            interpolation.ShowWDInterpolation(data, layer);
            // A copy of the first ellipses, used to prove that the next call replaces them.
            var first = viewer.Ellipses.ToList();

            data.StageLocation1 = At(7, 8);
            interpolation.ShowWDInterpolation(data, layer);
            Assert.Equal(3, viewer.Ellipses.Count);
            // After a second show, none of the old ellipses remain, even for points whose location
            // did not change.
            Assert.Empty(viewer.Ellipses.Intersect(first));
            Assert.Equal(new[] { "WD Point 1", "WD Point 2", "WD Point 3" }, viewer.Labels.Select(l => l.Text).OrderBy(t => t));

            data.StageLocation2 = null;
            interpolation.ShowWDInterpolation(data, layer);
            Assert.Equal(new[] { "WD Point 1", "WD Point 3" }, viewer.Labels.Select(l => l.Text).OrderBy(t => t));
            // Clearing location 2 drops its marker, and the remaining ellipses are at the new X of
            // 7 and at 5.
            Assert.Equal(new[] { 5.0, 7.0 }, viewer.Ellipses.Select(e => e.Position.X.Value.Meters).OrderBy(x => x));

            // Null data clears all markers, like hiding does.
            interpolation.ShowWDInterpolation(null, layer);
            Assert.Empty(viewer.Ellipses);
            Assert.Empty(viewer.Labels);

            interpolation.ShowWDInterpolation(data, layer);
            interpolation.HideWDInterpolation();
            Assert.Empty(viewer.Ellipses);
            Assert.Empty(viewer.Labels);

            interpolation.ShowWDInterpolation(data, layer);
            interpolation.Dispose();
            // A second Dispose must not throw and must leave the viewer empty.
            interpolation.Dispose();
            Assert.Empty(viewer.Ellipses);
            Assert.Empty(viewer.Labels);
        }
    }
}
