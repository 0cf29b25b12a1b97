/*
 * Keeps a shared 9-by-14 table of on/off flags, one row per course and one column per content
 * group, and lets the user edit it through a grid of check boxes in a window. The constructor
 * snapshots the table, creates the controls and copies the table into the boxes. Confirm copies
 * the boxes back into the table, refreshes the workspace course menu, writes the table to disk and
 * closes the window. The static AdaptListToSetting reads the same table to build a filtered copy
 * of a course's item list from fixed index ranges, and SaveInFolder and ChargeFromFolder store and
 * reload the table in a small binary layout. The Checked and Unchecked handlers for rows 7 to 9
 * only recolor the grid cell behind each box.
 */
using System;
using System.Linq;
using System.Windows;

using System.IO;

using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL
{
	/// <summary>
	/// CourseSetting.xaml の相互作用ロジック
	/// </summary>
	public partial class CourseSetting : Window
	{
		/// <summary>
		/// Holds the currently open settings window. Both btnClose_Click and btnConfirm_Click set
		/// it back to null right after calling Close.
		/// </summary>
		public static CourseSetting myCourseSetting = null;

        /// <summary>
        /// Row r is the course whose CourseName AdaptListToSetting maps to r (COURSE1 is row 0,
        /// COURSE9 is row 8), and column c is a content group; cell [r,c] is shown by check box
        /// course{r+1}_{c+1}, so [3,5] is course4_6. The field is static so that the static
        /// AdaptListToSetting and SaveInFolder can read it without a window, and its value outlives
        /// each window instance. ChargeDefaultValues and ChargeFromFolder replace the whole
        /// reference rather than editing cells, and ChargeFromFolder takes the dimensions stored in
        /// the file. These starting values match the ones ChargeDefaultValues rebuilds, with rows 6
        /// to 8 all false.
        /// </summary>
        public static bool[,] Couse_SelectedContent = new bool[,]{
			//  0    1    2    3    4    5    6    7    8    9    10   11   12   13
			{true,true,true,true,true,true,false,true,false,true,true,true,true,true}, 
			{true,true,true,true,true,true,true,false,false,true,true,true,true,true}, 
			{true,true,true,true,true,false,false,true,true,true,true,true,true,true}, 
			{false,false,true,true,false,true,false,true,false,false,false,true,true,false}, 
			{false,false,true,true,false,true,true,false,false,false,false,true,true,false}, 
			{false,false,true,true,false,false,false,true,true,false,false,true,true,false}, 
			{false,false,false,false,false,false,false,false,false,false,false,false,false,false}, 
			{false,false,false,false,false,false,false,false,false,false,false,false,false,false},
			{false,false,false,false,false,false,false,false,false,false,false,false,false,false} };

        /// <summary>
        /// Per-window copy of the table as it was when the window opened, used by Cancel. It is
        /// filled cell by cell, not by sharing the reference, so later in-place writes by
        /// UpdateValues do not change it.
        /// </summary>
        private bool[,] Couse_SelectedContent_BackUpForCancel=new bool[9,14];

		public CourseSetting()
		{
			// Copies each value rather than the array reference. The fixed bounds of 9 and 14
			// require the shared table to be at least that large, or indexing throws
			// IndexOutOfRangeException.
			for (int i = 0; i < 9; i++)
			{
				for (int j = 0; j < 14; j++)
				{
					Couse_SelectedContent_BackUpForCancel[i,j] = Couse_SelectedContent[i,j];
				}
			}

			// Must run before ChargeValues, because the course check-box fields are created here
			// and are null until it returns.
			InitializeComponent();
			// Shows the shared table in the boxes. Assigning IsChecked raises Checked or Unchecked
			// whenever the value changes, so cell colors are also set here.
			ChargeValues(Couse_SelectedContent);
			// Passes this window to MainWindow.ChargeDataBinding once the boxes already hold the
			// table's values.
			MainWindow.ChargeDataBinding(this);
		}

		/// <summary>
		/// Closes without calling UpdateValues or SaveInFolder, so check-box changes made in this
		/// window are neither copied into the shared table nor written to disk.
		/// </summary>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
			// Cleared after Close so the static reference does not keep pointing at a closed
			// window.
			myCourseSetting = null;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

		}


		/// <summary>
		/// Replaces the shared table with a new array holding the built-in values. It does not
		/// touch the cancel backup, and nothing is written to disk until Confirm calls
		/// SaveInFolder. Because the reference is replaced, any code holding the old array keeps
		/// the old values.
		/// </summary>
		private void ChargeDefaultValues() {
		//                              0       1          2       3       4       5       6       7       8   9        10      11      12      13
		Couse_SelectedContent = new bool[,]{{true,    true,    true,   true,   true,   true,   false,  true,    false,  true,    true,    true,    true,    true}, 
		                                    {true,    true,    true,   true,   true,   true,   true,   false,   false,  true,    true,    true,    true,    true}, 
											{true,    true,    true,   true,   true,   false,  false,  true,    true,   true,    true,    true,    true,    true}, 
											{false,   false,   true,   true,   false,  true,    false,  true,    false,  false,    false,   true,    true,    false}, 
											{false,   false,   true,   true,   false,  true,    true,   false,   false,  false,    false,   true,    true,    false}, 
											{false,   false,   true,   true,   false,  false,   false,  true,    true,   false,    false,   true,    true,    false}, 
											{false,   false,   false,  false,  false,  false,   false,  false,   false,  false,    false,   false,   false,   false}, 
											{false,   false,   false,  false,  false,  false,   false,  false,   false,  false,    false,   false,   false,   false}, 
											{false,   false,   false,  false,  false,  false,   false,  false,   false,  false,    false,   false,   false,   false}};
		}


		/// <summary>
		/// The parameter has the same name as the static field and hides it, so this method shows
		/// whichever table is passed in: the shared table from the constructor or Default, or the
		/// cancel backup. Each cell [r,c] goes to box course{r+1}_{c+1}; for example [0,6] sets
		/// course1_7. The array must be at least 9 by 14.
		/// </summary>
		private void ChargeValues(bool[,] Couse_SelectedContent) {
			//1
			course1_1.IsChecked  = Couse_SelectedContent[0,0];
			course1_2.IsChecked  = Couse_SelectedContent[0,1];
			course1_3.IsChecked  = Couse_SelectedContent[0,2];
			course1_4.IsChecked  = Couse_SelectedContent[0,3];
			course1_5.IsChecked  = Couse_SelectedContent[0,4];
			course1_6.IsChecked  = Couse_SelectedContent[0,5];
			course1_7.IsChecked  = Couse_SelectedContent[0,6];
			course1_8.IsChecked  = Couse_SelectedContent[0,7];
			course1_9.IsChecked  = Couse_SelectedContent[0,8];
			course1_10.IsChecked = Couse_SelectedContent[0,9];
			course1_11.IsChecked = Couse_SelectedContent[0,10];
			course1_12.IsChecked = Couse_SelectedContent[0,11];
			course1_13.IsChecked = Couse_SelectedContent[0,12];
			course1_14.IsChecked = Couse_SelectedContent[0,13];
			//2
			course2_1.IsChecked  = Couse_SelectedContent[1,0];
			course2_2.IsChecked  = Couse_SelectedContent[1,1];
			course2_3.IsChecked  = Couse_SelectedContent[1,2];
			course2_4.IsChecked  = Couse_SelectedContent[1,3];
			course2_5.IsChecked  = Couse_SelectedContent[1,4];
			course2_6.IsChecked  = Couse_SelectedContent[1,5];
			course2_7.IsChecked  = Couse_SelectedContent[1,6];
			course2_8.IsChecked  = Couse_SelectedContent[1,7];
			course2_9.IsChecked  = Couse_SelectedContent[1,8];
			course2_10.IsChecked = Couse_SelectedContent[1,9];
			course2_11.IsChecked = Couse_SelectedContent[1,10];
			course2_12.IsChecked = Couse_SelectedContent[1,11];
			course2_13.IsChecked = Couse_SelectedContent[1,12];
			course2_14.IsChecked = Couse_SelectedContent[1,13];
			//3
			course3_1.IsChecked  = Couse_SelectedContent[2,0];
			course3_2.IsChecked  = Couse_SelectedContent[2,1];
			course3_3.IsChecked  = Couse_SelectedContent[2,2];
			course3_4.IsChecked  = Couse_SelectedContent[2,3];
			course3_5.IsChecked  = Couse_SelectedContent[2,4];
			course3_6.IsChecked  = Couse_SelectedContent[2,5];
			course3_7.IsChecked  = Couse_SelectedContent[2,6];
			course3_8.IsChecked  = Couse_SelectedContent[2,7];
			course3_9.IsChecked  = Couse_SelectedContent[2,8];
			course3_10.IsChecked = Couse_SelectedContent[2,9];
			course3_11.IsChecked = Couse_SelectedContent[2,10];
			course3_12.IsChecked = Couse_SelectedContent[2,11];
			course3_13.IsChecked = Couse_SelectedContent[2,12];
			course3_14.IsChecked = Couse_SelectedContent[2,13];
			//4	
			course4_1.IsChecked  = Couse_SelectedContent[3,0];
			course4_2.IsChecked  = Couse_SelectedContent[3,1];
			course4_3.IsChecked  = Couse_SelectedContent[3,2];
			course4_4.IsChecked  = Couse_SelectedContent[3,3];
			course4_5.IsChecked  = Couse_SelectedContent[3,4];
			course4_6.IsChecked  = Couse_SelectedContent[3,5];
			course4_7.IsChecked  = Couse_SelectedContent[3,6];
			course4_8.IsChecked  = Couse_SelectedContent[3,7];
			course4_9.IsChecked  = Couse_SelectedContent[3,8];
			course4_10.IsChecked = Couse_SelectedContent[3,9];
			course4_11.IsChecked = Couse_SelectedContent[3,10];
			course4_12.IsChecked = Couse_SelectedContent[3,11];
			course4_13.IsChecked = Couse_SelectedContent[3,12];
			course4_14.IsChecked = Couse_SelectedContent[3,13];
			//5
			course5_1.IsChecked  = Couse_SelectedContent[4,0];
			course5_2.IsChecked  = Couse_SelectedContent[4,1];
			course5_3.IsChecked  = Couse_SelectedContent[4,2];
			course5_4.IsChecked  = Couse_SelectedContent[4,3];
			course5_5.IsChecked  = Couse_SelectedContent[4,4];
			course5_6.IsChecked  = Couse_SelectedContent[4,5];
			course5_7.IsChecked  = Couse_SelectedContent[4,6];
			course5_8.IsChecked  = Couse_SelectedContent[4,7];
			course5_9.IsChecked  = Couse_SelectedContent[4,8];
			course5_10.IsChecked = Couse_SelectedContent[4,9];
			course5_11.IsChecked = Couse_SelectedContent[4,10];
			course5_12.IsChecked = Couse_SelectedContent[4,11];
			course5_13.IsChecked = Couse_SelectedContent[4,12];
			course5_14.IsChecked = Couse_SelectedContent[4,13];
			//6
			course6_1.IsChecked  = Couse_SelectedContent[5,0];
			course6_2.IsChecked  = Couse_SelectedContent[5,1];
			course6_3.IsChecked  = Couse_SelectedContent[5,2];
			course6_4.IsChecked  = Couse_SelectedContent[5,3];
			course6_5.IsChecked  = Couse_SelectedContent[5,4];
			course6_6.IsChecked  = Couse_SelectedContent[5,5];
			course6_7.IsChecked  = Couse_SelectedContent[5,6];
			course6_8.IsChecked  = Couse_SelectedContent[5,7];
			course6_9.IsChecked  = Couse_SelectedContent[5,8];
			course6_10.IsChecked = Couse_SelectedContent[5,9];
			course6_11.IsChecked = Couse_SelectedContent[5,10];
			course6_12.IsChecked = Couse_SelectedContent[5,11];
			course6_13.IsChecked = Couse_SelectedContent[5,12];
			course6_14.IsChecked = Couse_SelectedContent[5,13];
			//7
			course7_1.IsChecked  = Couse_SelectedContent[6,0];
			course7_2.IsChecked  = Couse_SelectedContent[6,1];
			course7_3.IsChecked  = Couse_SelectedContent[6,2];
			course7_4.IsChecked  = Couse_SelectedContent[6,3];
			course7_5.IsChecked  = Couse_SelectedContent[6,4];
			course7_6.IsChecked  = Couse_SelectedContent[6,5];
			course7_7.IsChecked  = Couse_SelectedContent[6,6];
			course7_8.IsChecked  = Couse_SelectedContent[6,7];
			course7_9.IsChecked  = Couse_SelectedContent[6,8];
			course7_10.IsChecked = Couse_SelectedContent[6,9];
			course7_11.IsChecked = Couse_SelectedContent[6,10];
			course7_12.IsChecked = Couse_SelectedContent[6,11];
			course7_13.IsChecked = Couse_SelectedContent[6,12];
			course7_14.IsChecked = Couse_SelectedContent[6,13];
			//8
			course8_1.IsChecked  = Couse_SelectedContent[7,0];
			course8_2.IsChecked  = Couse_SelectedContent[7,1];
			course8_3.IsChecked  = Couse_SelectedContent[7,2];
			course8_4.IsChecked  = Couse_SelectedContent[7,3];
			course8_5.IsChecked  = Couse_SelectedContent[7,4];
			course8_6.IsChecked  = Couse_SelectedContent[7,5];
			course8_7.IsChecked  = Couse_SelectedContent[7,6];
			course8_8.IsChecked  = Couse_SelectedContent[7,7];
			course8_9.IsChecked  = Couse_SelectedContent[7,8];
			course8_10.IsChecked = Couse_SelectedContent[7,9];
			course8_11.IsChecked = Couse_SelectedContent[7,10];
			course8_12.IsChecked = Couse_SelectedContent[7,11];
			course8_13.IsChecked = Couse_SelectedContent[7,12];
			course8_14.IsChecked = Couse_SelectedContent[7,13];
			//9
			course9_1.IsChecked  = Couse_SelectedContent[8,0];
			course9_2.IsChecked  = Couse_SelectedContent[8,1];
			course9_3.IsChecked  = Couse_SelectedContent[8,2];
			course9_4.IsChecked  = Couse_SelectedContent[8,3];
			course9_5.IsChecked  = Couse_SelectedContent[8,4];
			course9_6.IsChecked  = Couse_SelectedContent[8,5];
			course9_7.IsChecked  = Couse_SelectedContent[8,6];
			course9_8.IsChecked  = Couse_SelectedContent[8,7];
			course9_9.IsChecked  = Couse_SelectedContent[8,8];
			course9_10.IsChecked = Couse_SelectedContent[8,9];
			course9_11.IsChecked = Couse_SelectedContent[8,10];
			course9_12.IsChecked = Couse_SelectedContent[8,11];
			course9_13.IsChecked = Couse_SelectedContent[8,12];
			course9_14.IsChecked = Couse_SelectedContent[8,13];
		}

		/// <summary>
		/// Reads every box back into the static table in place, using the same cell-to-box mapping
		/// as ChargeValues in reverse. It writes into whatever array the field currently
		/// references, so after Default it fills the freshly built array. The (bool) casts need
		/// each box to be two-state, because a null IsChecked makes the cast throw
		/// InvalidOperationException.
		/// </summary>
		private void UpdateValues() {
			//1
			Couse_SelectedContent[0,0]  = (bool) course1_1.IsChecked;
			Couse_SelectedContent[0,1]  = (bool) course1_2.IsChecked;
			Couse_SelectedContent[0,2]  = (bool) course1_3.IsChecked;
			Couse_SelectedContent[0,3]  = (bool) course1_4.IsChecked;
			Couse_SelectedContent[0,4]  = (bool) course1_5.IsChecked;
			Couse_SelectedContent[0,5]  = (bool) course1_6.IsChecked;
			Couse_SelectedContent[0,6]  = (bool) course1_7.IsChecked;
			Couse_SelectedContent[0,7]  = (bool) course1_8.IsChecked;
			Couse_SelectedContent[0,8]  = (bool) course1_9.IsChecked;
			Couse_SelectedContent[0,9]  = (bool) course1_10.IsChecked;
			Couse_SelectedContent[0,10] = (bool) course1_11.IsChecked;
			Couse_SelectedContent[0,11] = (bool) course1_12.IsChecked;
			Couse_SelectedContent[0,12] = (bool) course1_13.IsChecked;
			Couse_SelectedContent[0,13] = (bool) course1_14.IsChecked;
			//2
			Couse_SelectedContent[1,0]  = (bool) course2_1.IsChecked;
			Couse_SelectedContent[1,1]  = (bool) course2_2.IsChecked;
			Couse_SelectedContent[1,2]  = (bool) course2_3.IsChecked;
			Couse_SelectedContent[1,3]  = (bool) course2_4.IsChecked;
			Couse_SelectedContent[1,4]  = (bool) course2_5.IsChecked;
			Couse_SelectedContent[1,5]  = (bool) course2_6.IsChecked;
			Couse_SelectedContent[1,6]  = (bool) course2_7.IsChecked;
			Couse_SelectedContent[1,7]  = (bool) course2_8.IsChecked;
			Couse_SelectedContent[1,8]  = (bool) course2_9.IsChecked;
			Couse_SelectedContent[1,9]  = (bool) course2_10.IsChecked;
			Couse_SelectedContent[1,10] = (bool) course2_11.IsChecked;
			Couse_SelectedContent[1,11] = (bool) course2_12.IsChecked;
			Couse_SelectedContent[1,12] = (bool) course2_13.IsChecked;
			Couse_SelectedContent[1,13] = (bool) course2_14.IsChecked;
			//3
			Couse_SelectedContent[2,0]  = (bool) course3_1.IsChecked;
			Couse_SelectedContent[2,1]  = (bool) course3_2.IsChecked;
			Couse_SelectedContent[2,2]  = (bool) course3_3.IsChecked;
			Couse_SelectedContent[2,3]  = (bool) course3_4.IsChecked;
			Couse_SelectedContent[2,4]  = (bool) course3_5.IsChecked;
			Couse_SelectedContent[2,5]  = (bool) course3_6.IsChecked;
			Couse_SelectedContent[2,6]  = (bool) course3_7.IsChecked;
			Couse_SelectedContent[2,7]  = (bool) course3_8.IsChecked;
			Couse_SelectedContent[2,8]  = (bool) course3_9.IsChecked;
			Couse_SelectedContent[2,9]  = (bool) course3_10.IsChecked;
			Couse_SelectedContent[2,10] = (bool) course3_11.IsChecked;
			Couse_SelectedContent[2,11] = (bool) course3_12.IsChecked;
			Couse_SelectedContent[2,12] = (bool) course3_13.IsChecked;
			Couse_SelectedContent[2,13] = (bool) course3_14.IsChecked;
			//4			   
			Couse_SelectedContent[3,0]  = (bool) course4_1.IsChecked;
			Couse_SelectedContent[3,1]  = (bool) course4_2.IsChecked;
			Couse_SelectedContent[3,2]  = (bool) course4_3.IsChecked;
			Couse_SelectedContent[3,3]  = (bool) course4_4.IsChecked;
			Couse_SelectedContent[3,4]  = (bool) course4_5.IsChecked;
			Couse_SelectedContent[3,5]  = (bool) course4_6.IsChecked;
			Couse_SelectedContent[3,6]  = (bool) course4_7.IsChecked;
			Couse_SelectedContent[3,7]  = (bool) course4_8.IsChecked;
			Couse_SelectedContent[3,8]  = (bool) course4_9.IsChecked;
			Couse_SelectedContent[3,9]  = (bool) course4_10.IsChecked;
			Couse_SelectedContent[3,10] = (bool) course4_11.IsChecked;
			Couse_SelectedContent[3,11] = (bool) course4_12.IsChecked;
			Couse_SelectedContent[3,12] = (bool) course4_13.IsChecked;
			Couse_SelectedContent[3,13] = (bool) course4_14.IsChecked;
			//5
			Couse_SelectedContent[4,0]  = (bool) course5_1.IsChecked;
			Couse_SelectedContent[4,1]  = (bool) course5_2.IsChecked;
			Couse_SelectedContent[4,2]  = (bool) course5_3.IsChecked;
			Couse_SelectedContent[4,3]  = (bool) course5_4.IsChecked;
			Couse_SelectedContent[4,4]  = (bool) course5_5.IsChecked;
			Couse_SelectedContent[4,5]  = (bool) course5_6.IsChecked;
			Couse_SelectedContent[4,6]  = (bool) course5_7.IsChecked;
			Couse_SelectedContent[4,7]  = (bool) course5_8.IsChecked;
			Couse_SelectedContent[4,8]  = (bool) course5_9.IsChecked;
			Couse_SelectedContent[4,9]  = (bool) course5_10.IsChecked;
			Couse_SelectedContent[4,10] = (bool) course5_11.IsChecked;
			Couse_SelectedContent[4,11] = (bool) course5_12.IsChecked;
			Couse_SelectedContent[4,12] = (bool) course5_13.IsChecked;
			Couse_SelectedContent[4,13] = (bool) course5_14.IsChecked;
			//6
			Couse_SelectedContent[5,0]  = (bool) course6_1.IsChecked;
			Couse_SelectedContent[5,1]  = (bool) course6_2.IsChecked;
			Couse_SelectedContent[5,2]  = (bool) course6_3.IsChecked;
			Couse_SelectedContent[5,3]  = (bool) course6_4.IsChecked;
			Couse_SelectedContent[5,4]  = (bool) course6_5.IsChecked;
			Couse_SelectedContent[5,5]  = (bool) course6_6.IsChecked;
			Couse_SelectedContent[5,6]  = (bool) course6_7.IsChecked;
			Couse_SelectedContent[5,7]  = (bool) course6_8.IsChecked;
			Couse_SelectedContent[5,8]  = (bool) course6_9.IsChecked;
			Couse_SelectedContent[5,9]  = (bool) course6_10.IsChecked;
			Couse_SelectedContent[5,10] = (bool) course6_11.IsChecked;
			Couse_SelectedContent[5,11] = (bool) course6_12.IsChecked;
			Couse_SelectedContent[5,12] = (bool) course6_13.IsChecked;
			Couse_SelectedContent[5,13] = (bool) course6_14.IsChecked;
			//7
			Couse_SelectedContent[6,0]  = (bool) course7_1.IsChecked;
			Couse_SelectedContent[6,1]  = (bool) course7_2.IsChecked;
			Couse_SelectedContent[6,2]  = (bool) course7_3.IsChecked;
			Couse_SelectedContent[6,3]  = (bool) course7_4.IsChecked;
			Couse_SelectedContent[6,4]  = (bool) course7_5.IsChecked;
			Couse_SelectedContent[6,5]  = (bool) course7_6.IsChecked;
			Couse_SelectedContent[6,6]  = (bool) course7_7.IsChecked;
			Couse_SelectedContent[6,7]  = (bool) course7_8.IsChecked;
			Couse_SelectedContent[6,8]  = (bool) course7_9.IsChecked;
			Couse_SelectedContent[6,9]  = (bool) course7_10.IsChecked;
			Couse_SelectedContent[6,10] = (bool) course7_11.IsChecked;
			Couse_SelectedContent[6,11] = (bool) course7_12.IsChecked;
			Couse_SelectedContent[6,12] = (bool) course7_13.IsChecked;
			Couse_SelectedContent[6,13] = (bool) course7_14.IsChecked;
			//8
			Couse_SelectedContent[7,0]  = (bool) course8_1.IsChecked;
			Couse_SelectedContent[7,1]  = (bool) course8_2.IsChecked;
			Couse_SelectedContent[7,2]  = (bool) course8_3.IsChecked;
			Couse_SelectedContent[7,3]  = (bool) course8_4.IsChecked;
			Couse_SelectedContent[7,4]  = (bool) course8_5.IsChecked;
			Couse_SelectedContent[7,5]  = (bool) course8_6.IsChecked;
			Couse_SelectedContent[7,6]  = (bool) course8_7.IsChecked;
			Couse_SelectedContent[7,7]  = (bool) course8_8.IsChecked;
			Couse_SelectedContent[7,8]  = (bool) course8_9.IsChecked;
			Couse_SelectedContent[7,9]  = (bool) course8_10.IsChecked;
			Couse_SelectedContent[7,10] = (bool) course8_11.IsChecked;
			Couse_SelectedContent[7,11] = (bool) course8_12.IsChecked;
			Couse_SelectedContent[7,12] = (bool) course8_13.IsChecked;
			Couse_SelectedContent[7,13] = (bool) course8_14.IsChecked;
			//9
			Couse_SelectedContent[8,0]  = (bool) course9_1.IsChecked;
			Couse_SelectedContent[8,1]  = (bool) course9_2.IsChecked;
			Couse_SelectedContent[8,2]  = (bool) course9_3.IsChecked;
			Couse_SelectedContent[8,3]  = (bool) course9_4.IsChecked;
			Couse_SelectedContent[8,4]  = (bool) course9_5.IsChecked;
			Couse_SelectedContent[8,5]  = (bool) course9_6.IsChecked;
			Couse_SelectedContent[8,6]  = (bool) course9_7.IsChecked;
			Couse_SelectedContent[8,7]  = (bool) course9_8.IsChecked;
			Couse_SelectedContent[8,8]  = (bool) course9_9.IsChecked;
			Couse_SelectedContent[8,9]  = (bool) course9_10.IsChecked;
			Couse_SelectedContent[8,10] = (bool) course9_11.IsChecked;
			Couse_SelectedContent[8,11] = (bool) course9_12.IsChecked;
			Couse_SelectedContent[8,12] = (bool) course9_13.IsChecked;
			Couse_SelectedContent[8,13] = (bool) course9_14.IsChecked;
		}

		/// <summary>
		/// Builds a new course object holding the input's title and name and a subset of its
		/// CourseItems, chosen by the table row for that course. Each set column adds a fixed index
		/// or index range in ascending order, so the input list must hold at least 81 items when
		/// column 13 is set, or ElementAt throws ArgumentOutOfRangeException. Items that are not
		/// selected are not copied.
		/// </summary>
		public static MenuCourseXml AdaptListToSetting(MenuCourseXml menuCourseXml_In) {
			// Only CourseTitle and CourseName are carried over from the input; the item list
			// starts from whatever the new object holds and is then filled below.
			MenuCourseXml menuCourseXml_Answer = new MenuCourseXml();
			menuCourseXml_Answer.courseInfo.CourseTitle=menuCourseXml_In.courseInfo.CourseTitle;
			menuCourseXml_Answer.courseInfo.CourseName=menuCourseXml_In.courseInfo.CourseName;
			// A CourseName outside COURSE1 to COURSE9 matches no case and leaves k at 0, so that
			// course is filtered with row 0.
			int k = 0;
			switch (menuCourseXml_In.courseInfo.CourseName) {
				case "COURSE1":k = 0;break;
				case "COURSE2":k = 1;break;
				case "COURSE3":k = 2;break;
				case "COURSE4":k = 3;break;
				case "COURSE5":k = 4;break;
				case "COURSE6":k = 5;break;
				case "COURSE7":k = 6;break;
				case "COURSE8":k = 7;break;
				case "COURSE9":k = 8;break;
			}
			// Columns 0, 1 and 2 each map to the single item with the same index.
			if (Couse_SelectedContent[k,0]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(0));
			if (Couse_SelectedContent[k,1]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(1));
			if (Couse_SelectedContent[k,2]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(2));
			// Column 3 adds items 3 to 11, which is nine items; column 4 adds items 12 to 29,
			// which is eighteen items.
			if (Couse_SelectedContent[k,3]) for (int i = 3; i < 12; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			if (Couse_SelectedContent[k,4]) for (int i = 12; i < 30; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			// Item 30 is added once when column 5, column 6 or both are set, and it comes before
			// the range of either column. Without the OR it would be missing or appear twice.
			if (Couse_SelectedContent[k,5] || Couse_SelectedContent[k,6]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(30));
			// Column 5 adds items 31 to 36 and column 6 adds items 37 to 40. These ranges follow
			// the shared item 30 in list order.
			if (Couse_SelectedContent[k,5]) for (int i = 31; i < 37; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			if (Couse_SelectedContent[k,6]) for (int i = 37; i < 41; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			// Item 41 follows the same rule for columns 7 and 8: it is added once if either column
			// is set. Column 7 then adds items 42 to 45 and column 8 adds items 46 to 50.
			if (Couse_SelectedContent[k,7] || Couse_SelectedContent[k,8]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(41));
			if (Couse_SelectedContent[k,7]) for (int i = 42; i < 46; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			if (Couse_SelectedContent[k,8]) for (int i = 46; i < 51; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			// Columns 9, 10 and 11 each add one item, at indices 51, 52 and 53.
			if (Couse_SelectedContent[k,9]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(51));
			if (Couse_SelectedContent[k,10]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(52));
			if (Couse_SelectedContent[k,11]) menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(53));
			// Column 12 adds items 54 to 62 and column 13 adds items 63 to 80, so index 80 is the
			// highest one read. Worked example for COURSE4 with the default row: columns 2, 3, 5,
			// 7, 11 and 12 are set, giving item 2, items 3 to 11, item 30, items 31 to 36, item
			// 41, items 42 to 45, item 53 and items 54 to 62. That is 1+9+1+6+1+4+1+9 = 32 items.
			if (Couse_SelectedContent[k,12]) for (int i = 54; i < 63; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			if (Couse_SelectedContent[k,13]) for (int i = 63; i < 81; i++) {menuCourseXml_Answer.courseInfo.CourseItems.Add(menuCourseXml_In.courseInfo.CourseItems.ElementAt(i));}
			return menuCourseXml_Answer;
		}

		/// <summary>
		/// Restores the built-in table and then shows it. The order matters, because ChargeValues
		/// must receive the new array and not the old one.
		/// </summary>
		private void btnDefault_Click(object sender, RoutedEventArgs e)
		{
		    ChargeDefaultValues();
		    ChargeValues(Couse_SelectedContent);
		}

        /// <summary>
        /// Puts the values from when the window opened back into the boxes only. The shared table
        /// is left as it is and the window stays open; a later Confirm copies these restored box
        /// values into the table.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
			ChargeValues(Couse_SelectedContent_BackUpForCancel);
        }

        /// <summary>
        /// UpdateValues runs first so that the menu refresh and the saved file both see the edited
        /// table. Saving happens before Close, and the static instance is cleared last.
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
			UpdateValues();
			WorkSpace.workSpace_View_Menu1.refresh_CourseMenu();
			SaveInFolder();
			Close();
			myCourseSetting = null;
        }


		/// <summary>
		/// Writes the shared table to a file in a fixed subfolder of the application data folder:
		/// an Int32 row count, an Int32 column count, and then one byte per cell (BinaryWriter
		/// stores a bool as one byte) in row-major order. A 9-by-14 table takes 4 + 4 + 126 = 134
		/// bytes. The content is binary, not XML, and ChargeFromFolder reads it back in the same
		/// order. Any exception is logged at Debug level and not rethrown.
		/// </summary>
		public static void SaveInFolder()
		{
			try
			{
				string strFolderPath = HpgSettings.m_HpgAppDataFolder + "\\Brightlane";
				// CreateDirectory does nothing if the folder already exists, so it is safe to call
				// on every save.
				Directory.CreateDirectory(strFolderPath);

				string strFilePath = strFolderPath + "\\ReaLine_CourseSetting.xml";
				// FileMode.Create replaces an existing file, so each save holds only the current
				// table.
				FileStream fileStream = new FileStream(strFilePath, FileMode.Create, FileAccess.ReadWrite);
				BinaryWriter binaryWriter = new BinaryWriter(fileStream);
				// The dimensions are written ahead of the cells so the reader can size its array
				// before reading them.
				int rows = Couse_SelectedContent.GetLength(0);
				int columns = Couse_SelectedContent.GetLength(1);
				binaryWriter.Write(rows);
				binaryWriter.Write(columns);
				for (int i = 0; i < rows; i++)
				{
					for (int j = 0; j < columns; j++)
					{
						binaryWriter.Write(Couse_SelectedContent[i, j]);
					}
				}
				// Pushes the writer's pending bytes into the stream before the stream is closed.
				binaryWriter.Flush();
				fileStream.Close();
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
		}

		/// <summary>
		/// Loads the table written by SaveInFolder and replaces the shared table with it. A missing
		/// file makes FileMode.Open throw, and a short file makes a read throw
		/// EndOfStreamException. Both are caught and logged, and in both cases the shared table
		/// keeps its current values, because the new array is assigned only after every cell has
		/// been read.
		/// </summary>
		public static void ChargeFromFolder()
		{
			try
			{
				string strFolderPath = HpgSettings.m_HpgAppDataFolder + "\\Brightlane";
				// The folder is created here as well, so only a missing file, and not a missing
				// folder, can make the open fail.
				Directory.CreateDirectory(strFolderPath);

				string strFilePath = strFolderPath + "\\ReaLine_CourseSetting.xml";
				FileStream fileStream = new FileStream(strFilePath, FileMode.Open);
				// The inner try/finally closes the stream even when a read throws, before the
				// outer catch logs the error.
				try
				{
					BinaryReader binaryReader = new BinaryReader(fileStream);
					int rows = binaryReader.ReadInt32();
					int columns = binaryReader.ReadInt32();
					// The array takes its shape from the file's header and is not fixed at 9 by
					// 14.
					bool[,] loadedContent = new bool[rows, columns];
					for (int i = 0; i < rows; i++)
					{
						for (int j = 0; j < columns; j++)
						{
							loadedContent[i, j] = binaryReader.ReadBoolean();
						}
					}
					// Swaps in the fully read array in a single assignment.
					Couse_SelectedContent = loadedContent;
				}
				finally
				{
					fileStream.Close();
				}
			}
			catch (Exception ex)
			{
				LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
			}
		}


        /// <summary>
        /// For rows 7 to 9, each box's Checked handler colors the grid named grid_{row}_{column},
        /// which shares its numbering with the box. Columns 1 to 5 and 10 to 14 turn DeepSkyBlue,
        /// and columns 6 to 9 turn Orange.
        /// </summary>
        private void course7_1_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_1.Background = Brushes.DeepSkyBlue;
        }
        /// <summary>
        /// Every Unchecked handler sets the same fixed ARGB color, building a new SolidColorBrush
        /// on each call.
        /// </summary>
        private void course7_1_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_1.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_2_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_2.Background = Brushes.DeepSkyBlue;
        }
        private void course7_2_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_3_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_3.Background = Brushes.DeepSkyBlue;
        }
        private void course7_3_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_3.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_4_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_4.Background = Brushes.DeepSkyBlue;
        }
        private void course7_4_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_4.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_5_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_5.Background = Brushes.DeepSkyBlue;
        }
        private void course7_5_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_5.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Columns 6 to 9 of this row use Orange instead of DeepSkyBlue when checked.
        /// </summary>
        private void course7_6_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_6.Background = Brushes.Orange;
        }
        private void course7_6_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_6.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_7_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_7.Background = Brushes.Orange;
        }
        private void course7_7_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_7.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_8_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_8.Background = Brushes.Orange;
        }
        private void course7_8_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_8.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_9_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_9.Background = Brushes.Orange;
        }
        private void course7_9_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_9.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// From column 10 onward this row goes back to DeepSkyBlue when checked.
        /// </summary>
        private void course7_10_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_10.Background = Brushes.DeepSkyBlue;
        }
        private void course7_10_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_10.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_11_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_11.Background = Brushes.DeepSkyBlue;
        }
        private void course7_11_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_11.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_12_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_12.Background = Brushes.DeepSkyBlue;
        }
        private void course7_12_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_12.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_13_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_13.Background = Brushes.DeepSkyBlue;
        }
        private void course7_13_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_13.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course7_14_Checked(object sender, RoutedEventArgs e)
        {
			grid_7_14.Background = Brushes.DeepSkyBlue;
        }
        private void course7_14_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_7_14.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Row 8 repeats row 7's pattern: DeepSkyBlue for columns 1 to 5 and 10 to 14, Orange for
        /// columns 6 to 9, and the same fixed color when unchecked.
        /// </summary>
        private void course8_1_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_1.Background = Brushes.DeepSkyBlue;
        }
        private void course8_1_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_1.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_2_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_2.Background = Brushes.DeepSkyBlue;
        }
        private void course8_2_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_3_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_3.Background = Brushes.DeepSkyBlue;
        }
        private void course8_3_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_3.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_4_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_4.Background = Brushes.DeepSkyBlue;
        }
        private void course8_4_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_4.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_5_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_5.Background = Brushes.DeepSkyBlue;
        }
        private void course8_5_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_5.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Orange starts at column 6 of row 8 and lasts through column 9.
        /// </summary>
        private void course8_6_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_6.Background = Brushes.Orange;
        }
        private void course8_6_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_6.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_7_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_7.Background = Brushes.Orange;
        }
        private void course8_7_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_7.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_8_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_8.Background = Brushes.Orange;
        }
        private void course8_8_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_8.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_9_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_9.Background = Brushes.Orange;
        }
        private void course8_9_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_9.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Row 8 returns to DeepSkyBlue at column 10.
        /// </summary>
        private void course8_10_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_10.Background = Brushes.DeepSkyBlue;
        }
        private void course8_10_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_10.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_11_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_11.Background = Brushes.DeepSkyBlue;
        }
        private void course8_11_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_11.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_12_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_12.Background = Brushes.DeepSkyBlue;
        }
        private void course8_12_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_12.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_13_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_13.Background = Brushes.DeepSkyBlue;
        }
        private void course8_13_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_13.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course8_14_Checked(object sender, RoutedEventArgs e)
        {
			grid_8_14.Background = Brushes.DeepSkyBlue;
        }
        private void course8_14_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_8_14.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Row 9 follows the same color pattern as rows 7 and 8.
        /// </summary>
        private void course9_1_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_1.Background = Brushes.DeepSkyBlue;
        }
        private void course9_1_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_1.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_2_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_2.Background = Brushes.DeepSkyBlue;
        }
        private void course9_2_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_3_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_3.Background = Brushes.DeepSkyBlue;
        }
        private void course9_3_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_3.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_4_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_4.Background = Brushes.DeepSkyBlue;
        }
        private void course9_4_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_4.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_5_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_5.Background = Brushes.DeepSkyBlue;
        }
        private void course9_5_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_5.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Columns 6 to 9 of row 9 are the Orange group.
        /// </summary>
        private void course9_6_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_6.Background = Brushes.Orange;
        }
        private void course9_6_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_6.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_7_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_7.Background = Brushes.Orange;
        }
        private void course9_7_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_7.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_8_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_8.Background = Brushes.Orange;
        }
        private void course9_8_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_8.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_9_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_9.Background = Brushes.Orange;
        }
        private void course9_9_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_9.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// Columns 10 to 14 of row 9 use DeepSkyBlue again.
        /// </summary>
        private void course9_10_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_10.Background = Brushes.DeepSkyBlue;
        }
        private void course9_10_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_10.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_11_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_11.Background = Brushes.DeepSkyBlue;
        }
        private void course9_11_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_11.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_12_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_12.Background = Brushes.DeepSkyBlue;
        }
        private void course9_12_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_12.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        private void course9_13_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_13.Background = Brushes.DeepSkyBlue;
        }
        private void course9_13_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_13.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
        /// <summary>
        /// This pair of handlers is the last one; rows 1 to 6 have no color handlers here.
        /// </summary>
        private void course9_14_Checked(object sender, RoutedEventArgs e)
        {
			grid_9_14.Background = Brushes.DeepSkyBlue;
        }
        private void course9_14_Unchecked(object sender, RoutedEventArgs e)
        {
			grid_9_14.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 23, 23, 22));
        }
    }
}
