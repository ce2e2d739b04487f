/*
 * Defines the scan parameter sections that the panels edit and the activity turns into a device
 * request, plus an XML helper that writes them to and reads them from files. A static scan's
 * parameters are the shared base sections plus its stop criteria.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace NovelSPECTAcqDefine
{
    public enum NovelScanType
    {
        Static
    }

    // The device's states in the order it reports them.
    public enum eNovelAcqState
    {
        Idle,
        Prepare,
        Acquire,
        Save
    }

    public class NovelScanLocationParam
    {
        public double dBedPosition;
        public double dBedHeight;
    }

    public class NovelDetectorImaging
    {
        /// <summary>
        /// These defaults are what a new AcqMain and OtherControl show, since both fill their boxes
        /// from fresh sections.
        /// </summary>
        public int nMatrix = 128;
        public double dZoom = 1;
    }

    public class NovelStaticScanStopCriteria
    {
        // Seconds and counts; 0 means no stop at that criterion.
        public int nAcqTime;
        public int nTotalCount;
    }

    public class NovelGeneralScanParam
    {
        public String strActivityName;
        public String strSeriesName;
        public String strBodyPart;
        public String strOperName;
    }

    // The sections every scan type shares.
    public class NovelScanParamBase
    {
        public NovelScanLocationParam locationScanParam;
        public NovelDetectorImaging detectorImageParam;
        /// <summary>
        /// XmlSerializer uses the field name as the element name, so renaming this field changes
        /// the saved file format.
        /// </summary>
        public NovelGeneralScanParam genenralScanParam;
    }

    public class NovelStaticScanParam : NovelScanParamBase
    {
        public NovelStaticScanStopCriteria staticStopCriteria;
    }

    /// <summary>
    /// Serializes the object's public fields and properties. The type needs a public parameterless
    /// constructor, which every section here has.
    /// </summary>
    public class xml_serializer_manager
    {
        public void serialize_to_xml(String strPath, object obj)
        {
            // StreamWriter creates the file or overwrites an existing one.
            using (StreamWriter writer = new StreamWriter(strPath))
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            }
        }

        /// <summary>
        /// Returns object, so callers cast to the type they passed in.
        /// </summary>
        public object deserialize_from_xml(String strPath, Type type)
        {
            using (StreamReader reader = new StreamReader(strPath))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
