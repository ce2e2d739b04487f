/*
 * Runs a static SPECT scan inside the general scan activity framework. Init registers three
 * parameter controls and creates an empty NovelStaticScanParam. ReadActivityParam may replace that
 * object from a per-activity XML file and push its values into the controls. GenerateAcqParam and
 * SaveActivityParam pull the controls' current values back into it. When the acquisition state
 * becomes Save, DICOM output is set up from the current scan and any registration input. Turning
 * on data flow copies the body part and operator name from that registration into the advanced
 * settings control.
 */
using NovelGeneralAcqActivityNS.NovelNetConnector;
using NovelImageInterface;
using NovelImageObjectNS;
using NovelLogManagement;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using NovelSPECTAcqDicomHelper;
using NovelSPECTAcqParamControl;
using NovelSPECTAcqParamControl.MainParamCtrls;
using NovelSPECTAcqParamControl.Other;
using NovelSPECTScanGeneralControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NovelSPECTStaticScanActivityNS
{
    /// <summary>
    /// Static-scan specialisation of the general SPECT activity, also serving as a scan widget
    /// command owner and an image view event handler.
    /// </summary>
    public class NovelSPECTStaticScanActivity : NovelSPECTScanGeneralActivity<NovelStaticScanParam>, INovelSPECTScanWidgetCommandOwner, INovelImageViewControllerEvent
    {
        public NovelSPECTStaticScanActivity()
        {
        }

        public override String ActivityName
        {
            get { return "NovelSPECTStaticScanActivity"; }
        }

        public String SPECTAcpState { get; set; }
        public String SPECTAcpTime { get; set; }
        public string SPECTAcpType { get; set; }
        public string SPECTAcpRemainingTime { get; set; }
        public string SPECTAcpRemainingCount { get; set; }
        public string SPECTAcpDet1TotalCount { get; set; }
        public string SPECTAcpDet1CountRate { get; set; }
        public string SPECTAcpDet2TotalCount { get; set; }
        public string SPECTAcpDet2CountRate { get; set; }

        public NovelInstance[] ListInstance
        {
            get { return m_listInstance; }
            set {  }
        }

        public List<ulong> Det1Points { get; set; }
        public List<ulong> Det2Points { get; set; }

        public override NovelScanType ScanActivityType
        {
            get { return NovelScanType.Static; }
        }
        private NovelInstance[] m_listInstance = new NovelInstance[2];//该activity创建两个探头的Instance
        /// <summary>
        /// These three controls are built for the Static scan type at construction. Init registers
        /// them, and ConfigAcqParm, ReadActivityParam and SaveActivityParam exchange values with
        /// them, so they hold the live user-edited parameters.
        /// </summary>
        OtherControl othercontrol = new OtherControl(NovelScanType.Static);
        AcqMainCtrl mainScanParamControl = new AcqMainCtrl(NovelScanType.Static);
        ScanAdvanceSettingControl advanceSettingControl = new ScanAdvanceSettingControl(NovelScanType.Static);

        /// <summary>
        /// Registers the controls and replaces SPECTScanParam only when the base Init returns
        /// NOVEL_ACTIVITY_OK; any other code is passed back unchanged and nothing is registered.
        /// </summary>
        public override int Init() {
            int returnCode = base.Init();

            if (returnCode == NOVEL_ACTIVITY_OK)
            {
                SPECTScanParam = new NovelStaticScanParam();
                // set activity panel to null to avoid acq activity launcher reset
                _ActivityPanel = null;

                // Register ScanWidgets
                base.AddScanParamControl(mainScanParamControl);
                base.AddScanParamControl(othercontrol);
                base.AddScanParamControl(advanceSettingControl);
            }

            return returnCode;
        }
        private string strLogFile = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

        /// <summary>
        /// Collects the current UI values into SPECTScanParam. Null sub-objects are created first
        /// because each GetParams call takes them by ref and fills them.
        /// </summary>
        private void ConfigAcqParm()
        {
            if (SPECTScanParam.detectorImageParam == null)
                SPECTScanParam.detectorImageParam = new NovelDetectorImaging();
            if (SPECTScanParam.staticStopCriteria == null)
                SPECTScanParam.staticStopCriteria = new NovelStaticScanStopCriteria();
            if (SPECTScanParam.genenralScanParam == null)
                SPECTScanParam.genenralScanParam = new NovelGeneralScanParam();
            if (SPECTScanParam.locationScanParam == null)
                SPECTScanParam.locationScanParam = new NovelScanLocationParam();

            // Both the activity name and the series name come from the same display name.
            SPECTScanParam.genenralScanParam.strActivityName = ActivityDisplayName;
            SPECTScanParam.genenralScanParam.strSeriesName = ActivityDisplayName;

            mainScanParamControl.AcqMain.GetParams(ref SPECTScanParam.locationScanParam,
                                                   ref SPECTScanParam.detectorImageParam,
                                                   ref SPECTScanParam.staticStopCriteria);
            // othercontrol gets the same location and detector objects after the main control, so
            // any field that both controls write ends up with othercontrol's value.
            othercontrol.GetParams(ref SPECTScanParam.locationScanParam,
                                   ref SPECTScanParam.detectorImageParam);
            advanceSettingControl.GetParams(ref SPECTScanParam.genenralScanParam);
        }

        #region extends from NovelSPECTScanGeneralActivity
        /// <summary>
        /// Refreshes SPECTScanParam from the controls before converting it, so the acquisition
        /// always uses what is on screen. The result is whatever the helper reports.
        /// </summary>
        protected override bool GenerateAcqParam(ref NmScanEntireProtoParam acqParam)
        {
            ConfigAcqParm();

            return NovelSPECTAcqParamHelper.Instance.SetStaticAcqParam(SPECTScanParam, ref acqParam);
        }
        #endregion
        /// <summary>
        /// 绑定数据集
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 消息
        /// </summary>
        /// <param name="messageID"></param>
        /// <param name="message"></param>
        public override void OnReceiveBusMessage(string messageID, NovelBusInterface.BusMessage message)
        {
            base.OnReceiveBusMessage(messageID, message);
        }

        /// <summary>
        /// 工作面板按钮点击
        /// </summary>
        /// <param name="strCommandID"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override int OnCustomPanelCommand(string strCommandID, object value)
        {
            return 0;
        }

        /// <summary>
        /// 读取NovelStaticScanParam
        /// </summary>
        /// <param name="strParamFolderPath"></param>
        /// <returns></returns>
        public override bool ReadActivityParam(String strParamFolderPath)
        {
            base.ReadActivityParam(strParamFolderPath);

            String strParamFileFullPath = Path.Combine(strParamFolderPath, ActivityUID + ".xml");
            if (File.Exists(strParamFileFullPath))
            {
                xml_serializer_manager serializer = new xml_serializer_manager();
                SPECTScanParam = serializer.deserialize_from_xml(strParamFileFullPath, typeof(NovelStaticScanParam)) as NovelStaticScanParam;

                // Loaded values go into the controls so the UI matches the file. This is the
                // reverse of the GetParams calls used when saving.
                othercontrol.SetParams(SPECTScanParam.locationScanParam, SPECTScanParam.detectorImageParam);
                advanceSettingControl.SetParams(SPECTScanParam.genenralScanParam);
                mainScanParamControl.AcqMain.SetParams(SPECTScanParam.locationScanParam,
                                                          SPECTScanParam.detectorImageParam,
                                                          SPECTScanParam.staticStopCriteria);
            }
            return true;
        }

        /// <summary>
        /// 保存NovelStaticScanParam
        /// </summary>
        /// <param name="strParamFolderPath"></param>
        /// <returns></returns>
        public override bool SaveActivityParam(String strParamFolderPath)
        {
            base.SaveActivityParam(strParamFolderPath);

            String strParamFileFullPath = Path.Combine(strParamFolderPath, ActivityUID + ".xml");
            xml_serializer_manager serializer = new xml_serializer_manager();
            if (SPECTScanParam.detectorImageParam == null)
                SPECTScanParam.detectorImageParam = new NovelDetectorImaging();
            if (SPECTScanParam.staticStopCriteria == null)
                SPECTScanParam.staticStopCriteria = new NovelStaticScanStopCriteria();
            if (SPECTScanParam.genenralScanParam == null)
                SPECTScanParam.genenralScanParam = new NovelGeneralScanParam();
            if (SPECTScanParam.locationScanParam == null)
                SPECTScanParam.locationScanParam = new NovelScanLocationParam();
            mainScanParamControl.AcqMain.GetParams(ref SPECTScanParam.locationScanParam,
                                                   ref SPECTScanParam.detectorImageParam,
                                                   ref SPECTScanParam.staticStopCriteria);
            othercontrol.GetParams(ref SPECTScanParam.locationScanParam,
                                   ref SPECTScanParam.detectorImageParam);
            advanceSettingControl.GetParams(ref SPECTScanParam.genenralScanParam);
            serializer.serialize_to_xml(strParamFileFullPath, SPECTScanParam);
            return true;
        }

        protected override void OnAcqStateChanged(eNovelAcqState oldState, eNovelAcqState newState)
        {
            base.OnAcqStateChanged(oldState, newState);

            // A failure in the DICOM save is logged and reported to the user like a false result
            // in SaveDICOMFile; AftAcqStateChanged runs either way.
            try
            {
                if (newState == eNovelAcqState.Save)
                {
                    SaveDICOMFile();
                }
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.ERROR, "NovelMedicalStation", "NovelSPECTStaticScanActivity",
                                  "Save DICOM file failed, error: {0}", ex.Message);
                MessageBox.Show("保存图像失败！", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Called after the base handler and after any save attempt, for every state change,
            // including one whose DICOM save threw.
            base.AftAcqStateChanged(newState);
        }

        /// <summary>
        /// Does nothing beyond the base call when _CurrentScanParam is null. Otherwise it fills the
        /// shared m_novelSPECTDICOMInfo and hands it to the DICOM helper.
        /// </summary>
        public override void SaveDICOMFile()
        {
            base.SaveDICOMFile();
            String strImageDir = null;
            if (_CurrentScanParam != null)
            {
                string guidStr = _CurrentScanParam.NCmdUID.ToString();
                string strServerPath = NetworkConnection.GetServerPath();

                // The image folder is built by string concatenation. For example, server path P
                // and command UID U give P\U\Acquired.
                strImageDir = strServerPath + "\\" + guidStr + "\\Acquired";

                NovelDBDefine.DTO.Scan.RegisterDTO novelRegist = null;
                // A registration is used only if the first inputer's data source is of type
                // Registration. Otherwise novelRegist stays null and is passed on as null.
                if (Inputers.Count > 0)
                {
                    if (Inputers[0].DataSource != null &&
                        Inputers[0].DataSource.DataType.DataSourceType == eDataSourceType.Registration)
                    {
                        novelRegist = Inputers[0].DataSource.DataBody as NovelDBDefine.DTO.Scan.RegisterDTO;
                    }
                }

                // Image position is the real-time X, Y, Z values in that order, each converted
                // with ToString.
                List<string> listImagePositionPatient = new List<string>();
                listImagePositionPatient.Add(_RealTimeImagePositionX.ToString());
                listImagePositionPatient.Add(_RealTimeImagePositionY.ToString());
                listImagePositionPatient.Add(_RealTimeImagePositionZ.ToString());

                // In DICOM Image Orientation (Patient), these six values are the row direction
                // cosines (1,0,0) followed by the column direction cosines (0,1,0), so rows run
                // along the patient x axis and columns along the y axis.
                List<string> listImageOrientationPatient = new List<string>();
                listImageOrientationPatient.Add("1");
                listImageOrientationPatient.Add("0");
                listImageOrientationPatient.Add("0");
                listImageOrientationPatient.Add("0");
                listImageOrientationPatient.Add("1");
                listImageOrientationPatient.Add("0");

                m_novelSPECTDICOMInfo.CurrentRegist = novelRegist;
                m_novelSPECTDICOMInfo.strAcqImagePath = strImageDir;
                // Frame, ROI and NM-to-CT matrix entries are set to null on each save, so this
                // object carries no such values into the static series.
                m_novelSPECTDICOMInfo.FrameInfoList = null;
                m_novelSPECTDICOMInfo.ROIInfoList = null;
                m_novelSPECTDICOMInfo.strNM2CTRegistrationMatrix = null;
                m_novelSPECTDICOMInfo.ImagePositionPatientList = listImagePositionPatient;
                m_novelSPECTDICOMInfo.ImageOrientationPatient = listImageOrientationPatient;

                // A false result from the helper only shows an error box. Exceptions from the
                // helper reach the catch in OnAcqStateChanged instead.
                if (!NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam<NovelStaticScanParam>(SPECTScanParam, m_novelSPECTDICOMInfo))
                {
                    MessageBox.Show("保存图像失败！", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Uses the same first-inputer registration lookup as SaveDICOMFile, after the base handler
        /// has processed the new inputer.
        /// </summary>
        public override void OnDataFlowTurnOn(INovelActivityDataInputer inputer)
        {
            base.OnDataFlowTurnOn(inputer);
            NovelDBDefine.DTO.Scan.RegisterDTO novelRegist = null;
            if (Inputers.Count > 0)
            {
                if (Inputers[0].DataSource != null &&
                    Inputers[0].DataSource.DataType.DataSourceType == eDataSourceType.Registration)
                {
                    novelRegist = Inputers[0].DataSource.DataBody as NovelDBDefine.DTO.Scan.RegisterDTO;
                }
            }

            // Body part and operator are each set only when non-empty, so a missing value leaves
            // whatever the advanced settings control already holds.
            if (novelRegist != null && novelRegist.CheckInfo != null)
            {
                string organName = novelRegist.CheckInfo.OrganName;
                if (!String.IsNullOrEmpty(organName))
                {
                    advanceSettingControl.SetBodyPart(organName);
                }
                

                string oper = novelRegist.CheckInfo.OperateDoctorName;
                if (!String.IsNullOrEmpty(oper))
                {
                    advanceSettingControl.SetOperName(oper);
                }                
            }
        }
    }
}
