/*
 * Attaches the window's lifecycle, mouse-wheel, button and scroll-bar handlers once WPF raises
 * initialization, connecting the named controls to the handler methods of this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult
{
	/// <summary>
	/// CourseResult_TelmeVik_Parkinson.xaml 的互動邏輯
	/// </summary>
	public partial class CourseResult_TelmeVik_Parkinson : Window
	{
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			Loaded += Window_Loaded;
			Closing += Window_Closing;
			Closed += Window_Closed;

			// The wheel handler is attached only when the window's content is a Grid; with any
			// other root, wheel events get no handler here.
			Grid rootGrid = Content as Grid;
			if (rootGrid != null)
			{
				rootGrid.MouseWheel += Grid_MouseWheel;
			}

			btnClose.Click += btnClose_Click;
			btPrint.Click += btPrint_Click;
			btExport.Click += btExport_Click;
			btZoom.Click += BtZoom_Click;
			btRefresh.Click += btRefresh_Click;
			printScroll.ValueChanged += printScroll_ValueChanged;
		}
	}
}
