/*
 * Analyses sitting down from recorded tracking. For playback screens the constructor runs the
 * helper's per-frame analysis once and keeps, for each of the first two Euler angles between
 * spheres 0 and 20, the signed value with the largest magnitude. The same analysis feeds each
 * frame's tracking points to the 3D body view. The selected frame and the start and end times come
 * straight from the helper. The constructor saves and overrides the main window's guide-line
 * settings, which Window_Closing restores before clearing this control's MeasureHelper slot.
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
	/// ADL運動機能計測_着座.xaml の相互作用ロジック
	/// </summary>
	public partial class ADL運動機能計測_着座 : Window, MeasureControlExtend
	{
		public MeasureControlType MeasureType { get; private set; }

		public bool IsMovable { get; set; }
		public bool IsAnalized { get; private set; }
		public string WindowsTitle { get; set; }


		public TimeSpan StartTime { get; private set; }
		public TimeSpan EndTime { get; private set; }



		public long SelectedFrame { get; private set; } = -1;
		/// <summary>
		/// Both angles hold the signed value whose magnitude was largest; they start at 0, so an
		/// all-zero run reports 0.
		/// </summary>
		public double AbsMaxCoronalAngle_Spine { get; private set; }
		public double AbsMaxSagittalAngle_Spine { get; private set; }
			

		public bool IsBodyTracked { get; private set; }

		private byte _typeScreen = 0;


		float _alpha_guide_lines = 0;
		float _width_guide_lines = 0;
		int _num_guide_lines = 0;
		bool _grid2DOnOff = false;
		DispatcherTimer _automaticStop_Timer = null;


		bool _initial = true;

		/// <summary>
		/// Paint clears this flag and the next UpdateInfo sets it again.
		/// </summary>
		bool _updateInfo = true;

		public ADL運動機能計測_着座(byte typeScreen)
		{
			InitializeComponent();

			this._typeScreen = typeScreen;

			// Saved first so that Window_Closing can restore the user's guide-line settings.
			this._alpha_guide_lines = MainWindow.alpha_guide_lines ;
			this._num_guide_lines= MainWindow.num_guide_lines;
			this._width_guide_lines= MainWindow.width_guide_lines;
			this._grid2DOnOff= MainWindow.Grid2DOnOff;
			MainWindow.alpha_guide_lines = 0.5f;
			MainWindow.num_guide_lines = 21;
			MainWindow.width_guide_lines = 1f;
			MainWindow.Grid2DOnOff = true;


			// The live screen (type 0) only changes the toolbar; other screen types analyse
			// immediately.
			if (typeScreen == 0)
			{
				MeasureHelper.Change_ToolBarSetting(false, true, false, false, true, true, false, false, false, false, true, false, false, false, false, 1, 2, true);
				WorkSpace.NotShow_ToolPanel = true;
				//ここは分析する必要ない
			}
			else
			{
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
					//セリエの腰かけチェック
					//１）a．上昇開始前：脊椎座標系における体幹前後の傾き度合に着目（0度か否か）
					IsBodyTracked = true;
					bool swap_y_neg = true;//前後
					bool swap_x = false;
					
					//体幹最大値のみ抽出（絶対値の最大値を取る）

					double[] tillt_body = sphereList.GetEulerAngle3(0, 20, 0f, 0f, 0, 0, true, true, true, swap_y_neg, false, swap_x, swap_x, swap_x );

					// Comparison uses magnitudes but keeps the sign: angles 4, -7, 6 leave -7.
					if (Math.Abs(this.AbsMaxCoronalAngle_Spine) < Math.Abs(tillt_body[0]))
					{
						this.AbsMaxCoronalAngle_Spine = tillt_body[0];
					}
					if (Math.Abs(this.AbsMaxSagittalAngle_Spine) < Math.Abs(tillt_body[1]))
					{
						this.AbsMaxSagittalAngle_Spine = tillt_body[1];
					}

					//クオータファーニオン計算も実行
					sphereList.changeTraking(3);//これやる前にて肩中央球形を算出しておくこと

					List<Vector3> _2DPointsList = new List<Vector3>();
					List<int> _traking = new List<int>();
					List<bool> _mirrored = new List<bool>();
					if (sphereList != null)
					{
						sphereList.GetTrakingPoints(_2DPointsList, _traking, _mirrored);
					}

					// Hands this frame's tracking points to the 3D body view for this screen, with
					// a zero timestamp.
					OpenTK_Body.Charge_NewTrackingValues(_typeScreen, _2DPointsList, _traking, _mirrored, TimeSpan.Zero);

				},
				StartTime: out _,
				SelectedFrame: out var selectedFrame,
				ResultStartTime: out var resultStartTime,
				ResultEndTime: out var resultEndTime,
				linearRegression:false
				) ;

			// The frame choice is always the helper's, because this lambda selects no frame of its
			// own.
			this.SelectedFrame = selectedFrame;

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
			// Nothing is drawn here; the call runs WriteInfo_Thread and clears the flag.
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
			// Repeat calls are no-ops once the timer has been stopped and nulled.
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
					// The Topmost on/off pair raises the main window in front without pinning it.
					MainWindow.myMainWindows.Topmost = true;
					MainWindow.myMainWindows.Topmost = false;
					MainWindow.myMainWindows.Focus();
				})
			);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only the live screen changed the toolbar, so only it restores it.
			if (_typeScreen == 0)
			{
				MeasureHelper.Restore_ToolBarSetting();
				WorkSpace.NotShow_ToolPanel = false;
			}


			MainWindow.alpha_guide_lines = this._alpha_guide_lines;
			MainWindow.num_guide_lines = this._num_guide_lines;
			MainWindow.width_guide_lines = this._width_guide_lines;
			MainWindow.Grid2DOnOff = this._grid2DOnOff;

			// Clears the MeasureHelper slot matching this screen type; other values clear none.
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
			// The window can be dragged only while IsMovable is true.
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
