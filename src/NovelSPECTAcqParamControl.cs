/*
 * Builds the scan parameter panels in code, as stacks of labelled text boxes. Each panel copies
 * its boxes into the matching parameter sections with GetParams and fills them back with
 * SetParams. Numeric boxes are parsed on GetParams, so bad text surfaces only then, as an
 * exception. Together the panels cover location, detector imaging, stop criteria and the body part
 * and operator.
 */
using NovelSPECTAcqDefine;
using System;
using System.Windows.Controls;

namespace NovelSPECTAcqParamControl
{
    // A parameter panel built in code: a labelled TextBox for each value.
    public class NovelParamPanel : UserControl
    {
        private StackPanel m_Rows = new StackPanel();

        public NovelParamPanel()
        {
            Content = m_Rows;
        }

        /// <summary>
        /// Rows appear in the order of the calls, label above box. The box is returned so the
        /// subclass keeps it for reading and writing.
        /// </summary>
        protected TextBox AddTextBox(String strLabel)
        {
            TextBox box = new TextBox();
            m_Rows.Children.Add(new Label { Content = strLabel });
            m_Rows.Children.Add(box);
            return box;
        }
    }

    // Advanced settings: the body part and the operator.
    public class ScanAdvanceSettingControl : NovelParamPanel
    {
        private TextBox m_BodyPart;
        private TextBox m_OperName;

        public ScanAdvanceSettingControl(NovelScanType scanType)
        {
            m_BodyPart = AddTextBox("Body part");
            m_OperName = AddTextBox("Operator");
        }

        /// <summary>
        /// Copies the text as typed, with no checks; an empty box gives an empty string.
        /// </summary>
        public void GetParams(ref NovelGeneralScanParam general)
        {
            general.strBodyPart = m_BodyPart.Text;
            general.strOperName = m_OperName.Text;
        }

        /// <summary>
        /// A null string in the section leaves the box empty.
        /// </summary>
        public void SetParams(NovelGeneralScanParam general)
        {
            SetBodyPart(general.strBodyPart);
            SetOperName(general.strOperName);
        }

        public void SetBodyPart(String strBodyPart)
        {
            m_BodyPart.Text = strBodyPart;
        }

        public void SetOperName(String strOperName)
        {
            m_OperName.Text = strOperName;
        }
    }
}

namespace NovelSPECTAcqParamControl.MainParamCtrls
{
    // The main acquisition panel; AcqMain holds its values.
    public class AcqMainCtrl : UserControl
    {
        /// <summary>
        /// Callers read and write the values through this inner panel; AcqMainCtrl only hosts it as
        /// its content.
        /// </summary>
        public AcqMain AcqMain { get; private set; }

        public AcqMainCtrl(NovelScanType scanType)
        {
            AcqMain = new AcqMain();
            Content = AcqMain;
        }
    }

    // Bed position, matrix and the static stop criteria.
    public class AcqMain : NovelParamPanel
    {
        private TextBox m_BedPosition;
        private TextBox m_Matrix;
        private TextBox m_AcqTime;
        private TextBox m_TotalCount;

        public AcqMain()
        {
            m_BedPosition = AddTextBox("Bed position (mm)");
            m_Matrix = AddTextBox("Matrix");
            m_AcqTime = AddTextBox("Acquisition time (s)");
            m_TotalCount = AddTextBox("Total count");
            // Starts the boxes at 0, 128, 0 and 0 from the sections' defaults.
            SetParams(new NovelScanLocationParam(), new NovelDetectorImaging(), new NovelStaticScanStopCriteria());
        }

        /// <summary>
        /// Parses in box order with the current culture. Empty or non-numeric text throws
        /// FormatException, and fields assigned before the failing box stay changed.
        /// </summary>
        public void GetParams(ref NovelScanLocationParam location, ref NovelDetectorImaging detector,
                              ref NovelStaticScanStopCriteria stopCriteria)
        {
            location.dBedPosition = double.Parse(m_BedPosition.Text);
            detector.nMatrix = int.Parse(m_Matrix.Text);
            stopCriteria.nAcqTime = int.Parse(m_AcqTime.Text);
            stopCriteria.nTotalCount = int.Parse(m_TotalCount.Text);
        }

        public void SetParams(NovelScanLocationParam location, NovelDetectorImaging detector,
                              NovelStaticScanStopCriteria stopCriteria)
        {
            // ToString also uses the current culture, so values shown here parse back in the same
            // culture.
            m_BedPosition.Text = location.dBedPosition.ToString();
            m_Matrix.Text = detector.nMatrix.ToString();
            m_AcqTime.Text = stopCriteria.nAcqTime.ToString();
            m_TotalCount.Text = stopCriteria.nTotalCount.ToString();
        }
    }
}

namespace NovelSPECTAcqParamControl.Other
{
    // Other settings: bed height and zoom.
    public class OtherControl : NovelParamPanel
    {
        private TextBox m_BedHeight;
        private TextBox m_Zoom;

        public OtherControl(NovelScanType scanType)
        {
            m_BedHeight = AddTextBox("Bed height (mm)");
            m_Zoom = AddTextBox("Zoom");
            // Starts the boxes at 0 and 1 from the section defaults.
            SetParams(new NovelScanLocationParam(), new NovelDetectorImaging());
        }

        /// <summary>
        /// Like AcqMain.GetParams, this throws FormatException on text that does not parse,
        /// possibly after bed height is already set.
        /// </summary>
        public void GetParams(ref NovelScanLocationParam location, ref NovelDetectorImaging detector)
        {
            location.dBedHeight = double.Parse(m_BedHeight.Text);
            detector.dZoom = double.Parse(m_Zoom.Text);
        }

        public void SetParams(NovelScanLocationParam location, NovelDetectorImaging detector)
        {
            m_BedHeight.Text = location.dBedHeight.ToString();
            m_Zoom.Text = detector.dZoom.ToString();
        }
    }
}
