/*
 * Keeps an ordered list of GPS laps and converts it to and from XML and into a DataSet table. Laps
 * come in through Add, or through XmlLoad, which hands each gpslap child's XML to Lap.XmlLoad;
 * ToXml wraps each lap's own XML in a gpslaps root and can run the result through an XSLT file.
 * Equality compares laps pairwise in order, and the hash is cached from the XML text and cleared
 * whenever a lap is added.
 */
using System;
using System.IO;

namespace Dorsara.Gps
{
    
    public class LapCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Used as the name of both the DataSet and its single table in ToDataSet.
        /// </summary>
        const string vbModule = "Laps";

        /// <summary>
        /// Holds laps in insertion order; being an untyped ArrayList, the indexer and each foreach
        /// cast its items to Lap.
        /// </summary>
        private System.Collections.ArrayList mcLaps;
        // [(Lap)]

        const string XML_ROOT = "gpslaps";
        /// <summary>
        /// XmlLoad compares element names exactly, so children with any other name, including a
        /// different letter case, are ignored.
        /// </summary>
        const string XML_LAP = "gpslap";

        public void Add(Lap lap)
        {
            try
            {
                mcLaps.Add(lap);
                // Clears the cached hash so the next GetHashCode rebuilds it from the new XML.
                m_hashCode = -1;
            }
            catch(Exception e)
            {
                // Any failure is rethrown as InvalidDataException, with the original exception
                // kept as the inner exception.
                throw new InvalidDataException(e.Message,e);
            }
        }

        public int Count
        {
            get {
                try {
                    return mcLaps.Count;
                }
                catch( Exception e ) {
                    throw new InvalidDataException(e.Message, e);
                }
            }
        }

        public Lap this[int index] {
            // An index outside 0 to Count-1 makes ArrayList throw ArgumentOutOfRangeException; it
            // is not wrapped here.
            get { return (Lap)mcLaps[index]; }
        }

        public LapCollection() : base()
        {
            this.mcLaps = new System.Collections.ArrayList();
        }

        public string ToXml()
        {
            return ToXml(string.Empty);
        }

        /// <summary>
        /// Builds the XML by concatenating each lap's ToXml inside the root, so an empty collection
        /// yields "&lt;gpslaps&gt;&lt;/gpslaps&gt;".
        /// </summary>
        public string ToXml(string xsltFilename)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            string xml = string.Empty;

            try{
                sb.Append("<");
                sb.Append(XML_ROOT);
                sb.Append(">");

                foreach( Lap objLap in this.mcLaps) {
                    sb.Append(objLap.ToXml());
                }

                sb.Append("</" );
                sb.Append(XML_ROOT);
                sb.Append(">");

                xml = sb.ToString();

                // An empty name skips the transform; a null name throws NullReferenceException
                // here, which the catch below turns into XmlException.
                if( xsltFilename.Length > 0 ){
                    // Apply transform and return.
                    xml = Dorsara.Xml.Transform.XsltTransform(xml, xsltFilename);
                } 
                
            }
            catch(System.NullReferenceException exc){
                throw new System.Xml.XmlException(exc.Message, exc);
            }

            return xml;
        }

        public void XmlLoad(string xml)
        {
            System.Xml.XmlDocument objXmlDoc = new System.Xml.XmlDocument();
            
            // Every failure, including malformed XML from LoadXml, surfaces as XmlException with
            // the original as inner exception.
            try{
                // Load xml
                objXmlDoc.LoadXml(xml);

                // Check root
                if( objXmlDoc.DocumentElement.Name == XML_ROOT ){
                    // Run through the root's laps
                    foreach( System.Xml.XmlNode N in objXmlDoc.DocumentElement.ChildNodes ) {
                        // Check childnode, if lap load and add
                        try {
                            // Laps are appended to any already held; the collection is not cleared
                            // first, and a root with another name loads nothing without error.
                            switch( N.Name ) {
                                
                                case XML_LAP:
                                {
                                    Lap objLap = new Lap();
                                    
                                    // Each lap parses its own element's OuterXml on its own, and a
                                    // NullReferenceException there skips only that child.
                                    objLap.XmlLoad(N.OuterXml);

                                    this.mcLaps.Add(objLap);
                                    // Reset per added lap so the cached hash never reflects the
                                    // list before loading.
                                    m_hashCode = -1;
                                    break;
                                }

                                default:
                                    break;
                            }
                        }
                        catch(System.NullReferenceException){}
                    }
                }
            }
            catch( Exception exc ) {
                throw new System.Xml.XmlException(exc.Message, exc);
            }
        }

        public System.Data.DataSet ToDataSet()
        {
            System.Data.DataSet dataSet = new System.Data.DataSet(vbModule);
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;

            System.Data.DataTable dataTable = 
                new System.Data.DataTable(vbModule);
            dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;

            dataTable.Columns.Add("Start Time", 
                System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Total Time", 
                System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Total Distance", 
                System.Type.GetType("System.Single"));
            dataTable.Columns.Add("Begin Latitude", 
                System.Type.GetType("System.Double"));
            dataTable.Columns.Add("End Latitude", 
                System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Begin Longitude", 
                System.Type.GetType("System.Double"));
            dataTable.Columns.Add("End Longitude", 
                System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Calories", 
                System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Track Index", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Index", 
                System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Average Heart Rate", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Max Heart Rate", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Intensity", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Average Cadence", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Trigger Method", 
                System.Type.GetType("System.Byte"));
            dataTable.Columns.Add("Max Speed", 
                System.Type.GetType("System.Single"));

            // Rows.Add maps values to columns by position, so this array must keep the same order
            // as the columns added above.
            foreach( Lap objLap in this.mcLaps ) {
                object[] rowValues = {objLap.StartTime,
                    objLap.TotalTime,
                    objLap.TotalDistance,
                    objLap.BeginLatitude,
                    objLap.EndLatitude,
                    objLap.BeginLongitude,
                    objLap.EndLongitude,
                    objLap.Calories,
                    objLap.TrackIndex,
                    objLap.Index,
                    objLap.AverageHeartRate,
                    objLap.MaxHeartRate,
                    objLap.Intensity,
                    objLap.AverageCadence,
                    objLap.TriggerMethod,
                    objLap.MaxSpeed};

                dataTable.Rows.Add(rowValues);
            }

            dataSet.Tables.Add(dataTable);

            return dataSet;

        }

        /// <summary>
        /// Cached hash of the XML text; -1 means not yet computed, and Add and XmlLoad set it back
        /// to -1.
        /// </summary>
        private int m_hashCode = -1;

        public override bool Equals(object obj)
        {
            try {
                Type objType = this.GetType();
                LapCollection objLapCollectionRefValue = null;

                // The type must match exactly, so an instance of a derived class never equals a
                // plain LapCollection.
                if( obj == null || obj.GetType() != objType ) {
                    return false;
                }

                objLapCollectionRefValue = (LapCollection)obj;

                int thisCount =  this.mcLaps.Count;
                int compareCount = objLapCollectionRefValue.Count;

                if( thisCount != compareCount ) {
                    return false;
                }

                for( int i = 0; i < thisCount; i++ ) {
                    // Laps are compared by position, so two collections with the same laps in a
                    // different order are unequal.
                    if( !((objLapCollectionRefValue[i]).Equals(this.mcLaps[i]))) {
                        return false;
                    }
                }
            }
            catch {
                throw;
            }
            finally {
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash comes from the XML text and is stored on the first call, while the stored
            // value is zero or negative. Adding laps clears the stored value.
            if( m_hashCode <= 0) {
                // Collections whose laps give identical XML get the same hash.
                m_hashCode = this.ToXml().GetHashCode();
            }
            return m_hashCode;
        }
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // The ArrayList enumerator throws InvalidOperationException if laps are added while an
            // enumeration is in progress.
            return this.mcLaps.GetEnumerator();
        }

        #endregion
    }

}
