/*
 * Measures a sideways reach from recorded tracking. For playback screens the constructor runs the
 * per-frame analysis once and uses the first analysed frame's X positions of spheres 10 and 6 as a
 * baseline. It keeps the largest shift away from that baseline for each sphere, together with its
 * frame. Depending on Side, it also keeps the most positive or most negative value of the first
 * Euler angle between spheres 0 and 20, and the signed value of largest magnitude of the second.
 * Live screens skip analysis and change the toolbar, and closing restores the main window's
 * guide-line settings and frees the MeasureHelper slot.
 */
using System;
using System.Collections.Generic;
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
using System.Windows.Media.Media3D;

namespace DRABEVEL.Measure.運動機能計測
{
	/// <summary>
	/// ADL運動機能計測_側方リーチ.xaml の相互作用ロジック
	/// </summary>
	public partial class ADL運動機能計測_側方リーチ : Window, MeasureControlExtend
	{
		public MeasureControlType MeasureType { get; private set; }

		public bool IsMovable { get; set; }
		public bool IsAnalized { get; private set; }
		public string WindowsTitle { get; set; }


		public TimeSpan StartTime { get; private set; }
		public TimeSpan EndTime { get; private set; }


		public long SelectedFrame { get; private set; } = -1;
		/// <summary>
		/// Frame of each side's best reach; stays -1 if that side never moves past its baseline in
		/// the outward direction.
		/// </summary>
		public long MaxReachX_R_Frame { get;private set; } = -1;
		public long MaxReachX_L_Frame { get; private set; } = -1;

		public double MaxReachX_R { get; private set; }
		public double MaxReachX_L { get; private set; }

		public double MaxFrontAngle { get; private set; }
		/// <summary>
		/// Holds the signed value, not the magnitude: values 5, -8 and 6 leave -8.
		/// </summary>
		public double AbsMaxSagittalAngle { get; private set; }

		public bool IsBodyTracked { get; private set; }

		public Side Side { get;private set; }

		private byte _typeScreen = 0;


		float _alpha_guide_lines = 0;
		float _width_guide_lines = 0;
		int _num_guide_lines = 0;
		bool _grid2DOnOff = false;
		DispatcherTimer _automaticStop_Timer = null;

		/// <summary>
		/// Baseline X values (positions scaled by 10) taken from the first frame the analysis
		/// lambda sees.
		/// </summary>
		double _init_X_R = 0;
		double _init_X_L = 0;


		bool _initial = true;

		bool _updateInfo = true;

		public ADL運動機能計測_側方リーチ(byte typeScreen, Side side)
		{
			InitializeComponent();

			this._typeScreen = typeScreen;

			this._alpha_guide_lines = MainWindow.alpha_guide_lines ;
			this._num_guide_lines= MainWindow.num_guide_lines;
			this._width_guide_lines= MainWindow.width_guide_lines;
			this._grid2DOnOff= MainWindow.Grid2DOnOff;
			MainWindow.alpha_guide_lines = 0.5f;
			MainWindow.num_guide_lines = 21;
			MainWindow.width_guide_lines = 1f;
			MainWindow.Grid2DOnOff = true;

			// Side decides whether Analize keeps the most positive or the most negative value of
			// the first Euler angle.
			this.Side = side;


			if (typeScreen == 0)
			{
				MeasureHelper.Change_ToolBarSetting(false, true, false, false, true, true, false, false, false, false, true, false, false, false, false, 1, 2, true);
				WorkSpace.NotShow_ToolPanel = true;
				//ここは分析する必要ない
			}
			else
			{
				// Playback screens are analysed inside the constructor, before any Paint or
				// UpdateInfo call.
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
			MeasureHelper.Generic_AnalyzeBody( _typeScreen, action_step_of_analize: (sphereList, numFrame) =>
				{
					//側方リーチ
					Vector3 reach_skeleton_x_R = sphereList.GetPositionSphere(10) * 10f;
					Vector3 reach_skeleton_x_L = sphereList.GetPositionSphere(6) * 10f;

					// IsBodyTracked is still false only on the first frame, because every frame
					// sets it to true with no tracking-state check, so that frame becomes the
					// baseline.
					if (!IsBodyTracked)
					{
						_init_X_L = reach_skeleton_x_L.X;
						_init_X_R = reach_skeleton_x_R.X;
					}
					IsBodyTracked = true;


					//前方 0 | 右 + | max 150
					var diff_R = reach_skeleton_x_R.X - _init_X_R;
					// Sphere 10 counts rightward travel as positive X growth; with a baseline of
					// 3.0 and a later X of 4.5, diff_R is 1.5 and becomes the new maximum if above
					// the old one.
					if (this.MaxReachX_R < diff_R)
					{
						this.MaxReachX_R = diff_R;
						this.MaxReachX_R_Frame = numFrame;
					}

					//前方 0 | 左 + | max 150
					var diff_L= _init_X_L - reach_skeleton_x_L.X;
					if (this.MaxReachX_L < diff_L)
					{
						this.MaxReachX_L = diff_L;
						this.MaxReachX_L_Frame = numFrame;
					}


					//体幹最大値のみ抽出（絶対値の最大値を取る）
					bool swap_y_neg = true;//前後
					bool swap_x = false;	//耐差のみ

					//[0]が前後のはず
					double[] tillt_body = sphereList.GetEulerAngle3(0, 20, 0f, 0f, 0, 0, true, true, true, swap_y_neg, false, swap_x, swap_x, swap_x);

					// MaxFrontAngle starts at 0, so Right records only positive values and Left
					// only negative ones, and SelectedFrame follows each new extreme.
					if (this.Side == Side.Right)
					{
						if (MaxFrontAngle < tillt_body[0])
						{
							SelectedFrame = numFrame;
							this.MaxFrontAngle = tillt_body[0];
						}
					}
					else if (this.Side == Side.Left)
					{
						if (MaxFrontAngle > tillt_body[0])
						{
							SelectedFrame = numFrame;
							this.MaxFrontAngle = tillt_body[0];
						}
					}
					// Magnitudes are compared but the signed angle is stored.
					if (Math.Abs(this.AbsMaxSagittalAngle) < Math.Abs(tillt_body[1]))
					{
						this.AbsMaxSagittalAngle = tillt_body[1];
					}

				},
				StartTime: out _,
				SelectedFrame: out var selectedFrame,
				ResultStartTime: out var resultStartTime,
				ResultEndTime: out var resultEndTime,
				linearRegression:false
				) ;

			//頭の向き角度にてセットされていなければ
			if (Side == Side.Left && MaxFrontAngle >= 0 || Side == Side.Right && MaxFrontAngle <= 0)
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
			// A Paint since the last call makes this call only re-arm the flag.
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
			// Nothing is drawn; the call only runs WriteInfo_Thread and clears the flag so the
			// next UpdateInfo re-arms it.
			WriteInfo_Thread();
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
			// Stopping and nulling the timer makes repeat calls no-ops.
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
					MainWindow.myMainWindows.Activate();
					// Toggling Topmost brings the main window to the front without keeping it
					// above others.
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				})
			);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The toolbar and tool panel were changed only for the live screen, so only it undoes
			// them.
			if (_typeScreen == 0)
			{
				MeasureHelper.Restore_ToolBarSetting();
				WorkSpace.NotShow_ToolPanel = false;
			}


			// Writes back the values the constructor saved.
			MainWindow.alpha_guide_lines = this._alpha_guide_lines;
			MainWindow.num_guide_lines = this._num_guide_lines;
			MainWindow.width_guide_lines = this._width_guide_lines;
			MainWindow.Grid2DOnOff = this._grid2DOnOff;

			// Releases the MeasureHelper slot for this screen type, so a new measurement control
			// can take it.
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
			// Dragging is allowed only while IsMovable is true.
			if (IsMovable)
			{
				DragMove();
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			// MeasureHelper handles the minimize for this screen type.
			MeasureHelper.Window_Minimize(this._typeScreen);
		}




	}
}
