/*
 * Shows a countdown for a timed training step and, when it runs out, records how many output
 * folders that step produced. It raises a finished event once recording has stopped. The static
 * tables, last total time and last remaining time outlive the page, so the static save methods
 * write what the last countdown left. The load methods read the saved CSV files back. The Record
 * table holds the live course and the Play table holds loaded data.
 */
using DRABEVEL.CourseResult;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// WorkSpace_TrainingVideo_TimeRepeat.xaml の相互作用ロジック
    /// </summary>
    public partial class WorkSpace_TrainingVideo_TimeRepeat : Page
    {
        /// <summary>
        /// Maps a step index (CourseSteepCounter - 1) to the number of output folders counted for
        /// that step.
        /// </summary>
        public static Dictionary<int, int> RecordedTimesInfo_Record { get; private set; } = new Dictionary<int, int>();
        /// <summary>
        /// Filled only by Load_TrainingRepeatInfo from a saved TrainingRepeat.info file.
        /// </summary>
        public static Dictionary<int, int> RecordedTimesInfo_Play { get; private set; } = new Dictionary<int, int>();

        /// <summary>
        /// The course output folder that RecordedTimesInfo_Record currently belongs to.
        /// </summary>
        static string recordedTimesFolder;

        int input_timeSec;

        DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
        /// <summary>
        /// Static, like leftTime, so Save_TrainingRepeat_Time_Info can read the last page's total
        /// and remaining time.
        /// </summary>
        static TimeSpan timeSpan_timeSec;
        TimeSpan timeSpan_initial;
        static TimeSpan leftTime;

        public WorkSpace_TrainingVideo_TimeRepeat(int timeSec)
        {
            // A zero duration returns before InitializeComponent, so that page has no controls and
            // no running timer.
            if (timeSec == 0)
                return;

            MainWindow.ChargeDataBinding(this);
            InitializeComponent();

            // The per-step record table is static and kept for one course output folder: the
            // countdown page of a new course run starts it empty.
            if (recordedTimesFolder != CourseExecuteHelper.course_out_folder)
            {
                RecordedTimesInfo_Record.Clear();
                recordedTimesFolder = CourseExecuteHelper.course_out_folder;
            }

            input_timeSec = timeSec;

            // The start moment is taken from the wall clock, so each tick measures real elapsed
            // time even when ticks arrive late.
            timeSpan_initial = new TimeSpan(DateTime.Now.ToLocalTime().Ticks);
            timeSpan_timeSec = new TimeSpan(0, 0, timeSec);
            txt_countDownTime.Text = timeSpan_timeSec.Hours.ToString("D2") + ":" + timeSpan_timeSec.Minutes.ToString("D2") + ":" + timeSpan_timeSec.Seconds.ToString("D2");

            // Ticks every 500 ms, twice per displayed second, so the shown seconds stay close to
            // the real remainder.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan now = new TimeSpan(DateTime.Now.ToLocalTime().Ticks);

            // For example, 600 s total and 200 s elapsed leave 400 s, shown as 00:06:40.
            leftTime = timeSpan_timeSec - (now - timeSpan_initial);

            // The countdown ends once 1 s or less remains, not at exactly zero.
            if (leftTime.TotalSeconds > 1)
                txt_countDownTime.Text = leftTime.Hours.ToString("D2") + ":" + leftTime.Minutes.ToString("D2") + ":" + leftTime.Seconds.ToString("D2");
            else
            {
                StopTime();

                // A background thread waits, so the UI thread is not blocked while recording
                // finishes.
                Thread thread = new Thread(() =>
                {
                    // Polls every 100 ms until the second view leaves the RECORDING state.
                    while (WorkSpace.state_view2 == WorkSpace.State.RECORDING)
                        Thread.Sleep(100);//100ms

                    // The event is raised back on the UI thread so that handlers can touch WPF
                    // controls.
                    this.Dispatcher.Invoke(() => //invoke WPF components
                    {
                        Send_TimeRepeatFinished_Event();
                    });
                });

                thread.Start();
            }
        }

        public delegate void TimeRepeatFinished_Event();
        public event TimeRepeatFinished_Event Send_TimeRepeatFinished_Event;

        /// <summary>
        /// The step's count is every folder in the course output folder, minus what earlier steps
        /// used. An earlier step without an entry counts as one folder. For example, 7 folders,
        /// step 0 recorded as 3 and step 1 missing give 7 - 3 - 1 = 3, stored under index 2.
        /// </summary>
        public void StopTime()
        {
            var valueToRecord = 0;

            try
            {
                // If listing fails, the value stays 0 and nothing is stored.
                valueToRecord = Directory.GetDirectories(CourseExecuteHelper.course_out_folder).Length;

                for (int i = 0; i < (CourseExecuteHelper.CourseSteepCounter - 1); i++)
                {
                    if (RecordedTimesInfo_Record.ContainsKey(i))
                    {
                        valueToRecord -= RecordedTimesInfo_Record[i];
                    }
                    else
                    {
                        --valueToRecord;
                    }
                }
            }
            catch
            {
                //ignored
            }

            // A zero or negative result leaves any existing entry for this step unchanged.
            if (valueToRecord > 0)
            {
                RecordedTimesInfo_Record[CourseExecuteHelper.CourseSteepCounter - 1] = valueToRecord;
            }

            dispatcherTimer.Stop();

            txt_countDownTime.Text = "00:00:00";
        }

        /// <summary>
        /// Writes one header row, then one key/count row per Record entry, into the course output
        /// folder. It writes nothing when the table is empty, and any error is swallowed.
        /// </summary>
        public static void Save_TrainingRepeatInfo()
        {
            try
            {
                if (RecordedTimesInfo_Record.Count == 0)
                    return;

                using (CsvFileWriter writer = new CsvFileWriter(Path.Combine(CourseExecuteHelper.course_out_folder, "TrainingRepeat.info")))
                {
                    var row = new CsvRow();

                    row.Add("NumTraining");
                    row.Add("NumTimesRepeat");
                    writer.WriteRow(row); //heads

                    foreach (var item in RecordedTimesInfo_Record)
                    {
                        row.Clear();
                        row.Add(item.Key.ToString("N0"));
                        row.Add(item.Value.ToString("N0"));
                        writer.WriteRow(row);
                    }
                }
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// Returns false if the file is missing or reading throws. Rows that fail to parse are
        /// skipped one by one, so a partly bad file still returns true.
        /// </summary>
        public static bool Load_TrainingRepeatInfo(string path)
        {
            try
            {
                if (!File.Exists(Path.Combine(path, "TrainingRepeat.info")))
                    return false;

                // Play is cleared only after the file is found, so a missing file keeps the
                // previous contents.
                RecordedTimesInfo_Play.Clear();

                using (CsvFileReader reader = new CsvFileReader(Path.Combine(path, "TrainingRepeat.info")))
                {
                    var row = new CsvRow();

                    // Discards the header row before reading data.
                    reader.ReadRow(row); //head

                    while (reader.ReadRow(row))
                    {
                        try
                        {
                            RecordedTimesInfo_Play.Add(int.Parse(row[0]), int.Parse(row[1]));
                        }
                        catch
                        {
                            //ignored
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes one header row and one data row, giving total time, repeat count, remaining time
        /// and used time as hh:mm:ss or a number.
        /// </summary>
        public static void Save_TrainingRepeat_Time_Info(string trainingFolderPath)
        {
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(Path.Combine(trainingFolderPath, "TrainingRepeat_Time.info")))
                {
                    var row = new CsvRow();

                    row.Add("TotalTime");
                    row.Add("NumTimesRepeat");
                    row.Add("LeftTime");
                    row.Add("UsedTime");
                    writer.WriteRow(row); //heads


                    row.Clear();
                    row.Add(timeSpan_timeSec.Hours.ToString("D2") + ":" + timeSpan_timeSec.Minutes.ToString("D2") + ":" + timeSpan_timeSec.Seconds.ToString("D2"));


                    // Uses the same count as StopTime, but the result is neither clamped nor
                    // stored. If the folder listing fails, the count is written as 0.
                    var numTimesRepeat = 0;

                    try
                    {
                        numTimesRepeat = Directory.GetDirectories(CourseExecuteHelper.course_out_folder).Length;

                        for (int i = 0; i < (CourseExecuteHelper.CourseSteepCounter - 1); i++)
                        {
                            if (RecordedTimesInfo_Record.ContainsKey(i))
                            {
                                numTimesRepeat -= RecordedTimesInfo_Record[i];
                            }
                            else
                            {
                                --numTimesRepeat;
                            }
                        }
                    }
                    catch
                    {
                        //ignored
                    }

                    row.Add(numTimesRepeat.ToString("N0"));
                    row.Add(leftTime.Hours.ToString("D2") + ":" + leftTime.Minutes.ToString("D2") + ":" + leftTime.Seconds.ToString("D2"));

                    // For example, a 00:10:00 total with 00:03:20 left gives 00:06:40 used.
                    var usedTime = timeSpan_timeSec - leftTime;
                    row.Add(usedTime.Hours.ToString("D2") + ":" + usedTime.Minutes.ToString("D2") + ":" + usedTime.Seconds.ToString("D2"));
                    writer.WriteRow(row);
                }
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// Returns true only when the first data row has at least four fields and all of them
        /// parse. Otherwise it returns false, or with zero values if the file is missing.
        /// </summary>
        public static bool Load_TrainingRepeat_Time_Info(string trainingFolderPath, out TimeSpan totalTime, out int numTimesRepeat, out TimeSpan leftTime, out TimeSpan usedTime)
        {
            // The out values are zeroed first, so callers get defined values even when false is
            // returned.
            totalTime = new TimeSpan();
            numTimesRepeat = 0;
            leftTime = new TimeSpan();
            usedTime = new TimeSpan();

            try
            {
                if (!File.Exists(Path.Combine(trainingFolderPath, "TrainingRepeat_Time.info")))
                    return false;

                // RecordedTimesInfo_Play is also emptied whenever this file exists, even though
                // this method never fills it.
                RecordedTimesInfo_Play.Clear();

                using (CsvFileReader reader = new CsvFileReader(Path.Combine(trainingFolderPath, "TrainingRepeat_Time.info")))
                {
                    var row = new CsvRow();

                    reader.ReadRow(row); //head
                    // Only the first data row is read, and any later rows are ignored.
                    reader.ReadRow(row); //timespan

                    if (row.Count >= 4)
                    {
                        totalTime = TimeSpan.Parse(row[0]);
                        numTimesRepeat = int.Parse(row[1]);
                        leftTime = TimeSpan.Parse(row[2]);
                        usedTime = TimeSpan.Parse(row[3]);
                    }
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
