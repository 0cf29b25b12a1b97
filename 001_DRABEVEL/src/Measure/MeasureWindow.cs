using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OpenTK;
using DRABEVEL.Measure.運動機能計測;

namespace DRABEVEL.Measure
{
    /// <summary>
    /// Base of the measurement windows that are built in code: a small window listing the
    /// measured values. Calculate works the values out from one frame's spheres; OpenTK_Body feeds
    /// it through Paint (live and playback), and Analize runs it over every frame of a playback
    /// file. RecordMaxScore writes the values to "title_score.csv".
    /// </summary>
    public abstract class MeasureWindow : Window, MeasureControlExtend
    {
        protected byte typeScreen;      // 0 live, 1 play 1, 2 play 2
        protected bool updateInfo = true;
        readonly TextBlock txtInfo = new TextBlock();

        public MeasureControlType MeasureType { get; protected set; } = MeasureControlType.JOINT;
        public bool IsMovable { get; set; } = true;
        public bool IsAnalized { get; protected set; } = false;
        public long SelectedFrame { get; protected set; } = -1;
        public bool IsBodyTracked { get; protected set; } = false;
        public TimeSpan StartTime { get; protected set; }
        public TimeSpan EndTime { get; protected set; }

        protected MeasureWindow(string title, byte typeScreen)
        {
            this.typeScreen = typeScreen;
            Title = title;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 280;
            txtInfo.Margin = new Thickness(12);
            txtInfo.FontSize = 18;
            Content = txtInfo;
            MouseLeftButtonDown += (s, e) => { if (IsMovable) DragMove(); };
            Closing += (s, e) => Window_Closing(s, e);
        }

        /// <summary>
        /// Works out the values of one frame; paint is set when Paint calls it, and a window may
        /// then draw them in the 3D view that Paint was given (angleX, angleY, resolution_w/_h, kagami).
        /// </summary>
        protected abstract void Calculate(SpheresList sphereList, long numFrame, bool paint);

        protected float angleX, angleY;
        protected int resolution_w, resolution_h;
        protected bool kagami = true;

        /// <summary>The measured values, by name, as shown and written.</summary>
        protected abstract IEnumerable<KeyValuePair<string, double>> Values();

        /// <summary>Clears the maxima and minima.</summary>
        protected abstract void ResetValues();

        /// <summary>The joint's sphere position, in the 3D view's unit: metres times ten, so centimetres are * 10.</summary>
        protected static Vector3 Position(SpheresList sphereList, Microsoft.Kinect.JointType joint)
        {
            return sphereList.GetPositionSphere((int)joint);
        }

        protected static bool Tracked(SpheresList sphereList, params Microsoft.Kinect.JointType[] joints)
        {
            return joints.All(j => sphereList.GetJointTrakingState((int)j) == SpheresList.Sphere.JointTrackingState.Tracking);
        }

        /// <summary>Angle in degrees between two vectors (0 when one of them is zero).</summary>
        protected static double Angle(Vector3 a, Vector3 b)
        {
            if (a.LengthSquared == 0 || b.LengthSquared == 0) return 0;
            return MathHelper.RadiansToDegrees(Vector3.CalculateAngle(a, b));
        }

        protected void WriteInfo_Thread()
        {
            string text = string.Join(Environment.NewLine, Values().Select(v => v.Key + "　" + v.Value.ToString("N1")));
            Dispatcher.BeginInvoke(new Action(() => txtInfo.Text = text));
        }

        public void ForceUpdateFlag()
        {
            updateInfo = true;
        }

        public void UpdateInfo(SpheresList sphereList)
        {
            // Paint clears the flag, so a frame already measured by Paint is not measured twice.
            if (updateInfo)
            {
                Calculate(sphereList, -1, false);
                WriteInfo_Thread();
            }
            else
            {
                updateInfo = true;
            }
        }

        public virtual void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
        {
            this.angleX = angleX;
            this.angleY = angleY;
            this.resolution_w = resolution_w;
            this.resolution_h = resolution_h;
            this.kagami = kagami;
            Calculate(sphereList, -1, true);
            WriteInfo_Thread();
            updateInfo = false;
        }

        public virtual void _2D_Paint(DrawingContext dc, List<Point> _2DPointsInfo, bool crop, bool kagami)
        {
        }

        /// <summary>
        /// Playback: runs Calculate over the trimmed frames of the file; SelectedFrame is the frame
        /// that KeyFrame names (the first frame when no body was tracked).
        /// </summary>
        protected virtual void Analize()
        {
            ResetValues();
            long startFrame, endFrame;
            TimeSpan start, end;
            MeasureHelper.Generic_AnalyzeBody(typeScreen, (SpheresList sphereList, long numFrame) =>
            {
                Calculate(sphereList, numFrame, false);
            }, out startFrame, out endFrame, out start, out end);
            StartTime = start;
            EndTime = end;
            SelectedFrame = IsBodyTracked && KeyFrame >= 0 ? KeyFrame : startFrame;
            AnalizeDone();
            WriteInfo_Thread();
            IsAnalized = true;
        }

        /// <summary>Runs after the playback analysis, before IsAnalized is set.</summary>
        protected virtual void AnalizeDone()
        {
        }

        /// <summary>The frame of the main result (set by Calculate), -1 when none.</summary>
        protected long KeyFrame = -1;

        /// <summary>Writes "title_score.csv" in the folder path: one "name,value" row a value.</summary>
        public virtual void RecordMaxScore(string path)
        {
            try
            {
                File.WriteAllLines(Path.Combine(path, Title + "_score.csv"),
                    Values().Select(v => v.Key + "," + v.Value.ToString("F3", CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        public virtual void Reset()
        {
            ResetValues();
            KeyFrame = -1;
            WriteInfo_Thread();
        }

        public void CancelAutoStopTime()
        {
        }

        /// <summary>Frees this screen's slot in MeasureHelper, so that the next request opens a new window.</summary>
        protected virtual void Window_Closing(object sender, CancelEventArgs e)
        {
            switch (typeScreen)
            {
                case 0: MeasureHelper.measureControlLive = null; break;
                case 1: MeasureHelper.measureControlPlay1 = null; break;
                case 2: MeasureHelper.measureControlPlay2 = null; break;
            }
            WorkSpace.liveComment = "";
        }
    }
}
