/*
 * Exports a torso angle time series to CSV for one of two playback screens. CreateCSV reads the
 * selected screen's frame range, recording folder and active body, then opens the recorded Kinect
 * body file through its frame index. For each frame in range it seeks to that frame, decodes the
 * bodies and rebuilds the bone list. It then writes the frame number, the elapsed seconds and
 * three Euler angles. The CSV writer and the body stream are closed in a finally block whether or
 * not the export succeeds.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Linq;

namespace DRABEVEL.Measure.TelmeVik
{
    /// <summary>
    /// Only CreateCSV is overridden here; construction and the listDataInfo column names come from
    /// the base class.
    /// </summary>
    class MedicionColumna : DRABEVEL.Measure.基本運動.体幹
    {
        public MedicionColumna(byte typesScreen) : base(typesScreen)
        {
        }

        /// <summary>
        /// Writes nothing when the screen type is neither 1 nor 2, because the method returns
        /// before any file is created.
        /// </summary>
        public override void CreateCSV(string path_cvs)
        {
            // Starting value handed by reference to the index loader, which may replace it; the
            // resulting value then selects how each frame is decoded.
            byte Version = 3;
            FileStream KinectBodyStream = null, KinectColorStream = null;

            List<long> KinectBodyIndex = new List<long>();
            List<long> KinectColorIndex = new List<long>();

            CsvFileWriter range_csv = null;

            short BodyID = 0;
            SpheresList Joints = null;
            string FilePath = "";
            long StartFrame = 0;
            long EndFrame = 0; ;

            if (typeScreen == 1)
            {
                StartFrame = WorkSpace.workSpace_playerControl1.startFrame;
                EndFrame = WorkSpace.workSpace_playerControl1.endFrame;
                FilePath = WorkSpace.workSpace_playerControl1.FileName;
                // Only an initial value: once a frame has bodies, CalculateBodyID replaces it.
                BodyID = MainWindow.ActiveBody1;
            }
            else if (typeScreen == 2)
            {
                StartFrame = WorkSpace.workSpace_playerControl2.startFrame;
                EndFrame = WorkSpace.workSpace_playerControl2.endFrame;
                FilePath = WorkSpace.workSpace_playerControl2.FileName;
                BodyID = MainWindow.ActiveBody2;
            }
            else
            {
                return;
            }

            try
            {
                long Tick = 0;
                long Frame = 0;
                TimeSpan TimeStamp = TimeSpan.Zero;
                Microsoft.Kinect.Vector4 FloorClipPlane = default(Microsoft.Kinect.Vector4);
                ushort ElevationAngle = 0;
                List<IReadOnlyDictionary<JointType, Joint>> LastBodiesData = new List<IReadOnlyDictionary<JointType, Joint>>();
                List<HandState> LeftHandState = new List<HandState>();
                List<HandState> RightHandState = new List<HandState>();
                List<IReadOnlyDictionary<JointType, JointOrientation>> JointsRotation = new List<IReadOnlyDictionary<JointType, JointOrientation>>();


                HpgHough HpgHough1 = new HpgHough(MainWindow.MyKinectDrive);
                SpheresList JointsBone = new SpheresList(SpheresList.TypeOfSpheresList.Bone);

                // Takes the 21 characters after the last backslash to build the body file name. A
                // shorter final path segment makes Substring throw, and the finally block still
                // runs.
                string FileFind = FilePath.Substring(FilePath.LastIndexOf('\\') + 1, 21);

                string filenameKinectBody = "";
                long sampleDuration = 0;

                range_csv = new CsvFileWriter(path_cvs);

                CsvRow row_title = new CsvRow();
                // TryFindResource returns null for a missing resource, so calling ToString here
                // throws if no "Frame" resource exists.
                row_title.Add(System.Windows.Application.Current.TryFindResource("Frame").ToString());
                row_title.Add("Seconds");
                // The header has five columns, matching the five values every data row gets:
                // frame, seconds, and the X, Y and Z angles.
                row_title.Add(listDataInfo[0].Name);
                row_title.Add(listDataInfo[1].Name);
                row_title.Add(listDataInfo[2].Name);
                range_csv.WriteRow(row_title);




                #region Import Kinect-Body

                double AngleOutputX = 0;
                double AngleOutputY = 0;
                double AngleOutputZ = 0;

                // Load Index
                filenameKinectBody = System.IO.Path.Combine(FilePath, "Kinect-Body-" + FileFind + ".kb");

                // Fills KinectBodyIndex with one stream offset per recorded frame, so a frame
                // number can be used directly to look up its seek position.
                sampleDuration = BodyFile.PlayFileGeneric_Open(filenameKinectBody, ref KinectBodyStream, ref KinectBodyIndex, ref Version);

                TimeSpan time2 = TimeSpan.Zero;

                // The range is inclusive: StartFrame 10 and EndFrame 12 produce rows 10, 11 and 12
                // when the index holds at least 13 entries. Frames outside the index are skipped
                // without writing a row.
                for (long frame = StartFrame; frame <= EndFrame; frame++)
                {
                    if (frame >= KinectBodyIndex.Count) continue;
                    if (frame < 0) continue;

                    KinectBodyStream.Seek(KinectBodyIndex[(int)frame], SeekOrigin.Begin);
                    BodyFile.PlayFileGeneric_GetFrame(Version, KinectBodyStream, ref Tick, ref Frame, ref TimeStamp, ref FloorClipPlane, ref ElevationAngle, LastBodiesData, LeftHandState, RightHandState, JointsRotation);
                    // The start frame's stamp becomes time zero; for example, 12.500 s at the
                    // start and 13.250 s later gives "0.750". If the start frame was skipped,
                    // time2 stays zero and raw stamps are written.
                    if (frame == StartFrame)
                    {
                        time2 = TimeStamp;
                    }

                    CsvRow row = new CsvRow();
                    row.Add(frame.ToString());
                    row.Add((TimeStamp - time2).TotalSeconds.ToString("N3"));
                    if (LastBodiesData.Count >= 1)
                    {
                        // A failure on one frame writes three "ー" placeholders instead of ending
                        // the export, so every row keeps five columns.
                        try
                        {
                            // Chosen again on each frame from that frame's decoded bodies and the
                            // screen type.
                            BodyID = KinectDrive.CalculateBodyID(typeScreen, LastBodiesData);
                            MeasureHelper.Charge_NewJointsValues(ref JointsBone, FloorClipPlane, LastBodiesData, LeftHandState, RightHandState, BodyID);

                            var vts = JointsBone.GetEulerAngle3(1, 20, 0, 0, 1280, 720, true, true, true, true);//トルソ
                            AngleOutputX = vts[0];
                            AngleOutputY = vts[1];
                            AngleOutputZ = vts[2];

                            row.Add(AngleOutputX.ToString("N2"));
                            row.Add(AngleOutputY.ToString("N2"));
                            row.Add(AngleOutputZ.ToString("N2"));
                        }
                        catch
                        {
                            row.Add("ー");
                            row.Add("ー");
                            row.Add("ー");
                        }
                    }
                    else
                    {
                        row.Add("ー");
                        row.Add("ー");
                        row.Add("ー");
                    }


                    if (row.Count > 0)
                    {
                        range_csv.WriteRow(row);
                    }
                }
                #endregion
            }
            finally
            {
                // Closing in finally releases the output and input files even when an exception
                // leaves the method.
                if (range_csv != null)
                {
                    range_csv.Close();
                    range_csv.Dispose();
                    range_csv = null;
                }

                if (KinectBodyStream != null)
                {
                    KinectBodyStream.Close();
                }
                if (KinectColorStream != null)
                {
                    KinectColorStream.Close();
                }
            }
        }
    }



}
