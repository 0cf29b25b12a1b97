/*
 * Exports one CSV row per recorded frame of a Functional Reach session. The frame range comes from
 * FileState.info, or else spans the whole body file. CreateCSV opens the body file inside the
 * playback folder and reads every frame in that range. It loads the chosen skeleton into a
 * SpheresList and writes elapsed time, a reach distance, a shoulder angle and a trunk angle for
 * each frame. Reach comes from the point FingerPencil reports for each frame, measured against the
 * first frame that reported one. DecimalPlaceNoRounding formats the time column so that it is cut
 * short rather than rounded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRABEVEL.CourseResult;
using DRABEVEL.Lib;
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace DRABEVEL.Measure.TelmeVik
{
    internal class FunctionalReach : ファンクショナルリーチテスト, MeasureControl
    {
        public FunctionalReach(byte typeScreen, bool isAutoStop) : base("FunctionalReach", typeScreen, isAutoStop)
        {


        }

        public void CreateCSV(string path_cvs)
        {
            // Passed by ref to BodyFile.PlayFileGeneric_Open and then to every frame read, so the
            // frame parser uses whatever value the open call leaves here.
            byte file_version = 3;

            FileStream fStreamBody = null;
            FileStream fStreamMovie = null;

            //各ファイルシーク用データ位置
            List<long> searchDataPosition_OfBody = new List<long>();
            List<long> searchDataPosition_OfMovie = new List<long>();
            CsvFileWriter csvfileWriter = null;

            short bodyID = 0;
            string playFileName = "";
            long startFrame = 0;
            long endFrame = 0;

            // Only screens 1 and 2 are playback screens; any other value returns before a CSV
            // writer is created.
            if (typeScreen == (byte)1)
            {
                startFrame = WorkSpace.workSpace_playerControl1.startFrame;
                endFrame = WorkSpace.workSpace_playerControl1.endFrame;
                playFileName = WorkSpace.workSpace_playerControl1.FileName;
            }
            else if (typeScreen == (byte)2)
            {
                startFrame = WorkSpace.workSpace_playerControl2.startFrame;
                endFrame = WorkSpace.workSpace_playerControl2.endFrame;
                playFileName = WorkSpace.workSpace_playerControl2.FileName;
            }
            else
            {
                return;
            }

            try
            {
                long memoryStramPosition = 0;
                long fileTime = 0;
                TimeSpan relativeTime = TimeSpan.Zero;

                Microsoft.Kinect.Vector4 floorClipPlane = new Microsoft.Kinect.Vector4();
                ushort bodyCount = 0;

                List<IReadOnlyDictionary<JointType, Joint>> jp3m = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> leftHandState = new List<HandState>();
                List<HandState> rightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> jpo = new List<IReadOnlyDictionary<JointType, JointOrientation>>();

                SpheresList sphereList = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes exactly 21 characters after the last backslash of the folder path; a
                // shorter name throws ArgumentOutOfRangeException, which the outer catch logs
                // before any CSV file is opened.
                string movieFileName = playFileName.Substring(playFileName.LastIndexOf('\\') + 1, 21);
                string bodyFileName = "";
                csvfileWriter = new CsvFileWriter(path_cvs);
                CsvRow csvrow = new CsvRow();
                // TryFindResource returns null when the key is missing, and ToString then throws,
                // which ends the export through the outer catch.
                csvrow.Add(System.Windows.Application.Current.TryFindResource("Frame").ToString());
                csvrow.Add("Time(s)");
                csvrow.Add("Reach(cm)");
                csvrow.Add("ShoulderFlexion(deg)");
                csvrow.Add("TrunkSagittal(deg)");
                csvfileWriter.WriteRow(csvrow);

                // Holds the trunk angle of the most recent frame that computed one.
                double lastStirange = 0;


                //ムービーとボディのファイルパス取得
                bodyFileName = Path.Combine(playFileName, "Kinect-Body-" + movieFileName + ".kb");

                //ボディファイルを開いて、各ジョイント座標を取得
                long startPos = BodyFile.PlayFileGeneric_Open(bodyFileName, ref fStreamBody, ref searchDataPosition_OfBody, ref file_version);


                // 検査用ジョイントを記憶
                Vector3? info = new Vector3(0, 0, 0);
                // Keeps its value between frames, so a frame that yields no point repeats the
                // previous reach instead of resetting it.
                double lastReach = 0;
                // Stays true until some frame yields a non-null point; that point then becomes the
                // fixed baseline in info, and reach stays 0 up to and including that frame.
                bool firstReach = true;


                FileStateSave fsData_ReadAfter = new FileStateSave(playFileName + "\\FileState.info");
                // A negative Start_Frame or End_Frame means the saved range is unset. Either
                // branch replaces the range taken from the player control above.
                if (fsData_ReadAfter.fileStateInfo.Start_Frame >= 0 && fsData_ReadAfter.fileStateInfo.End_Frame >= 0)
                {
                    startFrame = fsData_ReadAfter.fileStateInfo.Start_Frame;
                    endFrame = fsData_ReadAfter.fileStateInfo.End_Frame;
                }
                else
                {
                    startFrame = 0;
                    // Without a saved range, the loop ends at the value that the open call
                    // returned.
                    endFrame = startPos;
                }
                TimeSpan startTime = TimeSpan.Zero;

                // Both bounds are inclusive, so a range of 10 to 12 gives rows for frames 10, 11
                // and 12.
                for (long i2 = startFrame; i2 <= endFrame; i2 += 1L)
                {
                    // Frames outside the seek table are skipped and get no row at all.
                    if (i2 < searchDataPosition_OfBody.Count && i2 >= 0L)
                    {
                        //1フレーム目を記録
                        if (i2 == startFrame)
                        {
                            // The first frame of the range is read once into startTime, so the
                            // time column starts at 0.000. The stream is then seeked again,
                            // because each read moves the stream past the frame.
                            fStreamBody.Seek(searchDataPosition_OfBody[(int)i2], SeekOrigin.Begin);
                            BodyFile.PlayFileGeneric_GetFrame(file_version, fStreamBody, ref memoryStramPosition, ref fileTime, ref startTime, ref floorClipPlane, ref bodyCount, jp3m, leftHandState, rightHandState, jpo);
                        }

                        //Body読み込み
                        fStreamBody.Seek(searchDataPosition_OfBody[(int)i2], SeekOrigin.Begin);
                        BodyFile.PlayFileGeneric_GetFrame(file_version, fStreamBody, ref memoryStramPosition, ref fileTime, ref relativeTime, ref floorClipPlane, ref bodyCount, jp3m, leftHandState, rightHandState, jpo);

                        //CSV出力
                        CsvRow csvrow2 = new CsvRow();

                        csvrow2.Add(i2.ToString());
                        // With startTime 1.2000 s and relativeTime 3.45678 s, the difference
                        // 2.25678 s is written as "2.256".
                        csvrow2.Add(DecimalPlaceNoRounding((relativeTime - startTime).TotalSeconds, 3));

                        // A frame without any skeleton gets three placeholder cells after frame
                        // and time.
                        if (jp3m.Count >= 1)
                        {
                            try
                            {
                                // The body ID must be chosen and sphereList loaded before the
                                // angle calls below, because both of them read from sphereList.
                                bodyID = KinectDrive.CalculateBodyID(typeScreen, jp3m);

                                MeasureHelper.Charge_NewJointsValues(ref sphereList, floorClipPlane, jp3m, leftHandState, rightHandState, bodyID);

                                if (bodyCount > 0)
                                {
                                    Vector3? current;
                                    FingerPencil.TypeSide side;
                                    // Gives the tracked point and the side for this frame number;
                                    // the side picks the bone set used for the flexion angle.
                                    FingerPencil.LoadFrame_NoUpdate(typeScreen, i2, out current, out side);

                                    if (firstReach)
                                    {
                                        info = current;
                                        if (info != null)
                                        {
                                            firstReach = false;
                                        }

                                        lastReach = 0;
                                    }
                                    else
                                    {
                                        Vector3? vector2 = current;
                                        if (vector2 != null)
                                        {
                                            // Z difference scaled by 100: with a baseline Z of
                                            // 2.10 and a current Z of 1.85, reach is 25.0, written
                                            // as "25.0".
                                            lastReach = ((info.Value.Z - vector2.Value.Z) * 100.0f);
                                        }
                                    }


                                    csvrow2.Add(lastReach.ToString("N1"));

                                    double angle_flex;
                                    // Right side uses one bone set; any other side uses a second
                                    // set and passes true for the next-to-last flag.
                                    if (side == FingerPencil.TypeSide.Right)
                                    {
                                        angle_flex = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 4, 7, 0.0f, 0.0f, 0, 0, true, false, false);
                                    }
                                    else
                                    {
                                        angle_flex = sphereList.DrawCompareBonesOnPlane(2, -1, -1, 8, 11, 0.0f, 0.0f, 0, 0, true, true, false);
                                    }
                                    csvrow2.Add(angle_flex.ToString("N2"));

                                    // Only element 1 of the returned angles is written, as the
                                    // trunk sagittal column.
                                    double[] euler_angle3 = sphereList.GetEulerAngle3(1, 20, 0, 0, 1280, 720, true, true, true, true, false, false, false, false);
                                    lastStirange = euler_angle3[1];
                                    csvrow2.Add(lastStirange.ToString("N2"));

                                }
                            }
                            catch
                            {
                                // Any exception in body selection, joint loading or the angle
                                // calls gives placeholders. When bodyCount is 0 nothing is added,
                                // and the row holds only frame and time.
                                csvrow2.Add("ー");
                                csvrow2.Add("ー");
                                csvrow2.Add("ー");
                            }
                        }
                        else
                        {
                            csvrow2.Add("ー");
                            csvrow2.Add("ー");
                            csvrow2.Add("ー");
                        }

                        //追加に成功したらWriteに追加
                        if (csvrow2.Count > 0)
                        {
                            csvfileWriter.WriteRow(csvrow2);
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // An exception here leaves in the file only the rows written before it; it is
                // logged at Debug level and is not rethrown.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            finally
            {
                // Runs on every path, including the normal return, so the writer and the body
                // stream are closed even after a failure.
                if (csvfileWriter != null)
                {
                    csvfileWriter.Close();
                    csvfileWriter.Dispose();
                    csvfileWriter = null;
                }

                if (fStreamBody != null)
                {
                    fStreamBody.Close();
                }

                if (fStreamMovie != null)
                {
                    fStreamMovie.Close();
                }
            }
        }


        /// <summary>
        /// Cuts a value to decimalPlaces digits without rounding, then formats it with exactly that
        /// many decimals.
        /// </summary>
        private string DecimalPlaceNoRounding(double d, int decimalPlaces = 2)
        {
            // 万が一小数点以下が指定桁数以下だった時を考慮
            d = d * Math.Pow(10, decimalPlaces);
            // Truncate goes toward zero: 1.23456 with 3 places becomes 1234.56, then 1234, then
            // 1.234, written as "1.234". For -1.23456 the result is "-1.234".
            d = Math.Truncate(d);
            d /= Math.Pow(10, decimalPlaces);
            return string.Format("{0:F" + Math.Abs(decimalPlaces).ToString() + "}", d);
        }
    }
}
