/*
 * Finds the four grid records around a British National Grid easting and northing in a
 * comma-separated correction file, and interpolates between them to get an east shift, a north
 * shift and a geoid height. The shifts are added to the input easting and northing, and the geoid
 * height is subtracted from the given height, giving corrected values exposed as read-only
 * properties. All the work happens in the constructor, and a latitude and longitude are first
 * projected to easting and northing on the GRS80 ellipsoid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dorsara.Gis.Ellipsoids;
using System.IO;
using Dorsara.Gis.Projections;
using Dorsara.Gis.Coordinates;

namespace Dorsara.Gis
{
    internal class OSTN02Record
    {
        public OSTN02Record(LatitudeLongitudeCoordinates coordinates, string dataFileName)
        {
            LoadRecord(
                Convert.ToEastingNorthing(
                    new Grs80Ellipsoid(), new BngProjection(), coordinates),
                        coordinates.ElipsoidalHeight, dataFileName);
        }

        public OSTN02Record(EastingNorthingCoordinates coordinates, double height, string dataFileName)
        {
            LoadRecord(coordinates, height, dataFileName);
        }

        private void LoadRecord(EastingNorthingCoordinates coordinates, double height, string dataFileName)
        {
            TextReader input = new StreamReader(dataFileName);

            List<int> recordNumbers = new List<int>();
            string[] recordLines = new string[4];

            // Finds the whole-kilometre cell holding the point: easting 412345 and northing 256789
            // give indexes 412 and 256, so the cell's south-west corner is at 412000, 256000.
            int index_x = ((int)(coordinates.Easting / 1000));
            int index_y = ((int)(coordinates.Northing / 1000));

            double x = (double)(index_x * 1000);
            double y = (double)(index_y * 1000);
            
            // Corners are listed south-west, south-east, north-east, north-west, which is the
            // order the interpolation weights below expect.
            recordNumbers.Add(CalculateRecordNumber(index_x, index_y));
            recordNumbers.Add(CalculateRecordNumber(index_x + 1, index_y));
            recordNumbers.Add(CalculateRecordNumber(index_x + 1, index_y+1));
            recordNumbers.Add(CalculateRecordNumber(index_x, index_y+1));

            int cnt = 0;
            // The file is closed once the four corners are read, or on an error.
            using (input)
            {
                while (cnt < 4)
                {
                    string next_line = input.ReadLine();
                    if (next_line == null)
                    {
                        throw new InvalidDataException(dataFileName + " holds no record for a corner of the grid cell around the point.");
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        // Matching the record number followed by a comma keeps record 1798 from
                        // matching a line for 17986. Reading stops once all four corners are found.
                        if (next_line.StartsWith(recordNumbers[i].ToString().Trim() + ","))
                        {
                            recordLines[i] = next_line;
                            cnt++;
                        }
                    }
                }
            }
            
            string[] information;
            string[] information2;
            string[] information3;
            string[] information4;

            information = recordLines[0].Split(",".ToCharArray());
            information2 = recordLines[1].Split(",".ToCharArray());
            information3 = recordLines[2].Split(",".ToCharArray());
            information4 = recordLines[3].Split(",".ToCharArray());

            // Fields 3, 4 and 5 of each corner record feed the east shift, the north shift and the
            // geoid height, written with a decimal point whatever the culture.
            double t = System.Convert.ToDouble(information[3], CultureInfo.InvariantCulture);
            double u = System.Convert.ToDouble(information2[3], CultureInfo.InvariantCulture);
            double v = System.Convert.ToDouble(information3[3], CultureInfo.InvariantCulture);
            double w = System.Convert.ToDouble(information4[3], CultureInfo.InvariantCulture);

            double x1 = System.Convert.ToDouble(information[4], CultureInfo.InvariantCulture);
            double y1 = System.Convert.ToDouble(information2[4], CultureInfo.InvariantCulture);
            double z1 = System.Convert.ToDouble(information3[4], CultureInfo.InvariantCulture);
            double q1 = System.Convert.ToDouble(information4[4], CultureInfo.InvariantCulture);

            double x2 = System.Convert.ToDouble(information[5], CultureInfo.InvariantCulture);
            double y2 = System.Convert.ToDouble(information2[5], CultureInfo.InvariantCulture);
            double z2 = System.Convert.ToDouble(information3[5], CultureInfo.InvariantCulture);
            double q2 = System.Convert.ToDouble(information4[5], CultureInfo.InvariantCulture);

            double dx = coordinates.Easting - x;
            double dy = coordinates.Northing - y;
            // These are fractions of the way across the cell, from 0 up to just under 1. For the
            // example point they are 0.345 and 0.789, so the south-west corner gets weight 0.655 ×
            // 0.211 ≈ 0.138.
            double ddx = (dx / 1000);
            double ddy = (dy / 1000);

            _se = (((1 - ddx) * (1 - ddy) * t) + ((ddx) * (1 - ddy) * u) + ((ddx) * (ddy) * v) + ((1 - ddx) * (ddy) * w));
            _sn = (((1 - ddx) * (1 - ddy) * x1) + ((ddx) * (1 - ddy) * y1) + ((ddx) * (ddy) * z1) + ((1 - ddx) * (ddy) * q1));
            _sg = (((1 - ddx) * (1 - ddy) * x2) + ((ddx) * (1 - ddy) * y2) + ((ddx) * (ddy) * z2) + ((1 - ddx) * (ddy) * q2));
            // The geoid datum flag comes only from field 6 of the south-west corner.
            _geoidDatum = (Osgb36GeoidDatum)System.Convert.ToInt32(information[6]);

            _easting = coordinates.Easting + _se;
            _northing = coordinates.Northing + _sn;
            _height = height - _sg;
        }

        private int CalculateRecordNumber(int eastIndex, int northIndex)
        {
            // Each step in northing index moves 701 records on, and numbering starts at 1, so cell
            // 412, 256 gives 412 + 256 × 701 + 1 = 179869.
            return eastIndex + northIndex * 701 + 1;
        }

        private Osgb36GeoidDatum _geoidDatum;
        private double _sg;
        private double _se;
        private double _sn;
        private double _easting;
        private double _northing;
        private double _height;

        public double Easting
        {
            get { return _easting; }
        }

        public double Northing
        {
            get { return _northing; }
        }

        public double Height
        {
            get { return _height; }
        }

        public double Se
        {
            get { return _se; }
        }

        public double Sn
        {
            get { return _sn; }
        }

        public double Sg
        {
            get { return _sg; }
        }

        public Osgb36GeoidDatum RegionGeoidDatum
        {
            get { return _geoidDatum; }
        }
    }
}
