/*
 * Writes a CSV of trunk tilt angles for each frame of a recorded body file. CreateCSV picks the
 * recording folder from one of two players, opens the body file and indexes its frames. It then
 * replaces the frame range with one saved in FileState.info, or with the whole file. For each
 * frame it reads the skeletons, picks a body and computes coronal and sagittal angles between
 * SpineMid and SpineShoulder. Time is truncated to three decimals by DecimalPlaceNoRounding, and a
 * dash placeholder is written where no angle can be computed.
 */
using Microsoft.Kinect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;


namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// Gait measurement that adds CSV export of trunk angles on top of 歩行計測_2019_V2.
    /// </summary>
    class MedicionMarcha : 歩行計測_2019_V2, MeasureControl
    {
        /// <summary>
        /// Passes every argument unchanged to the base constructor.
        /// </summary>
        public MedicionMarcha(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version)
            : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version)
        {
        }

        /// <summary>
        /// Output goes to path_cvs with columns frame, elapsed seconds, coronal and sagittal
        /// degrees; errors are logged, not thrown.
        /// </summary>
        public void CreateCSV(string path_cvs)
        {
            // Default only; passed by ref to the open call, which may replace it with the file's
            // own rate before frames are decoded.
            byte samplingRate = 3;
            FileStream frame1 = null, frame2 = null;

            List<Int64> frameContents01 = new List<Int64>();
            List<Int64> frameContents02 = new List<Int64>();

            CsvFileWriter writer = null;
            short bodyID = 0;
            string workFile = "";
            Int64 start = 0, end = 0;

            // typeScreen selects which player supplies the folder; any value other than 1 or 2
            // returns before any file is created.
            if (typeScreen == 1)
            {
                start = (Int64)WorkSpace.workSpace_playerControl1.startFrame; ;
                end   = (Int64)WorkSpace.workSpace_playerControl1.endFrame;
                workFile = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == 2)
            {
                start = (Int64)WorkSpace.workSpace_playerControl2.startFrame; ;
                end = (Int64)WorkSpace.workSpace_playerControl2.endFrame;
                workFile = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {
                Int64 currentSkeletonFrame = 0;
                Int64 kinectColorFrame = 0;
                TimeSpan ts = TimeSpan.Zero;
                Vector4 floorClipPlane = new Vector4();
                ushort numBodies = 0;
                List<IReadOnlyDictionary<JointType, Joint>> bodiesSkeletons = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> bodiesBoneOrientations = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList FrontCoronalSpheres = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash of the folder path to build the
                // body file name; a shorter name throws, and the outer catch logs it.
                string str1 = workFile.Substring(workFile.LastIndexOf('\\') + 1, 21);
                string fileName = "";

                writer = new CsvFileWriter(path_cvs);
                CsvRow r = new CsvRow();
                // TryFindResource returns null for a missing key, so ToString would throw here and
                // the CSV would keep no rows.
                r.Add(Application.Current.TryFindResource("Frame").ToString());
                r.Add("Time(s)");
                r.Add("TrunkCoronal(deg)");
                r.Add("TrunkSagittal(deg)");
                writer.WriteRow(r);

                double coronal = 0, sagittal = 0;

                fileName = Path.Combine(workFile, "Kinect-Body-" + str1 + ".kb");
                // frameContents01 receives one entry per frame, used below as the byte offset to
                // Seek to before decoding that frame.
                Int64 max_frame = BodyFile.PlayFileGeneric_Open(fileName, ref frame1, ref frameContents01, ref samplingRate);

                OpenTK.Vector3? currentFrameFloor = new OpenTK.Vector3(0.0f, 0.0f, 0.0f);

                double coronalDegreeOld = 0;
                bool bFootCoordinateReWrite = true;

                FileStateSave fss = new FileStateSave(workFile + "\\FileState.info");

                // The saved range wins whenever both ends are non-negative, so the player range
                // read above never reaches the loop.
                if (fss.fileStateInfo.Start_Frame >= 0 && fss.fileStateInfo.End_Frame >= 0)
                {
                    start = fss.fileStateInfo.Start_Frame;
                    end   = fss.fileStateInfo.End_Frame;
                }
                else
                {
                    start = 0;
                    end   = max_frame;
                }

                TimeSpan frameStartTimespan = TimeSpan.Zero;
                //↑フレーム相対・マーカー相対時間関連初期化 TimeSpan.Zeroは開始時間つまりほぼ0が入っている 

                for (Int64 i = start; i <= end; i++) // 開始を示すマーカーから最終フレームまで
                {
                    //playheadからここまで再生されることはないので、最後のフレームじゃない（再生データが存在する）かチェック
                    if (i < frameContents01.Count && i >= 0)
                    {
                        frame1.Seek(frameContents01[(int)i], SeekOrigin.Begin); // SeekでファイルポインタをSeekOrigin.Beginの位置からframeContents01[i]Byte目に移動
                        BodyFile.PlayFileGeneric_GetFrame(samplingRate, frame1, ref currentSkeletonFrame, ref kinectColorFrame, ref ts, ref floorClipPlane, ref numBodies, bodiesSkeletons, leftHandState, rightHandState, bodiesBoneOrientations);

                        // Time is measured from the first frame written; if start is out of range,
                        // the offset stays zero and the raw timestamp is used.
                        if (i == start) // 開始を示すマーカーからスタート
                        { frameStartTimespan = ts; }

                        CsvRow data = new CsvRow();
                        data.Add(i.ToString());
                        // Example: start at 12.3456 s and a frame at 12.9999 s gives 0.6543.
                        data.Add(DecimalPlaceNoRounding((ts - frameStartTimespan).TotalSeconds, 3));

                        if (bodiesSkeletons.Count >= 1)
                        {
                            try
                            {
                                // Chooses one body among those tracked, depending on the screen,
                                // so the angles follow a single person.
                                bodyID = KinectDrive.CalculateBodyID(typeScreen, bodiesSkeletons);
                                MeasureHelper.Charge_NewJointsValues(ref FrontCoronalSpheres, floorClipPlane, bodiesSkeletons, leftHandState, rightHandState, bodyID);

                                if (numBodies > 0)
                                {
                                    // Angles come from the SpineMid-to-SpineShoulder segment;
                                    // index 0 of the result is used as coronal and index 1 as
                                    // sagittal.
                                    double[] totalDegree = FrontCoronalSpheres.GetEulerAngle3((int)JointType.SpineMid,
                                        (int)JointType.SpineShoulder, 0, 0, 1280, 720, true, true, true, true, false, false, false, false,
                                        null, null, null, false, false, false);

                                    coronal = totalDegree[0];
                                    sagittal = totalDegree[1];

                                    data.Add(coronal.ToString("N2"));
                                    data.Add(sagittal.ToString("N2"));
                                }
                                else
                                {
                                    data.Add("ー");
                                    data.Add("ー");
                                }
                            }
                            catch
                            {
                                data.Add("ー");
                                data.Add("ー");
                            }
                        }
                        else
                        {
                            data.Add("ー");
                            data.Add("ー");
                        }

                        if (data.Count > 0)
                        {
                            writer.WriteRow(data);
                        }

                    }
                }

                return;
            }
            catch (Exception ex)
            {
                // Rows written before the exception stay in the file, because the finally block
                // still closes the writer.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return;
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so the CSV and body
                // file handles are released.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                if (frame1 != null)
                {
                    frame1.Close();
                }

                if (frame2 != null)
                {
                    frame2.Close();
                }
            }
        }

        /// <summary>
        /// 小数点丸め単に切り捨てて指定桁より下は消す
        /// </summary>
        private string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            // 先に引数ぶんだけ10を掛け算する
            d *= Math.Pow(10, decimalPlaces);

            // 引数を渡すと、その数値の少数点以下を切り捨ててくれる
            d = Math.Truncate(d);

            // 掛け算した分を割り算する
            d /= Math.Pow(10, decimalPlaces);

            // Truncates toward zero rather than rounding: 1.23789 with 3 places becomes 1237.89,
            // then 1237, then "1.237"; -0.0019 becomes "-0.001".
            return string.Format("{0:F" + Math.Abs(decimalPlaces).ToString() + "}", d);
        }
    }
}
