/*
 * Turns the raw images of one acquisition into DICOM files, pairing each .raw file in a folder
 * with a .dcm file of the same name. Patient fields come from the registration, series, operator
 * and body part from the general scan section, and the image size from the matrix. Each file is a
 * 128-byte preamble, "DICM", a file meta group whose length is computed first, then the dataset
 * with pixel data last. WriteText pads strings, WriteShort handles US values, and both pass to
 * WriteElement, which writes the explicit VR little endian layout.
 */
using NovelDBDefine.DTO.Scan;
using NovelSPECTAcqDefine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace NovelSPECTAcqDicomHelper
{
    public class NovelSPECTDICOMInfo
    {
        public RegisterDTO CurrentRegist;
        public String strAcqImagePath;
        public List<String> FrameInfoList;
        public List<String> ROIInfoList;
        public String strNM2CTRegistrationMatrix;
        /// <summary>
        /// Joined with backslashes into one DS value; this list and ImageOrientationPatient must be
        /// non-null, or String.Join throws ArgumentNullException.
        /// </summary>
        public List<String> ImagePositionPatientList;
        public List<String> ImageOrientationPatient;
    }

    // Writes the acquired raw images (uint16 little endian, matrix x matrix) as DICOM Part 10 NM
    // image files in explicit VR little endian.
    public class NovelSPECTSaveDICOMParamHelper
    {
        public static readonly NovelSPECTSaveDICOMParamHelper Instance = new NovelSPECTSaveDICOMParamHelper();

        private const String NM_IMAGE_STORAGE = "1.2.840.10008.5.1.4.1.1.20";
        private const String EXPLICIT_VR_LITTLE_ENDIAN = "1.2.840.10008.1.2.1";
        private const String IMPLEMENTATION_CLASS_UID = "2.25.60255716958842633619062119301440929722";

        // Writes a .dcm file beside each .raw image in info.strAcqImagePath; false where there is none.
        public bool SetSaveDICOMParam<T>(T scanParam, NovelSPECTDICOMInfo info) where T : NovelScanParamBase
        {
            if (!Directory.Exists(info.strAcqImagePath))
                return false;
            // Only files directly in the folder are matched, not subfolders.
            String[] rawFiles = Directory.GetFiles(info.strAcqImagePath, "*.raw");
            if (rawFiles.Length == 0)
                return false;

            // Without a registration the patient name and ID are written as empty values.
            RegisterDTO regist = info.CurrentRegist ?? new RegisterDTO();
            NovelGeneralScanParam general = scanParam.genenralScanParam;
            int matrix = scanParam.detectorImageParam.nMatrix;
            foreach (String rawFile in rawFiles)
            {
                // The "2.25." root takes the GUID as a decimal integer. The leading "0" stops
                // BigInteger.Parse from reading a high first hex digit as a negative sign. A new
                // UID is made for each file.
                String sopInstanceUID = "2.25." + BigInteger.Parse("0" + Guid.NewGuid().ToString("N"), NumberStyles.HexNumber);
                // The meta group is built in memory first because its group length (0002,0000)
                // must be written before it and must equal its byte count.
                MemoryStream meta = new MemoryStream();
                WriteElement(meta, 0x00020001, "OB", new byte[] { 0, 1 });
                WriteText(meta, 0x00020002, "UI", NM_IMAGE_STORAGE);
                WriteText(meta, 0x00020003, "UI", sopInstanceUID);
                WriteText(meta, 0x00020010, "UI", EXPLICIT_VR_LITTLE_ENDIAN);
                WriteText(meta, 0x00020012, "UI", IMPLEMENTATION_CLASS_UID);

                using (FileStream file = File.Create(Path.ChangeExtension(rawFile, ".dcm")))
                {
                    file.Write(new byte[128], 0, 128);
                    file.Write(Encoding.ASCII.GetBytes("DICM"), 0, 4);
                    WriteElement(file, 0x00020000, "UL", BitConverter.GetBytes((uint)meta.Length));
                    meta.WriteTo(file);
                    // Declares UTF-8, which matches how WriteText encodes every string.
                    WriteText(file, 0x00080005, "CS", "ISO_IR 192");
                    WriteText(file, 0x00080016, "UI", NM_IMAGE_STORAGE);
                    WriteText(file, 0x00080018, "UI", sopInstanceUID);
                    WriteText(file, 0x00080060, "CS", "NM");
                    WriteText(file, 0x0008103E, "LO", general.strSeriesName);
                    WriteText(file, 0x00081070, "PN", general.strOperName);
                    WriteText(file, 0x00100010, "PN", regist.PatientName);
                    WriteText(file, 0x00100020, "LO", regist.PatientID);
                    WriteText(file, 0x00180015, "CS", general.strBodyPart);
                    WriteText(file, 0x00200032, "DS", String.Join("\\", info.ImagePositionPatientList));
                    WriteText(file, 0x00200037, "DS", String.Join("\\", info.ImageOrientationPatient));
                    WriteShort(file, 0x00280002, 1);
                    WriteText(file, 0x00280004, "CS", "MONOCHROME2");
                    // Rows and columns are both the matrix, so a raw file should hold matrix x
                    // matrix x 2 bytes. Its length is not checked against this.
                    WriteShort(file, 0x00280010, matrix);
                    WriteShort(file, 0x00280011, matrix);
                    WriteShort(file, 0x00280100, 16);
                    WriteShort(file, 0x00280101, 16);
                    WriteShort(file, 0x00280102, 15);
                    // 16 bits allocated and stored, high bit 15, pixel representation 0: unsigned
                    // 16-bit samples, matching the raw format.
                    WriteShort(file, 0x00280103, 0);
                    // The raw bytes are copied unchanged as OW. Because the raw data is little
                    // endian, it already fits the transfer syntax.
                    WriteElement(file, 0x7FE00010, "OW", File.ReadAllBytes(rawFile));
                }
            }
            return true;
        }

        private static void WriteShort(Stream stream, uint tag, int value)
        {
            // The cast keeps only the low 16 bits, so values above 65535 wrap.
            WriteElement(stream, tag, "US", BitConverter.GetBytes((ushort)value));
        }

        // Text is UTF-8 (ISO_IR 192), padded to an even length: UIDs with a NUL, the rest with a space.
        private static void WriteText(Stream stream, uint tag, String vr, String text)
        {
            // A null text becomes an empty, zero-length value.
            byte[] value = Encoding.UTF8.GetBytes(text ?? "");
            if (value.Length % 2 == 1)
            {
                Array.Resize(ref value, value.Length + 1);
                // Example: "Zhang^San" is 9 bytes and becomes 10 with a trailing space; "Bone"
                // stays 4 bytes.
                value[value.Length - 1] = (byte)(vr == "UI" ? 0 : ' ');
            }
            WriteElement(stream, tag, vr, value);
        }

        /// <summary>
        /// Writes group then element, each as a uint16, then the two VR characters. BinaryWriter is
        /// little endian. OB and OW take two reserved zero bytes and a 4-byte length. Other VRs
        /// take a 2-byte length, which limits their values to 65535 bytes.
        /// </summary>
        private static void WriteElement(Stream stream, uint tag, String vr, byte[] value)
        {
            // Left undisposed, because disposing a BinaryWriter closes the stream it wraps, and
            // the caller still needs that stream.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((ushort)(tag >> 16));
            writer.Write((ushort)tag);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            if (vr == "OB" || vr == "OW")
            {
                writer.Write((ushort)0);
                writer.Write((uint)value.Length);
            }
            else
            {
                writer.Write((ushort)value.Length);
            }
            writer.Write(value);
        }
    }
}
