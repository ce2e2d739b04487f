// Stand-in for the SPECT acquisition device: writes an empty raw image per detector (uint16, matrix x
// matrix) under server path\NCmdUID\Acquired and reports its states, Save last, as bus messages.
using NovelBusInterface;
using NovelGeneralAcqActivityNS.NovelNetConnector;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using System;
using System.IO;

namespace NovelSPECTDevice
{
    public class NovelSPECTAcqDevice
    {
        public static readonly NovelSPECTAcqDevice Instance = new NovelSPECTAcqDevice();

        public void StartAcquisition(NmScanEntireProtoParam request, Action<String, BusMessage> report)
        {
            report("AcqState", new BusMessage { AcqState = eNovelAcqState.Prepare });
            report("AcqState", new BusMessage { AcqState = eNovelAcqState.Acquire });
            String strDir = Path.Combine(NetworkConnection.GetServerPath(), request.NCmdUID.ToString(), "Acquired");
            Directory.CreateDirectory(strDir);
            for (int detector = 1; detector <= 2; detector++)
            {
                File.WriteAllBytes(Path.Combine(strDir, "Detector" + detector + ".raw"), new byte[request.nMatrix * request.nMatrix * 2]);
            }
            report("AcqState", new BusMessage { AcqState = eNovelAcqState.Save });
        }
    }
}
