/*
 * Builds a static scan activity from the command line, gives it a patient registration as its
 * input data, and shows its parameter panels in a window with a Start button. The first argument
 * is both where parameters are read at start-up and where they are saved when the window closes.
 * At least five arguments are needed, since args[4] is read and fewer throw
 * IndexOutOfRangeException.
 */
using NovelDBDefine.DTO.Scan;
using NovelDBDefine.ScanDB;
using NovelSPECTScanGeneralControl;
using NovelSPECTStaticScanActivityNS;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NovelSPECTStaticScanExample
{
    /// <summary>
    /// Exposes DataSource with a setter so Main can fill it, which the interface's get-only
    /// property alone would not allow.
    /// </summary>
    public class RegistrationInputer : INovelActivityDataInputer
    {
        public NovelActivityDataSource DataSource { get; set; }
    }

    // Does the station's part. Arguments: parameter folder, patient ID, patient name, organ, operator.
    public static class Program
    {
        /// <summary>
        /// WPF windows and controls must be created on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            NovelSPECTStaticScanActivity activity = new NovelSPECTStaticScanActivity();
            activity.ActivityUID = "StaticScan";
            activity.ActivityDisplayName = "Static";
            activity.Init();
            activity.ReadActivityParam(args[0]);

            RegisterDTO regist = new RegisterDTO { PatientID = args[1], PatientName = args[2] };
            regist.CheckInfo = new CheckInfoEntity { OrganName = args[3], OperateDoctorName = args[4] };
            NovelActivityDataSource source = new NovelActivityDataSource { DataBody = regist };
            source.DataType = new NovelActivityDataType { DataSourceType = eDataSourceType.Registration };
            // The registration reaches the activity only through this inputer.
            activity.OnDataFlowTurnOn(new RegistrationInputer { DataSource = source });

            StackPanel panels = new StackPanel();
            foreach (UserControl panel in activity.ScanParamControls)
            {
                panels.Children.Add(panel);
            }
            Button start = new Button { Content = "Start" };
            // StartScan's false result, for a request that cannot be built, is ignored here, so
            // the button then does nothing visible.
            start.Click += (sender, e) => activity.StartScan();
            panels.Children.Add(start);

            Window window = new Window { Title = activity.ActivityDisplayName, Content = panels, SizeToContent = SizeToContent.WidthAndHeight };
            window.Closed += (sender, e) => activity.SaveActivityParam(args[0]);
            // Run blocks until the window closes, so the Closed handler's save is the last step.
            new Application().Run(window);
        }
    }
}
