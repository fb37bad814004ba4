/*
 * Handles the toolbar click that pulls data off the device and shows it on the map. It asks
 * GPSControl how the device can be reached, then gathers a tracklog and waypoints either over the
 * protocol or from files on the USB disk. The gathered data is written to a GPX file the user
 * chooses. That saved file, not the in-memory data, is parsed again to build the map notes, which
 * LoadWaypointsOntoMap files under a shared top-level folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using ESRI.ArcGISExplorer.Application;
using ESRI.ArcGISExplorer.Application.Events;

using Dorsara.Gps;
using USBNames;
using System.Windows.Forms;
using ZennoMex;



namespace ZennoMex
{
    /// <summary>
    /// A button add-in that retrieves tracks and waypoints from a connected GPS device,
    /// saves them as a GPX file and adds them to the map.
    /// </summary>
    public class RetrieveGPSData : ESRI.ArcGISExplorer.Application.Button
    {

       /// <summary>
       /// When no device is found, it shows a message and returns before any file is written or the
       /// map is touched.
       /// </summary>
       public override void OnClick()
       {
            DeviceBase gpsDevice;
            string gfNameComplete="";
            string[] gpsAttributesArray;
            string gpsData = "";
            
            WaypointCollection gpsWayPts = new WaypointCollection();
            Tracklog gpsTrkLog = new Tracklog();
            
            List<ESRI.ArcGISExplorer.Mapping.MapItem> gpsWayPtsNotes;
            List<ESRI.ArcGISExplorer.Mapping.Note> gpsTrkPtsNotes;

            gpsDevice = new GarminDevice();

            GPSControl gpsC = new GPSControl();

            gpsAttributesArray= gpsC.GetTypeofGPS(gpsDevice);
            
            if (gpsAttributesArray[0] == "protocol")
            {
                gpsWayPts = gpsDevice.GetWaypoints();
                TracklogCollection AllTracklogs = gpsDevice.GetTracklogs();
                // Only the first tracklog the device returns is kept; with none, the track stays
                // empty and the waypoints are still saved.
                if (AllTracklogs.Count > 0) gpsTrkLog = AllTracklogs[0];
            }
            else
                if (gpsAttributesArray[0] == "")
                {
                    MessageBox.Show("No compatible USB device found.", "ERROR");
                    return;
                }
                else
                {
                    // In USB mode, slot 2 holds the device's output GPX file, which is the file
                    // the track is read from.
                    gpsData = gpsAttributesArray[2];

                    //Load in the tracks for the specified garmin device
                    XDocument gpxTracks = gpsC.GetGpxDoc(gpsData);
                    // Download the tracks
                    gpsTrkLog = gpsC.DownloadGPXTracks(gpxTracks);

                    //Use the start and end dates of the downloaded track as the dates to search
                    //the files on the garmin device. A track without points has no days, so no
                    //waypoint file is taken.
                    DateTime firstTrkDate = gpsTrkLog.Trackpoints.Count == 0 ? DateTime.MaxValue : Convert.ToDateTime(gpsC.ConvertGarminTime(gpsTrkLog.Trackpoints[0].Time));
                    // lastTrkDate ends as the last trackpoint, in order, whose day differs from
                    // the first point's day; if all points share one day, it stays equal to
                    // firstTrkDate. For points on days 1, 2, 3, 1 it is the day-3 point.
                    DateTime lastTrkDate = firstTrkDate;
                    foreach (Trackpoint gpsTrkPt in gpsTrkLog.Trackpoints)
                    {
                        DateTime checkDt= System.Convert.ToDateTime(gpsC.ConvertGarminTime(gpsTrkPt.Time));
                        if (checkDt.Date != firstTrkDate.Date)
                        {
                            lastTrkDate = checkDt;
                        }
                    }
                    // Use the last date and first date in the trackpoint collection to incrementally
                    // process waypoint files
                    var gpsfiles = from file in new DirectoryInfo(gpsAttributesArray[3]).GetFiles()
                                   where (file.LastWriteTime.Date >= firstTrkDate.Date &&
                                   file.LastWriteTime.Date <= lastTrkDate.Date)
                                   select file;

                    // Each file in the input folder whose last-write day falls within the track's
                    // day range is loaded as GPX, and its waypoints are appended; a file that is
                    // not valid XML throws.
                    XDocument gpxWayPoints;
                    WaypointCollection tmpWpts;
                    
                    foreach (var gpsdownfile in gpsfiles)
                    {
                        gpxWayPoints = gpsC.GetGpxDoc(gpsdownfile.FullName);
                        tmpWpts = gpsC.DownloadGPXWaypoints(gpxWayPoints);
                        foreach (Waypoint tWp in tmpWpts)
                        {
                            gpsWayPts.Add(tWp);
                        }
                    }
                }
           {
               // Reached after either source branch has filled the tracklog and waypoint
               // collections.
               if (gpsAttributesArray[0] != "")
                    {
                       //Put the information on a variable then into the gpx file
                        gpsData = gpsC.BuildGPXFile(gpsTrkLog, gpsWayPts);

                        gfNameComplete = gpsC.SaveGPXFile(gpsData,gpsAttributesArray[0]);

                        // An empty name means the user cancelled or nothing was written, so the
                        // map is left unchanged.
                        if (gfNameComplete != "")
                        {
                            //Standard way to extract waypoints
                            // The saved file is parsed back, so the map shows exactly what was
                            // written, through the same parsing used for any GPX file.
                            XDocument gpxDoc = gpsC.GetGpxDoc(gfNameComplete);
                            gpsWayPts = gpsC.DownloadGPXWaypoints(gpxDoc);
                            gpsWayPtsNotes = gpsC.GPXWaypointsToNotes(gpsWayPts); 
                            //Standard way to extract trackpoints
                            gpsTrkLog = gpsC.DownloadGPXTracks(gpxDoc);
                            gpsTrkPtsNotes = gpsC.GPXTracksToLine(gpsTrkLog); 
                            // The file name without its extension names the subfolder that holds
                            // this download.
                            string sFileName = Path.GetFileNameWithoutExtension(gfNameComplete);
                            LoadWaypointsOntoMap(gpsWayPtsNotes, gpsTrkPtsNotes, sFileName);
                        }
                    }
           }
        }

        /// <summary>
        /// Reuses the map's top-level "GPS Logs" folder when it exists, otherwise creates it. A
        /// subfolder named newfolder is built holding the waypoint notes, and the track notes are
        /// moved into it. That subfolder then moves into the top-level folder, which is added to
        /// the map's child items.
        /// </summary>
        private void LoadWaypointsOntoMap(List<ESRI.ArcGISExplorer.Mapping.MapItem> nts, List<ESRI.ArcGISExplorer.Mapping.Note> trks, string newfolder)
        {
                        ESRI.ArcGISExplorer.Mapping.Map currentmap = ESRI.ArcGISExplorer.Application.Application.ActiveMapDisplay.Map;

                        ESRI.ArcGISExplorer.Mapping.Folder productFolder = new ESRI.ArcGISExplorer.Mapping.Folder();
                        if (currentmap.Contains(currentmap.FindByName("GPS Logs")))
                        {
                            productFolder = currentmap.FindByName("GPS Logs") as ESRI.ArcGISExplorer.Mapping.Folder;
                        }
                        else
                            productFolder = new ESRI.ArcGISExplorer.Mapping.Folder("GPS Logs");

                        ESRI.ArcGISExplorer.Mapping.Folder ptsFolder = new ESRI.ArcGISExplorer.Mapping.Folder(newfolder, nts);
                        foreach (ESRI.ArcGISExplorer.Mapping.Note trksnote in trks)
                        {
                            trksnote.MoveTo(ptsFolder);
                        }
                        ptsFolder.MoveTo(productFolder);
                        currentmap.ChildItems.Add(productFolder);
        }
    }
}
