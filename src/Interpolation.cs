/*
 * Draws up to three working-distance points from focus interpolation data as markers on a viewer
 * layer, each made of a small ellipse plus a label beneath it, through the viewer objects service
 * given at construction. ShowWDInterpolation rebuilds each marker from scratch whenever its stage
 * location is set, and removes it when the location is missing or the data is null.
 * HideWDInterpolation and Dispose remove all six viewer objects. The six fields are the only
 * record of what is on screen, so every destroy call is paired with a null check or a replacement.
 */
using System;
using System.Drawing;
using Plugin.SEM.Interfaces.DataStructures;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Plugin.SEM.Interfaces;

namespace Plugin.SEM.Infrastructure
{
    public class Interpolation:IDisposable
    {
        /// <summary>
        /// Marker diameter in screen units, so the ellipse keeps the same on-screen size at any
        /// zoom.
        /// </summary>
        private const int wdMarkerSize = 10;
        /// <summary>
        /// Pen and brush come from the shared system sets and are never disposed here; only the
        /// font below is created per instance and owned by it.
        /// </summary>
        private Pen WdMarkerPen = Pens.White;
        private Brush WdLabelBrush = Brushes.White;
        private Font WdLabelFont = new Font(FontFamily.GenericSerif, 10f);
        private IViewerObjectsService viewerObjectsService;
        private IEllipseViewerObject ellipse_WD1;
        private IEllipseViewerObject ellipse_WD2;
        private IEllipseViewerObject ellipse_WD3;
        private ILabelViewerObject label_WD1;
        private ILabelViewerObject label_WD2;
        private ILabelViewerObject label_WD3;
        /// <summary>
        /// Set once Dispose has run, so a second Dispose call does nothing.
        /// </summary>
        private bool disposed;

        public Interpolation(IViewerObjectsService viewerObjectsService)
        {
            this.viewerObjectsService = viewerObjectsService;
        }

        /// <summary>
        /// Handles the three points independently with the same steps, so one point can be shown
        /// while another is removed. Calling it again with new data moves markers by destroying and
        /// recreating them, never by editing the old ones.
        /// </summary>
        public void ShowWDInterpolation(IFocusInterpolationData interpolationData, ILayer parentLayer)
        {
            if (interpolationData != null && interpolationData.StageLocation1.HasValue)
            {
                // An old marker is destroyed before the field is overwritten. Without this, the
                // old ellipse would stay on the layer with no field left pointing at it.
                if (ellipse_WD1 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD1);
                }

                ellipse_WD1 = viewerObjectsService.CreateEllipseOnTop(parentLayer);
                ellipse_WD1.Position = interpolationData.StageLocation1.Value;
                ellipse_WD1.Pen = WdMarkerPen;
                ellipse_WD1.ScreenWidth = wdMarkerSize;
                ellipse_WD1.ScreenHeight = wdMarkerSize;
                ellipse_WD1.Visible = true;
                // With StickWithParent off, the marker stays where it was placed and does not
                // follow its parent layer.
                ellipse_WD1.StickWithParent = false; // Meas immovable

                if (label_WD1 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD1);
                }
                label_WD1 = viewerObjectsService.CreateLabelOnTop(parentLayer);
                // The label shares the ellipse position and is moved 5 screen units down, so the
                // text sits just under the marker.
                label_WD1.Position = ellipse_WD1.Position;
                label_WD1.ScreenDisplacement = new Point(0, 5);
                label_WD1.Font = WdLabelFont;
                label_WD1.Brush = WdLabelBrush;
                label_WD1.Text = "WD Point 1";
                label_WD1.Visible = true;
                label_WD1.StickWithParent = false; // Meas immovable
            }
            else
            {
                // No data or no first location: remove any earlier marker and null the fields, so
                // later calls and Dispose skip them.
                if (ellipse_WD1 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD1);
                    ellipse_WD1 = null;
                }

                if (label_WD1 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD1);
                    label_WD1 = null;
                }
            }

            if (interpolationData != null && interpolationData.StageLocation2.HasValue)
            {
                if (ellipse_WD2 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD2);
                }
                ellipse_WD2 = viewerObjectsService.CreateEllipseOnTop(parentLayer);
                ellipse_WD2.Position = interpolationData.StageLocation2.Value;
                ellipse_WD2.Pen = WdMarkerPen;
                ellipse_WD2.ScreenWidth = wdMarkerSize;
                ellipse_WD2.ScreenHeight = wdMarkerSize;
                ellipse_WD2.Visible = true;
                ellipse_WD2.StickWithParent = false; // Meas immovable

                if (label_WD2 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD2);
                }
                label_WD2 = viewerObjectsService.CreateLabelOnTop(parentLayer);
                label_WD2.Position = ellipse_WD2.Position;
                label_WD2.ScreenDisplacement = new Point(0, 5);
                label_WD2.Font = WdLabelFont;
                label_WD2.Brush = WdLabelBrush;
                label_WD2.Text = "WD Point 2";
                label_WD2.Visible = true;
                label_WD2.StickWithParent = false; // Meas immovable
            }
            else
            {
                if (ellipse_WD2 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD2);
                    ellipse_WD2 = null;
                }

                if (label_WD2 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD2);
                    label_WD2 = null;
                }
            }

            if (interpolationData != null && interpolationData.StageLocation3.HasValue)
            {
                if (ellipse_WD3 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD3);
                }


                ellipse_WD3 = viewerObjectsService.CreateEllipseOnTop(parentLayer);
                ellipse_WD3.Position = interpolationData.StageLocation3.Value;
                ellipse_WD3.Pen = WdMarkerPen;
                ellipse_WD3.ScreenWidth = wdMarkerSize;
                ellipse_WD3.ScreenHeight = wdMarkerSize;
                ellipse_WD3.Visible = true;
                ellipse_WD3.StickWithParent = false; // Meas immovable


                if (label_WD3 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD3);
                }
                label_WD3 = viewerObjectsService.CreateLabelOnTop(parentLayer);
                label_WD3.Position = ellipse_WD3.Position;
                label_WD3.ScreenDisplacement = new Point(0, 5);
                label_WD3.Font = WdLabelFont;
                label_WD3.Brush = WdLabelBrush;
                label_WD3.Text = "WD Point 3";
                label_WD3.Visible = true;
                label_WD3.StickWithParent = false; // Meas immovable
            }
            else
            {
                if (ellipse_WD3 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD3);
                    ellipse_WD3 = null;
                }

                if (label_WD3 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD3);
                    label_WD3 = null;
                }
            }
        }

        /// <summary>
        /// Does the same removal as the empty-data branches of ShowWDInterpolation for all three
        /// points. The null checks make repeated calls harmless, and ShowWDInterpolation can
        /// recreate the markers afterwards.
        /// </summary>
        public void HideWDInterpolation()
        {

            if (ellipse_WD1 != null)
            {
                viewerObjectsService.DestroyEllipse(ellipse_WD1);
                ellipse_WD1 = null;
            }


            if (label_WD1 != null)
            {
                viewerObjectsService.DestroyLabel(label_WD1);
                label_WD1 = null;
            }



            if (ellipse_WD2 != null)
            {
                viewerObjectsService.DestroyEllipse(ellipse_WD2);
                ellipse_WD2 = null;
            }

            if (label_WD2 != null)
            {
                viewerObjectsService.DestroyLabel(label_WD2);
                label_WD2 = null;
            }

            if (ellipse_WD3 != null)
            {
                viewerObjectsService.DestroyEllipse(ellipse_WD3);
                ellipse_WD3 = null;
            }

            if (label_WD3 != null)
            {
                viewerObjectsService.DestroyLabel(label_WD3);
                label_WD3 = null;
            }
        }

        #region IDisposable

        /// <summary>
        /// Overload this class and override this method to release the specific resources.
        /// </summary>
        /// <param name="disposing">A Boolean that determine if the function is called from the Dispose Method.</param>
        protected virtual void OnDispose(bool disposing)
        {
            // Runs only from Dispose. The finalizer passes false, so the viewer service and the
            // font are not touched during finalization.
            if (disposing)
            {
                // The viewer objects are destroyed before the font is disposed, so no live label
                // is left holding a disposed font.
                if (ellipse_WD1 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD1);
                    ellipse_WD1 = null;
                }

                if (label_WD1 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD1);
                    label_WD1 = null;
                }

                if (ellipse_WD2 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD2);
                    ellipse_WD2 = null;
                }

                if (label_WD2 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD2);
                    label_WD2 = null;
                }

                if (ellipse_WD3 != null)
                {
                    viewerObjectsService.DestroyEllipse(ellipse_WD3);
                    ellipse_WD3 = null;
                }

                if (label_WD3 != null)
                {
                    viewerObjectsService.DestroyLabel(label_WD3);
                    label_WD3 = null;
                }

                WdLabelFont.Dispose();
                // After this the font field is null, so the instance must not be used to show
                // markers again.
                WdLabelFont = null;

            }
        }

        /// <summary>
        /// Cleans up and releases all resources of the object.
        /// </summary>
        /// <remarks>
        /// Call the <see cref="Dispose()"/> Method when you finish using the <see cref="Object"/>. 
        /// The <see cref="Dispose()"/> Method leaves the <see cref="Object"/> in an unusable state. 
        /// </remarks>
        public void Dispose()
        {
            // The flag is set after OnDispose, and finalization is suppressed because the cleanup
            // has already run.
            if (!disposed)
            {
                OnDispose(true);
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Finalizes this instance of <see cref="Object"/> class.
        /// </summary>
        ~Interpolation()
        {
            // Passes false, which does no work in this class. A derived override could use this
            // path for unmanaged cleanup only.
            OnDispose(false);
        }

        #endregion
    }
}
