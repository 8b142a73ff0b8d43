// Stand-in for the WPF map control (assembly Microsoft.Maps.MapControl.WPF), which cannot be had
// here. It holds only the members the program calls. It draws no map tiles: it places its pins and
// lines on a plain panel by the Web Mercator projection around Center at ZoomLevel, so the map page
// runs and shows where the markers lie.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationCollection : Collection<Location>
    {
    }

    public enum PositionOrigin
    {
        BottomLeft
    }

    public abstract class MapMode
    {
    }

    public class RoadMode : MapMode
    {
    }

    public class AerialMode : MapMode
    {
        public AerialMode() { }
        /// <summary>
        /// The labels flag is ignored and no imagery is drawn, while the library's AerialMode(true)
        /// shows aerial imagery with labels.
        /// </summary>
        public AerialMode(bool labels) { }
    }

    /// <summary>
    /// Tile address source; a plain class. UriFormat is the address template of one tile.
    /// </summary>
    public class TileSource
    {
        public string UriFormat { get; set; }

        public virtual Uri GetUri(int x, int y, int zoomLevel)
        {
            // Gives UriFormat as it stands for every tile, ignoring x, y and zoomLevel; the
            // library's tile source fills the tile's quadkey into the template.
            return new Uri(UriFormat);
        }
    }

    public class Pushpin : ContentControl
    {
        public Location Location { get; set; }
        public PositionOrigin PositionOrigin { get; set; }
    }

    public class MapPolyline : FrameworkElement
    {
        private Brush stroke;
        private Geometry geometry = Geometry.Empty;

        public LocationCollection Locations { get; set; }

        public Brush Stroke
        {
            get { return stroke; }
            set { stroke = value; InvalidateVisual(); }
        }

        public double StrokeThickness { get; set; }

        internal void SetPoints(IEnumerable<Point> points)
        {
            List<Point> list = points.ToList();
            geometry = list.Count < 2 ? Geometry.Empty : new PathGeometry(new[] { new PathFigure(list[0], new[] { new PolyLineSegment(list.Skip(1), true) }, false) });
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, new Pen(stroke, StrokeThickness), geometry);
        }
    }

    public class Map : Panel, IDisposable
    {
        private Location center = new Location(0, 0);
        private double zoomLevel = 1;

        public Map()
        {
            Background = Brushes.WhiteSmoke;
            ClipToBounds = true;
        }

        public Location Center
        {
            get { return center; }
            set { center = value; InvalidateArrange(); }
        }

        public double ZoomLevel
        {
            get { return zoomLevel; }
            set { zoomLevel = Math.Max(1, Math.Min(21, value)); InvalidateArrange(); }
        }

        public MapMode Mode { get; set; }

        public void Dispose()
        {
            Children.Clear();
        }

        private static Point World(Location l, double world)
        {
            double sin = Math.Sin(Math.Max(-85.0511, Math.Min(85.0511, l.Latitude)) * Math.PI / 180);
            return new Point((l.Longitude + 180) / 360 * world, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * world);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Position of a location on the panel, in pixels, with Center in the middle.
            double world = 256 * Math.Pow(2, zoomLevel);
            Point c = World(center, world);
            Point Project(Location l)
            {
                Point p = World(l, world);
                return new Point(p.X - c.X + finalSize.Width / 2, p.Y - c.Y + finalSize.Height / 2);
            }

            foreach (UIElement child in Children)
            {
                if (child is Pushpin pin && pin.Location != null)
                {
                    Point p = Project(pin.Location);
                    // PositionOrigin is never read here: the pin's bottom-left corner always sits
                    // on the location, while the library places a Pushpin by its PositionOrigin.
                    child.Arrange(new Rect(new Point(p.X, p.Y - child.DesiredSize.Height), child.DesiredSize));
                }
                else
                {
                    if (child is MapPolyline line && line.Locations != null)
                        line.SetPoints(line.Locations.Select(Project));
                    child.Arrange(new Rect(finalSize));
                }
            }
            return finalSize;
        }
    }
}
