/*
 * Holds the behaviour common to scan activities. A subclass registers its parameter panels and
 * implements GenerateAcqParam; StartScan uses that to build a request and sends it to the device
 * with OnReceiveBusMessage as the callback. Each reported state that differs from the last one
 * updates AcqState and calls OnAcqStateChanged for the subclass to react. NovelSPECTAcqParamHelper
 * copies a static scan's sections into the request.
 */
using NovelBusInterface;
using NovelLogManagement;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using NovelSPECTAcqDicomHelper;
using NovelSPECTDevice;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NovelSPECTScanGeneralControl
{
    public interface INovelSPECTScanWidgetCommandOwner
    {
        int OnCustomPanelCommand(string strCommandID, object value);
    }

    // Base of the scan activities: starts a scan on the device and turns its states into OnAcqStateChanged.
    public abstract class NovelSPECTScanGeneralActivity<T> where T : NovelScanParamBase
    {
        /// <summary>
        /// Success code returned by Init and expected from OnCustomPanelCommand.
        /// </summary>
        public const int NOVEL_ACTIVITY_OK = 0;

        public abstract String ActivityName { get; }
        public String ActivityDisplayName { get; set; }
        public String ActivityUID { get; set; }
        public abstract NovelScanType ScanActivityType { get; }
        public T SPECTScanParam { get; set; }
        /// <summary>
        /// Starts at Idle, the enum's zero value, until the device reports a state.
        /// </summary>
        public eNovelAcqState AcqState { get; private set; }

        // The registered panels, for the station to show.
        public List<UserControl> ScanParamControls { get; } = new List<UserControl>();
        /// <summary>
        /// Every inputer passed to OnDataFlowTurnOn is appended, duplicates included.
        /// </summary>
        public List<INovelActivityDataInputer> Inputers { get; } = new List<INovelActivityDataInputer>();

        protected UserControl _ActivityPanel;
        protected NmScanEntireProtoParam _CurrentScanParam;
        protected double _RealTimeImagePositionX, _RealTimeImagePositionY, _RealTimeImagePositionZ;
        protected NovelSPECTDICOMInfo m_novelSPECTDICOMInfo = new NovelSPECTDICOMInfo();

        public virtual int Init()
        {
            return NOVEL_ACTIVITY_OK;
        }

        protected void AddScanParamControl(UserControl panel)
        {
            ScanParamControls.Add(panel);
        }

        protected abstract bool GenerateAcqParam(ref NmScanEntireProtoParam acqParam);

        // A new request from the panels goes to the device; false if none can be made.
        public bool StartScan()
        {
            // Each call makes a new request with a new command UID, so every scan is told apart by
            // its NCmdUID.
            NmScanEntireProtoParam acqParam = new NmScanEntireProtoParam();
            acqParam.NCmdUID = Guid.NewGuid();
            if (!GenerateAcqParam(ref acqParam))
                return false;

            // Replaced only after a request is built, so a rejected start keeps the previous
            // request.
            _CurrentScanParam = acqParam;
            NovelSPECTAcqDevice.Instance.StartAcquisition(acqParam, OnReceiveBusMessage);
            return true;
        }

        public virtual void OnReceiveBusMessage(string messageID, BusMessage message)
        {
            // Repeated reports of the same state are ignored. Reports of Prepare, Acquire and
            // Save, starting from Idle, give three OnAcqStateChanged calls.
            if (message.AcqState != AcqState)
            {
                // AcqState is updated before the hook runs, so the hook sees the new state both in
                // its argument and in the property.
                eNovelAcqState oldState = AcqState;
                AcqState = message.AcqState;
                OnAcqStateChanged(oldState, AcqState);
            }
        }

        public abstract int OnCustomPanelCommand(string strCommandID, object value);

        public virtual bool ReadActivityParam(String strParamFolderPath)
        {
            return true;
        }

        public virtual bool SaveActivityParam(String strParamFolderPath)
        {
            return true;
        }

        protected virtual void OnAcqStateChanged(eNovelAcqState oldState, eNovelAcqState newState)
        {
        }

        /// <summary>
        /// Logs under the logger named "NovelMedicalStation." plus ActivityName, at INFO level.
        /// </summary>
        protected void AftAcqStateChanged(eNovelAcqState newState)
        {
            NovelLog.WriteLog(Log4NetLevel.INFO, "NovelMedicalStation", ActivityName, "Acquisition state: {0}", newState);
        }

        public virtual void SaveDICOMFile()
        {
        }

        public virtual void OnDataFlowTurnOn(INovelActivityDataInputer inputer)
        {
            Inputers.Add(inputer);
        }
    }

    public class NovelSPECTAcqParamHelper
    {
        public static readonly NovelSPECTAcqParamHelper Instance = new NovelSPECTAcqParamHelper();

        // Copies the sections into the request; false where there is neither a time nor a count to stop at.
        public bool SetStaticAcqParam(NovelStaticScanParam scanParam, ref NmScanEntireProtoParam acqParam)
        {
            NovelStaticScanStopCriteria stop = scanParam.staticStopCriteria;
            if (stop.nAcqTime <= 0 && stop.nTotalCount <= 0)
                return false;

            acqParam.dBedPosition = scanParam.locationScanParam.dBedPosition;
            acqParam.dBedHeight = scanParam.locationScanParam.dBedHeight;
            acqParam.nMatrix = scanParam.detectorImageParam.nMatrix;
            acqParam.dZoom = scanParam.detectorImageParam.dZoom;
            acqParam.nAcqTime = stop.nAcqTime;
            acqParam.nTotalCount = stop.nTotalCount;
            acqParam.strSeriesName = scanParam.genenralScanParam.strSeriesName;
            return true;
        }
    }
}
