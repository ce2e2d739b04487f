/*
 * Defines the flat request for one acquisition, which StartScan fills from the scan parameter
 * sections with a new NCmdUID and hands to the device.
 */
using System;

namespace NovelProtocolInterface
{
    // The acquisition request handed to the device.
    public class NmScanEntireProtoParam
    {
        public Guid NCmdUID;
        public double dBedPosition;
        public double dBedHeight;
        public int nMatrix;
        public double dZoom;
        public int nAcqTime;
        public int nTotalCount;
        public String strSeriesName;
    }
}
