/*
 * Edits three distance bands in millimetres (minimum Z, maximum Z and width) for point-cloud
 * colouring, bone colouring and marker detection, each with an on/off flag. Every control writes
 * straight into a static field on MainWindow as soon as its value changes, so changes take effect
 * without any Save step. The minimum and maximum handlers keep each pair apart: a value that would
 * meet or cross its partner is pushed back by one 100 mm step and is not stored. The static
 * myWindow points to the open instance so that Close_Win can close it from elsewhere. myWindow is
 * cleared when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// Setting_MeasureDistant.xaml の相互作用ロジック
    /// </summary>
    public partial class Setting_MeasureDistant : Window
    {
        /// <summary>
        /// Holds the single open instance, or null; set in the constructor and cleared on close.
        /// </summary>
        public static Setting_MeasureDistant myWindow;

        public Setting_MeasureDistant()
        {
            MainWindow.ChargeDataBinding(this);

            // myWindow is assigned before InitializeComponent, so Close_Win can find the window
            // even while its controls are being built.
            myWindow = this;

            InitializeComponent();

            //******* 点群カラーのユーザー補正 ********
            pmbPointCloud_MinZ.unit = "mm";
            // Z limits are 500 to 5000 mm in 100 mm steps, and widths 100 to 10000 mm; the same
            // limits are repeated for all three groups below.
            pmbPointCloud_MinZ.MaxValue = 5000.0f;
            pmbPointCloud_MinZ.MinValue = 500.0f;
            pmbPointCloud_MinZ.Increasse = 100.0f;
            // Value is assigned before valueChange is hooked, so loading the current setting does
            // not trigger a write back or the min/max check.
            pmbPointCloud_MinZ.Value = MainWindow.pointCloud_MinZ;
            pmbPointCloud_MinZ.valueChange += new EventHandler(pmbPointCloud_MinZ_valueChange);

            pmbPointCloud_MaxZ.unit = "mm";
            pmbPointCloud_MaxZ.MaxValue = 5000.0f;
            pmbPointCloud_MaxZ.MinValue = 500.0f;
            pmbPointCloud_MaxZ.Increasse = 100.0f;
            pmbPointCloud_MaxZ.Value = MainWindow.pointCloud_MaxZ;
            pmbPointCloud_MaxZ.valueChange += new EventHandler(pmbPointCloud_MaxZ_valueChange);

            pmbPointCloud_Widht.unit = "mm";
            pmbPointCloud_Widht.MaxValue = 10000.0f;
            pmbPointCloud_Widht.MinValue = 100.0f;
            pmbPointCloud_Widht.Increasse = 100.0f;
            pmbPointCloud_Widht.Value = MainWindow.pointCloud_Widht;
            pmbPointCloud_Widht.valueChange += new EventHandler(PmbPointCloud_Widht_valueChange);

            //******* 骨格カラーのユーザー補正 ********
            pmbBone_MinZ.unit = "mm";
            pmbBone_MinZ.MaxValue = 5000.0f;
            pmbBone_MinZ.MinValue = 500.0f;
            pmbBone_MinZ.Increasse = 100.0f;
            pmbBone_MinZ.Value = MainWindow.Bone_MinZ;
            pmbBone_MinZ.valueChange += new EventHandler(PmbBone_MinZ_valueChange);

            pmbBone_MaxZ.unit = "mm";
            pmbBone_MaxZ.MaxValue = 5000.0f;
            pmbBone_MaxZ.MinValue = 500.0f;
            pmbBone_MaxZ.Increasse = 100.0f;
            pmbBone_MaxZ.Value = MainWindow.Bone_MaxZ;
            pmbBone_MaxZ.valueChange += new EventHandler(PmbBone_MaxZ_valueChange);

            pmbBone_Widht.unit = "mm";
            pmbBone_Widht.MaxValue = 10000.0f;
            pmbBone_Widht.MinValue = 100.0f;
            pmbBone_Widht.Increasse = 100.0f;
            pmbBone_Widht.Value = MainWindow.Bone_Widht;
            pmbBone_Widht.valueChange += new EventHandler(PmbBone_Widht_valueChange);


            //******* マーカー検出範囲設定のユーザー補正 ********
            pmbMarker_MinZ.unit = "mm";
            pmbMarker_MinZ.MaxValue = 5000.0f;
            pmbMarker_MinZ.MinValue = 500.0f;
            pmbMarker_MinZ.Increasse = 100.0f;
            pmbMarker_MinZ.Value = MainWindow.markerMinimumDistance;
            pmbMarker_MinZ.valueChange += new EventHandler(PmbMarker_MinZ_valueChange);

            pmbMarker_MaxZ.unit = "mm";
            pmbMarker_MaxZ.MaxValue = 5000.0f;
            pmbMarker_MaxZ.MinValue = 500.0f;
            pmbMarker_MaxZ.Increasse = 100.0f;
            pmbMarker_MaxZ.Value = MainWindow.markerMaximumDistance;
            pmbMarker_MaxZ.valueChange += new EventHandler(PmbMarker_MaxZ_valueChange);

            pmbMarker_Widht.unit = "mm";
            pmbMarker_Widht.MaxValue = 10000.0f;
            pmbMarker_Widht.MinValue = 100.0f;
            pmbMarker_Widht.Increasse = 100.0f;
            pmbMarker_Widht.Value = MainWindow.markerWidth;
            pmbMarker_Widht.valueChange += new EventHandler(PmbMarker_Widht_valueChange);
        }


        /**************************************************
         *  マーカーモードの警告の表示幅
         * ***************************************************/
        private void PmbMarker_Widht_valueChange(object sender, EventArgs e)
        {
            // The 0.1 is added before the integer cast so that a float just under a whole number
            // is not truncated one too low; for example, 1499.9999 becomes 1500 rather than 1499.
            MainWindow.markerWidth = (int)(pmbMarker_Widht.Value + 0.1f);
        }

        /// <summary>
        /// 骨格の表示幅　値変更時の処理
        /// </summary>
        private void PmbBone_Widht_valueChange(object sender, EventArgs e)
        {
            // The same rounding guard as the marker width, applied to the bone band width.
            MainWindow.Bone_Widht = (int)(pmbBone_Widht.Value + 0.1f);
        }

        /// <summary>
        /// 点群の表示幅　値変更時の処理
        /// </summary>
        private void PmbPointCloud_Widht_valueChange(object sender, EventArgs e)
        {
            // The same rounding guard, applied to the point-cloud band width.
            MainWindow.pointCloud_Widht = (int)(pmbPointCloud_Widht.Value + 0.1f);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Window_Closed also clears this field, so the window is forgotten however it was
            // closed.
            myWindow = null;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the field here stops Close_Win from acting on a window that is already
            // closed.
            myWindow = null;
        }

        /// <summary>
        /// ウィンドウがLoadされた時の処理
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //点群色付け機能
            pmbPointCloud_Widht_Activate.IsChecked = MainWindow.pointCloud_Widht_Active;

            //骨格色付け機能
            pmbBone_Widht_Activate.IsChecked = MainWindow.Bone_Widht_Widht_Active;

            //マーカーモードの注意喚起
            pmbMarker_Widht_Activate.IsChecked = MainWindow.markerWidthActivated;

        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button drags the window, so other buttons do not start a move.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }



        /// <summary>
        /// 点群距離-最小距離 を変更したときの処理
        /// </summary>
        private void pmbPointCloud_MinZ_valueChange(object sender, EventArgs e)
        {
            // The minimum must stay strictly below the maximum; example: max 2000, min raised to
            // 2000, so min is set back to 1900 and pointCloud_MinZ keeps its earlier value.
            if (pmbPointCloud_MinZ.Value >= pmbPointCloud_MaxZ.Value)
            {
                pmbPointCloud_MinZ.valueChange -= new EventHandler(pmbPointCloud_MinZ_valueChange);
                // The handler is detached around the step so that, if setting Value raises
                // valueChange, this handler does not run again for its own adjustment.
                pmbPointCloud_MinZ.Value -= 100.0f;
                pmbPointCloud_MinZ.valueChange += new EventHandler(pmbPointCloud_MinZ_valueChange);
            }
            else
            {
                MainWindow.pointCloud_MinZ = (int)(pmbPointCloud_MinZ.Value + 0.1f);
            }
        }
        /// <summary>
        /// 点群距離-最大距離 を変更したときの処理
        /// </summary>
        private void pmbPointCloud_MaxZ_valueChange(object sender, EventArgs e)
        {
            // The mirror rule for the maximum; example: min 1500, max lowered to 1500, so max goes
            // back to 1600 and pointCloud_MaxZ is not written.
            if (pmbPointCloud_MaxZ.Value <= pmbPointCloud_MinZ.Value)
            {
                pmbPointCloud_MaxZ.valueChange -= new EventHandler(pmbPointCloud_MaxZ_valueChange);
                pmbPointCloud_MaxZ.Value += 100.0f;
                pmbPointCloud_MaxZ.valueChange += new EventHandler(pmbPointCloud_MaxZ_valueChange);
            }
            else
            {
                MainWindow.pointCloud_MaxZ = (int)(pmbPointCloud_MaxZ.Value + 0.1f);
            }
        }


        /// <summary>
        /// 3D骨格環境設計-距離制限　最大距離を変更
        /// </summary>
        private void PmbMarker_MaxZ_valueChange(object sender, EventArgs e)
        {
            // Marker maximum: it must stay above the marker minimum, otherwise it steps up by 100
            // without being stored.
            if (pmbMarker_MaxZ.Value <= pmbMarker_MinZ.Value)
            {
                pmbMarker_MaxZ.valueChange -= new EventHandler(PmbMarker_MaxZ_valueChange);
                pmbMarker_MaxZ.Value += 100.0f;
                pmbMarker_MaxZ.valueChange += new EventHandler(PmbMarker_MaxZ_valueChange);
            }
            else
            {
                MainWindow.markerMaximumDistance = (int)(pmbMarker_MaxZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// 3D骨格環境設計-距離制限　最小距離を変更
        /// </summary>
        private void PmbMarker_MinZ_valueChange(object sender, EventArgs e)
        {
            // Marker minimum: it must stay below the marker maximum, otherwise it steps down by
            // 100 without being stored.
            if (pmbMarker_MinZ.Value >= pmbMarker_MaxZ.Value)
            {
                pmbMarker_MinZ.valueChange -= new EventHandler(PmbMarker_MinZ_valueChange);
                pmbMarker_MinZ.Value -= 100.0f;
                pmbMarker_MinZ.valueChange += new EventHandler(PmbMarker_MinZ_valueChange);
            }
            else
            {
                MainWindow.markerMinimumDistance = (int)(pmbMarker_MinZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// 骨格距離-最大距離 を変更したときの処理
        /// </summary>
        private void PmbBone_MaxZ_valueChange(object sender, EventArgs e)
        {
            // Bone maximum: it follows the same rule as the other maximum handlers.
            if (pmbBone_MaxZ.Value <= pmbBone_MinZ.Value)
            {
                pmbBone_MaxZ.valueChange -= new EventHandler(PmbBone_MaxZ_valueChange);
                pmbBone_MaxZ.Value += 100.0f;
                pmbBone_MaxZ.valueChange += new EventHandler(PmbBone_MaxZ_valueChange);
            }
            else
            {
                MainWindow.Bone_MaxZ = (int)(pmbBone_MaxZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// 骨格距離-最小距離 を変更したときの処理
        /// </summary>
        private void PmbBone_MinZ_valueChange(object sender, EventArgs e)
        {
            // Bone minimum: it follows the same rule as the other minimum handlers.
            if (pmbBone_MinZ.Value >= pmbBone_MaxZ.Value)
            {
                pmbBone_MinZ.valueChange -= new EventHandler(PmbBone_MinZ_valueChange);
                pmbBone_MinZ.Value -= 100.0f;
                pmbBone_MinZ.valueChange += new EventHandler(PmbBone_MinZ_valueChange);
            }
            else
            {
                MainWindow.Bone_MinZ = (int)(pmbBone_MinZ.Value + 0.1f);
            }
        }

        /// <summary>
        /// Close_Win is static, so other code can close the window without holding a reference, and
        /// it does nothing when no instance is open.
        /// </summary>
        public static void Close_Win()
        {
            if (myWindow != null)
            {
                // BeginInvoke queues the close onto the window's own dispatcher, so the caller may
                // be on any thread and does not wait.
                myWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // The lambda reads myWindow when it runs, not when it is queued; if the field
                    // has been cleared in between, the resulting exception is swallowed by the
                    // empty catch.
                    try
                    {
                        myWindow.Close();
                        myWindow = null;
                    }
                    catch
                    {

                    }
                }));
            }
        }




        /// <summary>
        /// 点群色付け機能のactiv
        /// </summary>
        private void pmbPointCloud_Widht_Activate_Checked(object sender, RoutedEventArgs e)
        {
            // Window_Loaded sets these checkboxes from the MainWindow flags, which can fire these
            // handlers and write the same value straight back.
            MainWindow.pointCloud_Widht_Active = true;
        }

        private void pmbPointCloud_Widht_Activate_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.pointCloud_Widht_Active = false;
        }

        /// <summary>
        /// 骨格色付け機能のactive
        /// </summary>
        private void pmbBone_Widht_Activate_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the bone-colouring flag; its name differs from the point-cloud flag's.
            MainWindow.Bone_Widht_Widht_Active = true;
        }

        private void pmbBone_Widht_Activate_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.Bone_Widht_Widht_Active = false;
        }

        /// <summary>
        /// マーカーモードactive
        /// </summary>
        private void pmbMarker_Widht_Activate_Checked(object sender, RoutedEventArgs e)
        {
            // The marker flag is set the same way as the other two.
            MainWindow.markerWidthActivated = true;
        }

        private void pmbMarker_Widht_Activate_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow.markerWidthActivated = false;
        }
    }
}
