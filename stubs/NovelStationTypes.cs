// Stand-ins for the station's own types that the activity uses: its bus message, its database
// records, the data flow between activities and the image viewer's types.
using NovelSPECTAcqDefine;
using System;

namespace NovelBusInterface
{
    // Carries the acquisition device's state.
    public class BusMessage
    {
        public eNovelAcqState AcqState;
    }
}

namespace NovelDBDefine.ScanDB
{
    public class CheckInfoEntity
    {
        public String OrganName { get; set; }
        public String OperateDoctorName { get; set; }
    }
}

namespace NovelDBDefine.DTO.Scan
{
    public class RegisterDTO
    {
        public String PatientID { get; set; }
        public String PatientName { get; set; }
        public NovelDBDefine.ScanDB.CheckInfoEntity CheckInfo { get; set; }
    }
}

namespace NovelSPECTScanGeneralControl
{
    public enum eDataSourceType
    {
        Registration
    }

    public class NovelActivityDataType
    {
        public eDataSourceType DataSourceType { get; set; }
    }

    public class NovelActivityDataSource
    {
        public NovelActivityDataType DataType { get; set; }
        public object DataBody { get; set; }
    }

    public interface INovelActivityDataInputer
    {
        NovelActivityDataSource DataSource { get; }
    }
}

namespace NovelImageObjectNS
{
    public class NovelInstance
    {
    }
}

namespace NovelImageInterface
{
    public interface INovelImageViewControllerEvent
    {
    }
}
