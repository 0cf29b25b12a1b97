/*
 * Adds a marker to the walking summary view that follows video playback. When the control loads,
 * it chooses the player for its screen, puts a hidden bar into the results grid, and binds the
 * title's Tag to the player's frame label. Each time that label changes, the bar moves to the row
 * of the matching listed frame, or is hidden if none matches.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Vector3 = OpenTK.Vector3;

namespace DRABEVEL.Measure
{
    class 歩行計測_総合_Walk01 : 歩行計測_総合, MeasureControl
    {
       
        public 歩行計測_総合_Walk01(string title, byte typeScreen, bool isAutoStop, bool isSpecialAutoStart, byte version = 2) : base(title, typeScreen, isAutoStop, isSpecialAutoStart, version)
        {
            Loaded += 歩行計測_総合_Walk01_Loaded;
        }

        protected void 歩行計測_総合_Walk01_Loaded(object sender, RoutedEventArgs e)
        {
            addFrameMark_All.Active = true;
            // Screen 1 uses the first player; any other typeScreen uses the second. With no player
            // the marker is never created.
            WorkSapace_PlayerControl workSapace_PlayerControl = (typeScreen == 1) ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
            if (workSapace_PlayerControl == null) return;

            Grid rootGrid = (Grid)((FrameworkElement)AverageTitle.Parent).Parent;
            Rectangle currentFrameSign = new Rectangle()
            {
                Fill = Brushes.RoyalBlue,
                Visibility = Visibility.Hidden,//初期はかくしておく
            };
            Grid.SetColumnSpan(currentFrameSign, rootGrid.ColumnDefinitions.Count);//項目の列の数だけ引き延ばして矢印が出現するように
            // Inserted at index 0, so at equal ZIndex WPF draws it beneath the grid's other
            // children.
            rootGrid.Children.Insert(0, currentFrameSign);//ルートから見て一つ下に表示

            Binding binding = new Binding();
            binding.Source = workSapace_PlayerControl.lbFrame;
            binding.Path = new PropertyPath("Text");
            binding.Mode = BindingMode.OneWay;
            binding.NotifyOnTargetUpdated = true;
            // Tag is bound only to relay the player's frame text; NotifyOnTargetUpdated makes
            // TargetUpdated fire on each change.
            this.txtTitle.SetBinding(Label.TagProperty, binding);

            TextBlock[] currentFrameAry = { Current_Frame_10 , Current_Frame_9 , Current_Frame_8, Current_Frame_7, Current_Frame_6, Current_Frame_5, Current_Frame_4, Current_Frame_3, Current_Frame_2, Current_Frame_1 };
            txtTitle.TargetUpdated += (snd, arg) => 
            {
                // Only the first space-separated token is read, so "125 / 300" gives frame 125.
                decimal currentFrame = Convert.ToDecimal(Convert.ToString(txtTitle.Tag).Split(' ')[0]);//現在フレーム

                // Entries are checked from Current_Frame_10 down to 1, and the first whose frame
                // is at or below the current one wins. With entries 200, 150, 120 and current 125,
                // the bar goes to 120's row. Entries whose text does not parse are skipped.
                foreach (TextBlock frame in currentFrameAry)//上記からフォーカスする先のTextBlockを調べる
                {
                    if (decimal.TryParse(frame.Text, out decimal iframe))
                    {
                        if (iframe <= currentFrame)
                        {
                            // The row is read from the TextBlock's parent, so the bar lines up
                            // only if that parent sits in rootGrid's rows.
                            int rowNum = Grid.GetRow((FrameworkElement)frame.Parent);
                            Grid.SetRow(currentFrameSign, rowNum);//サインの高さ設定
                            currentFrameSign.Visibility = Visibility.Visible;//サインを表示
                            return;
                        }
                    }
                }
                currentFrameSign.Visibility = Visibility.Hidden;
            };
        }

    }
}
