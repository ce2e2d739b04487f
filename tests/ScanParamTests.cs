/*
 * Checks the static scan parameters from three sides: that they survive an XML round trip, that
 * building a device request copies them and needs a stop criterion, and that DICOM writing makes
 * one file per raw image with the expected header bytes. Every test starts from one parameter set
 * and its own empty temporary folder.
 */
using NovelDBDefine.DTO.Scan;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using NovelSPECTAcqDicomHelper;
using NovelSPECTScanGeneralControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace NovelSPECTStaticScanActivityTests
{
    public class ScanParamTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so the change to nAcqTime in one test
        /// does not reach the others.
        /// </summary>
        private NovelStaticScanParam m_Param = new NovelStaticScanParam
        {
            locationScanParam = new NovelScanLocationParam { dBedPosition = 350.5, dBedHeight = 120 },
            detectorImageParam = new NovelDetectorImaging { nMatrix = 4, dZoom = 1.5 },
            staticStopCriteria = new NovelStaticScanStopCriteria { nAcqTime = 300 },
            genenralScanParam = new NovelGeneralScanParam { strSeriesName = "Bone", strBodyPart = "CHEST", strOperName = "Li" }
        };
        /// <summary>
        /// A new GUID-named folder per instance means the "*.raw" search starts empty, which the
        /// first DICOM assertion relies on.
        /// </summary>
        private String m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        [Fact]
        public void ParametersSurviveXmlRoundTrip()
        {
            String strPath = Path.Combine(m_Folder, "uid.xml");
            new xml_serializer_manager().serialize_to_xml(strPath, m_Param);
            NovelStaticScanParam read = (NovelStaticScanParam)new xml_serializer_manager().deserialize_from_xml(strPath, typeof(NovelStaticScanParam));

            Assert.Equal(350.5, read.locationScanParam.dBedPosition);
            Assert.Equal(1.5, read.detectorImageParam.dZoom);
            Assert.Equal(300, read.staticStopCriteria.nAcqTime);
            Assert.Equal("Li", read.genenralScanParam.strOperName);
        }

        [Fact]
        public void SetStaticAcqParamCopiesSectionsAndNeedsAStopCriterion()
        {
            NmScanEntireProtoParam request = new NmScanEntireProtoParam();
            Assert.True(NovelSPECTAcqParamHelper.Instance.SetStaticAcqParam(m_Param, ref request));
            Assert.Equal(120, request.dBedHeight);
            Assert.Equal(4, request.nMatrix);
            Assert.Equal(300, request.nAcqTime);
            Assert.Equal("Bone", request.strSeriesName);

            // Count is already 0, so clearing the time removes the last stop criterion.
            m_Param.staticStopCriteria.nAcqTime = 0;
            Assert.False(NovelSPECTAcqParamHelper.Instance.SetStaticAcqParam(m_Param, ref request));
        }

        [Fact]
        public void SetSaveDICOMParamWritesOneDicomFilePerRawImage()
        {
            NovelSPECTDICOMInfo info = new NovelSPECTDICOMInfo
            {
                strAcqImagePath = m_Folder,
                CurrentRegist = new RegisterDTO { PatientName = "Zhang^San" },
                ImagePositionPatientList = new List<String> { "0", "0", "0" },
                ImageOrientationPatient = new List<String> { "1", "0", "0", "0", "1", "0" }
            };
            // No .raw files yet, so the helper returns false.
            Assert.False(NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam(m_Param, info));

            // 32 bytes is the 4 x 4 matrix times 2 bytes per sample.
            File.WriteAllBytes(Path.Combine(m_Folder, "Detector1.raw"), new byte[32]);
            File.WriteAllBytes(Path.Combine(m_Folder, "Detector2.raw"), new byte[32]);
            Assert.True(NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam(m_Param, info));

            String[] files = Directory.GetFiles(m_Folder, "*.dcm");
            Assert.Equal(2, files.Length);
            foreach (String strFile in files)
            {
                // ASCII decoding maps each byte to one character, so binary headers can be matched
                // as strings at the same offsets.
                String text = Encoding.ASCII.GetString(File.ReadAllBytes(strFile));
                Assert.Equal("DICM", text.Substring(128, 4));
                // Length 10 (0x0A): "Zhang^San" is 9 bytes plus one space of padding.
                Assert.Contains("PN\u000a\u0000Zhang^San ", text);
                // "Bone" is 4 bytes, even, so it has no padding.
                Assert.Contains("LO\u0004\u0000Bone", text);
                // Rows (0028,0010) and Columns (0028,0011): US 4.
                Assert.Contains("\u0010\u0000US\u0002\u0000\u0004\u0000(\u0000\u0011\u0000US\u0002\u0000\u0004\u0000", text);
            }
        }
    }
}
