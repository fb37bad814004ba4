/*
 * The start example: plays the host program's part and no more. It creates the add-in's
 * RetrieveGPSData button, clicks it, and prints the "GPS Logs" folder tree of the (stand-in) map:
 * folder names, and for each note its name, symbol, geometry coordinates (latitude, longitude, Z),
 * popup and label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Mapping;

namespace Start
{
    /// <summary>
    /// Clicks the add-in's button once and prints what it put on the map.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new ZennoMex.RetrieveGPSData().OnClick();

            MapItem logs = ESRI.ArcGISExplorer.Application.Application.ActiveMapDisplay.Map.FindByName("GPS Logs");
            if (logs == null)
            {
                Console.WriteLine("The map has no \"GPS Logs\" folder.");
                return;
            }
            Print(logs, "");
        }

        /// <summary>
        /// Prints item, and under a folder its child items, indented by depth.
        /// </summary>
        private static void Print(MapItem item, string indent)
        {
            Note note = item as Note;
            if (note == null)
            {
                Console.WriteLine(indent + "[" + item.Name + "]");
                foreach (MapItem child in ((IMapItemParent)item).ChildItems)
                {
                    Print(child, indent + "  ");
                }
                return;
            }
            Console.WriteLine(indent + note.Name + "  symbol: " + note.Graphic.Symbol.Name + "  popup: \"" + note.Popup.Content + "\"  label: \"" + note.Graphic.Label + "\"");
            Point point = note.Graphic.Geometry as Point;
            IList<Point> points = point != null ? (IList<Point>)new Point[] { point } : ((Polyline)note.Graphic.Geometry).Points;
            foreach (Point p in points)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}    {1} {2} {3}", indent, p.Y, p.X, p.Z));
            }
        }
    }
}
