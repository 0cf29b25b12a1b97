/*
 * Measures a squat from recorded body tracking. For playback screens the constructor runs the
 * helper's per-frame analysis once, keeping the largest knee bend per side and overall, the frame
 * where the overall peak occurred, and the analysed start and end times. Paint draws each knee's
 * bend as an arc with a degree label every time it renders, and it shares the _updateInfo flag
 * with UpdateInfo. The constructor swaps the main window's guide-line settings for its own values.
 * Window_Closing puts the saved settings back and releases this control's slot in MeasureHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using MathNet.Numerics.LinearAlgebra;

using System.Reactive.Joins;

namespace DRABEVEL.Measure.運動機能計測
{
	/// <summary>
	/// ADL運動機能計測_スクワット.xaml の相互作用ロジック
	/// </summary>
	public partial class ADL運動機能計測_スクワット : Window, MeasureControlExtend
	{
		public MeasureControlType MeasureType { get; private set; }

		public bool IsMovable { get; set; }
		public bool IsAnalized { get; private set; }
		public string WindowsTitle { get; set; }


		public TimeSpan StartTime { get; private set; }
		public TimeSpan EndTime { get; private set; }

		/// <summary>
		/// Stays -1 until a tracked frame raises KneeExtensionAngle_Max above 0, or until Analize
		/// falls back to the helper's frame when no frame was tracked.
		/// </summary>
		public long SelectedFrame { get; private set; } = -1;

		public double KneeExtensionAngle_Max { get; private set; }

		/// <summary>
		/// Per-side peak bends; both start at 0, so a side whose bend never goes above 0 reports 0.
		/// </summary>
		public double KneeExtensionAngle_Max_R { get;private set; }
		public double KneeExtensionAngle_Max_L { get; private set; }



		public bool IsBodyTracked { get; private set; }

		/// <summary>
		/// 0 means live, which skips analysis and changes the toolbar; 1 and 2 pick which
		/// MeasureHelper playback slot Window_Closing clears.
		/// </summary>
		private byte _typeScreen = 0;


		/// <summary>
		/// Copies of the main window's guide-line settings taken in the constructor, so
		/// Window_Closing can restore them after the overrides below.
		/// </summary>
		float _alpha_guide_lines = 0;
		float _width_guide_lines = 0;
		int _num_guide_lines = 0;
		bool _grid2DOnOff = false;
		DispatcherTimer _automaticStop_Timer = null;


		bool _initial = true;

		/// <summary>
		/// Cleared by Paint and set again by the next UpdateInfo or ForceUpdateFlag, so only one
		/// UpdateInfo after each Paint is skipped.
		/// </summary>
		bool _updateInfo = true;

		public ADL運動機能計測_スクワット(byte typeScreen)
		{
			InitializeComponent();

			this._typeScreen = typeScreen;

			// Save before overwriting; reversing these two blocks would save this window's own
			// values and lose the user's settings on close.
			this._alpha_guide_lines = MainWindow.alpha_guide_lines ;
			this._num_guide_lines= MainWindow.num_guide_lines;
			this._width_guide_lines= MainWindow.width_guide_lines;
			this._grid2DOnOff= MainWindow.Grid2DOnOff;
			MainWindow.alpha_guide_lines = 0.5f;
			MainWindow.num_guide_lines = 21;
			MainWindow.width_guide_lines = 1f;
			MainWindow.Grid2DOnOff = true;


			if (typeScreen == 0)
			{
				MeasureHelper.Change_ToolBarSetting(false, true, false, false, true, true, false, false, false, false, true, false, false, false, false, 1, 2, true);
				WorkSpace.NotShow_ToolPanel = true;
				//ここは分析する必要ない
			}
			else
			{
				// Analysis runs inside the constructor, so every result property is filled in
				// before the caller gets the window.
				Analize();
			}
		}




		void WriteInfo_Thread()
		{
			Thread t = new Thread(() =>
			  {
				  if (_initial)
				  {
					  _initial = false;
				  }

			  });
			t.Start();
		}


		private void Analize()
		{
			// The helper calls this lambda once per frame with that frame's spheres and frame
			// number, and returns the chosen frame and time range through the out parameters.
			MeasureHelper.Generic_AnalyzeBody( _typeScreen, action_step_of_analize: (sphereList, numFrame) =>
				{
					//膝左右（折りたたみ角度: 反張角度＝股間節屈曲（膝窩の位置が離れていたらアウト）

					//折りたたみ角度: 反張角度＝股間節屈曲
					bool valid = (sphereList.GetJointTrakingState(13) == SpheresList.Sphere.JointTrackingState.Tracking && sphereList.GetJointTrakingState(17) == SpheresList.Sphere.JointTrackingState.Tracking );
					// Frames count only when spheres 13 and 17 are both in the Tracking state;
					// other frames leave every maximum and the 3D view untouched.
					if (valid)
					{
						IsBodyTracked = true;


						//gca：実際の角度 = 180 − mean：折れ曲がり角

						float angle_kneeBent_left = 180f - sphereList.CheckAngle_Spheres(13, 12, 14);
						// Bend is 180 minus the angle CheckAngle_Spheres returns at the knee, so a
						// returned 120 gives 60 and a returned 180 gives 0.
						float angle_kneeBent_right = 180f - sphereList.CheckAngle_Spheres(17, 16, 18);

						KneeExtensionAngle_Max_L = Math.Max(KneeExtensionAngle_Max_L, angle_kneeBent_left);
						KneeExtensionAngle_Max_R = Math.Max(KneeExtensionAngle_Max_R, angle_kneeBent_right);

						// SelectedFrame moves only when the larger of the two bends sets a new
						// record. For example, bends of 40 then 55 then 50 leave the frame of the
						// 55.
						if (KneeExtensionAngle_Max  < Math.Max(angle_kneeBent_left, angle_kneeBent_right))
						{
							KneeExtensionAngle_Max  = Math.Max(angle_kneeBent_left, angle_kneeBent_right);
							SelectedFrame = numFrame;
						}

						//クオータファーニオン計算も実行
						sphereList.changeTraking(3);//これやる前にて肩中央球形を算出しておくこと

						List<Vector3> _2DPointsList = new List<Vector3>();
						List<int> _traking = new List<int>();
						List<bool> _mirrored = new List<bool>();

						sphereList.GetTrakingPoints(_2DPointsList, _traking, _mirrored);

						// Pushes this frame's tracking points to the 3D body view for this screen,
						// with a zero timestamp.
						OpenTK_Body.Charge_NewTrackingValues(_typeScreen, _2DPointsList, _traking, _mirrored, TimeSpan.Zero);

					}
				},
				StartTime: out _,
				SelectedFrame: out var selectedFrame,
				ResultStartTime: out var resultStartTime,
				ResultEndTime: out var resultEndTime,
				linearRegression:false
				) ;

			// No frame had both knees tracked, so the helper's own frame choice is used; StartTime
			// and EndTime always come from the helper.
			if (IsBodyTracked == false)
				SelectedFrame = selectedFrame;

			StartTime = resultStartTime;
			EndTime = resultEndTime;
			IsAnalized = true;
		}

		public void ForceUpdateFlag()
		{
			this._updateInfo = true;
		}

		/// <summary>
		/// 必要に応じて記録値を更新する（描画時に通る）
		/// </summary>
		public void UpdateInfo(SpheresList sphereList)
		{
			// If Paint has run since the last call, this call only re-arms the flag.
			if (_updateInfo)
			{
				WriteInfo_Thread();
			}
			else
			{
				_updateInfo = true;
			}
		}


		public void Paint(SpheresList sphereList, float angleX, float angleY, int resolution_w, int resolution_h, bool kagami)
		{
			//gca：実際の角度 = 180 − mean：折れ曲がり角
			//折りたたみ角度: 反張角度＝股間節屈曲（膝窩の位置が離れていたらアウト）




			//右膝 : 折りたたみ角度
			{
				// Unit vector pointing from sphere 16 through sphere 17; v_n lies 2.2 units beyond
				// sphere 17 on that line and anchors both the arc and the label.
				Vector3 v = (sphereList.GetPositionSphere(17) - sphereList.GetPositionSphere(16)).Normalized();
				Vector3 v_n = sphereList.GetPositionSphere(17) + v * 2.2f;
				float arg = 180f - sphereList.CheckAngle_Spheres(17, 16, 18);
				// The arc spans from the extended thigh line at v_n to sphere 18, so its sweep
				// matches the bend value shown.
				_3D_geometric.Arc_line(sphereList.GetPositionSphere(17), v_n, sphereList.GetPositionSphere(18), arg, 1, 30);
				// "N0" rounds the bend to a whole number of degrees, for example 47.6 to 48.
				_3D_geometric.DrawText2(v_n, arg.ToString("N0") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
			}
			//左膝 : 折りたたみ角度
			{
				Vector3 v = (sphereList.GetPositionSphere(13) - sphereList.GetPositionSphere(12)).Normalized();
				Vector3 v_n = sphereList.GetPositionSphere(13) + v * 2.2f;
				float arg = 180f - sphereList.CheckAngle_Spheres(13, 12, 14);
				_3D_geometric.Arc_line(sphereList.GetPositionSphere(13), v_n, sphereList.GetPositionSphere(14), arg, 1, 30);
				_3D_geometric.DrawText2(v_n, arg.ToString("N0") + "°", System.Drawing.Color.White, angleX, angleY, resolution_w, resolution_h, kagami);
			}

			WriteInfo_Thread();
			// Makes the next UpdateInfo call re-arm the flag instead of acting.
			_updateInfo = false;
		}



		public void _2D_Paint(System.Windows.Media.DrawingContext dc, List<System.Windows.Point> _2DPointsInfo, bool crop, bool kagami)
		{
		}





		public void Reset()
		{
			this._initial = true;
		}

		public void RecordMaxScore(string path)
		{
			return;
		}


		public void CancelAutoStopTime()
		{
			// Stops the timer and drops the reference, so a second call does nothing.
			if (_automaticStop_Timer != null)
			{
				_automaticStop_Timer.Stop();
				_automaticStop_Timer = null;
			}
		}

		//==============================================================================
		//以下、各種ウィンドウイベント処理
		//==============================================================================
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			//アクティブにする
			MainWindow.myMainWindows.Dispatcher.Invoke(
				System.Windows.Threading.DispatcherPriority.Normal,
				new Action(() =>
				{
					// Setting Topmost on and then off raises the main window in front without
					// leaving it pinned above other windows.
					MainWindow.myMainWindows.Activate();
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				})
			);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only the live screen changed the toolbar and hid the tool panel in the constructor,
			// so only it restores them.
			if (_typeScreen == 0)
			{
				MeasureHelper.Restore_ToolBarSetting();
				WorkSpace.NotShow_ToolPanel = false;
			}


			MainWindow.alpha_guide_lines = this._alpha_guide_lines;
			MainWindow.num_guide_lines = this._num_guide_lines;
			MainWindow.width_guide_lines = this._width_guide_lines;
			MainWindow.Grid2DOnOff = this._grid2DOnOff;

			// Frees the MeasureHelper slot this screen type occupies; a typeScreen other than 0, 1
			// or 2 clears no slot.
			switch (_typeScreen)
			{
				case 0:
					MeasureHelper.measureControlLive = null;
					break;
				case 1:
					MeasureHelper.measureControlPlay1 = null;
					break;
				case 2:
					MeasureHelper.measureControlPlay2 = null;
					break;
				default:
					break;
			}

			WorkSpace.liveComment = "";
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			//アクティブにする
			MainWindow.myMainWindows.Dispatcher.Invoke(
				System.Windows.Threading.DispatcherPriority.Normal,
				new Action(() =>
				{
					MainWindow.myMainWindows.Activate();
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				})
			);
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove lets the user drag the window with the left button only while IsMovable is
			// set.
			if (IsMovable)
			{
				DragMove();
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			// Minimizing goes through MeasureHelper with this screen type.
			MeasureHelper.Window_Minimize(this._typeScreen);
		}




	}
}
