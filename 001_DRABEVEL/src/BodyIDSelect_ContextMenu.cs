/*
 * Builds a popup menu that lets the user choose which tracked body a screen follows, and writes
 * the choice into one of three static selections on MainWindow: ActiveBodyLive, ActiveBody1 or
 * ActiveBody2. The constructor creates nine items once: two automatic modes, a no-selection item
 * and six numbered slots whose icons are small canvases. Show must be called each time the menu
 * should appear; it recolors the six icons from the current body count of the chosen set and then
 * opens the menu over the TextBlock. Every click handler repeats the same screen, link and state
 * test that Show uses to pick which selection it writes. The test runs again at click time, so a
 * state change after Show can send the write to a different selection than the one the icons were
 * drawn from.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL
{
    public class BodyIDSelect_ContextMenu
    {
        /// <summary>
        /// Values stored into the short selection fields. ID1 to ID6 equal the zero-based body
        /// indices that the numbered handlers write as literals. NoSelect is the -1 written by the
        /// no-selection item, and Distance (-2) and Center (-3) are written by the two automatic
        /// items. ProcessBodyData in the JSON handler treats -2 as the request to call
        /// findBodyMostClose.
        /// </summary>
        public enum SelectType { NoSelect = -1, ID1 = 0, ID2 = 1, ID3 = 2, ID4 = 3, ID5 = 4, ID6 = 5, Distance = -2, Center = -3 };
        /// <summary>
        /// Built once in the constructor and reused by every Show call, so its items and their
        /// Click handlers stay the same for the whole life of the object.
        /// </summary>
        ContextMenu cm;
        //USER
        TextBlock obj;

        /// <summary>
        /// Icons of the six numbered items, one per slot. They start gray, and Show repaints each
        /// of them before every opening.
        /// </summary>
        Canvas CanvasID1;
        Canvas CanvasID2;
        Canvas CanvasID3;
        Canvas CanvasID4;
        Canvas CanvasID5;
        Canvas CanvasID6;

        /// <summary>
        /// Which screen (1 or 2) the menu serves; the constructor always overwrites the initial 1.
        /// Any other value fails both screen tests, so reads and writes fall through to the set 2
        /// branch.
        /// </summary>
        byte screen_number = (byte)1;

        /// <summary>
        /// Takes the screen number and the TextBlock the menu will be attached to. Nothing is shown
        /// until Show is called.
        /// </summary>
        public BodyIDSelect_ContextMenu(byte screen_number, TextBlock obj)
        {
            this.screen_number = screen_number;

            this.obj = obj;

            // The FontSize set on the menu applies to the headers of all nine items.
            cm = new ContextMenu();
            cm.FontSize = 24;
            // Item order in the menu is the order of the Add calls: automatic, automatic center,
            // no selection, then ID1 to ID6.
            MenuItem menuObjectAuto = new MenuItem();
            // Headers are looked up in application resources by key. TryFindResource returns null
            // for a missing key, so ToString would throw here and the constructor would not
            // finish.
            menuObjectAuto.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_Auto").ToString();
            menuObjectAuto.Click += new System.Windows.RoutedEventHandler(menuObjectAuto_Click);

            cm.Items.Add(menuObjectAuto);

            MenuItem menuObjectAutoCenter = new MenuItem();
            menuObjectAutoCenter.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_Auto_Center").ToString();
            menuObjectAutoCenter.Click += new System.Windows.RoutedEventHandler(menuObjectAutoCenter_Click);

            cm.Items.Add(menuObjectAutoCenter);

            // No-selection item; its handler writes -1 without checking any body count.
            MenuItem menuObject0 = new MenuItem();
            menuObject0.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_NoSelect").ToString();
            menuObject0.Click += new System.Windows.RoutedEventHandler(menuObject0_Click);

            cm.Items.Add(menuObject0);

            MenuItem menuObject1 = new MenuItem();
            menuObject1.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID1").ToString();
            menuObject1.Click += new System.Windows.RoutedEventHandler(menuObject1_Click);

            // The gray canvas is a placeholder icon until Show paints it with a body color or
            // leaves it gray.
            CanvasID1 = new Canvas();
            CanvasID1.Background = new SolidColorBrush(Colors.Gray);
            menuObject1.Icon = CanvasID1;

            cm.Items.Add(menuObject1);

            MenuItem menuObject2 = new MenuItem();
            menuObject2.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID2").ToString();
            menuObject2.Click += new System.Windows.RoutedEventHandler(menuObject2_Click);

            CanvasID2 = new Canvas();
            CanvasID2.Background = new SolidColorBrush(Colors.Gray);
            menuObject2.Icon = CanvasID2;

            cm.Items.Add(menuObject2);

            MenuItem menuObject3 = new MenuItem();
            menuObject3.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID3").ToString();
            menuObject3.Click += new System.Windows.RoutedEventHandler(menuObject3_Click);

            CanvasID3 = new Canvas();
            CanvasID3.Background = new SolidColorBrush(Colors.Gray);
            menuObject3.Icon = CanvasID3;

            cm.Items.Add(menuObject3);

            MenuItem menuObject4 = new MenuItem();
            menuObject4.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID4").ToString();
            menuObject4.Click += new System.Windows.RoutedEventHandler(menuObject4_Click);

            CanvasID4 = new Canvas();
            CanvasID4.Background = new SolidColorBrush(Colors.Gray);
            menuObject4.Icon = CanvasID4;

            cm.Items.Add(menuObject4);

            MenuItem menuObject5 = new MenuItem();
            menuObject5.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID5").ToString();
            menuObject5.Click += new System.Windows.RoutedEventHandler(menuObject5_Click);

            CanvasID5 = new Canvas();
            CanvasID5.Background = new SolidColorBrush(Colors.Gray);
            menuObject5.Icon = CanvasID5;

            cm.Items.Add(menuObject5);

            MenuItem menuObject6 = new MenuItem();
            menuObject6.Header = System.Windows.Application.Current.TryFindResource("MenuDisplay_Bone_SelectID6").ToString();
            menuObject6.Click += new System.Windows.RoutedEventHandler(menuObject6_Click);

            CanvasID6 = new Canvas();
            CanvasID6.Background = new SolidColorBrush(Colors.Gray);
            menuObject6.Icon = CanvasID6;

            cm.Items.Add(menuObject6);
        }

        /// <summary>
        /// Chooses the body count for this screen, colors the icons of slots below that count, then
        /// attaches the menu and opens it.
        /// </summary>
        public void Show()
        {
            // If the chosen count is 0, every slot fails the i < MaxNumBodiy test and all six
            // icons turn gray.
            ushort MaxNumBodiy = 0;

            // Because && binds tighter than ||, this reads as (screen 1 and its live test) or
            // (screen 2 and its live test). Screen 1 uses the live count when its own view is LIVE
            // or NONE, unless it is linked to screen 2 while screen 2 plays; screen 2 is the
            // mirror case. Example: screen 1, view 1 LIVE and LinkModo false gives true, so
            // maxNumBodyLive is used.
            if (screen_number == (byte)1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == (byte)2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                MaxNumBodiy = MainWindow.maxNumBodyLive;
            }
            else
            {
                // Otherwise each screen reads its own set, with two exceptions in link mode:
                // screen 1 linked with numLinkModo 2 reads set 2, and screen 2 linked with
                // numLinkModo 1 reads set 1. Example: screen 2 with LinkModo true, numLinkModo 1
                // and view 1 PLAY fails the live test above and lands here, reading maxNumBody1.
                if (screen_number == (byte)1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == (byte)2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    // Set 1's count, also read by a screen 2 that is linked with numLinkModo 1.
                    MaxNumBodiy = MainWindow.maxNumBody1;
                }
                else
                {
                    // Reached by screen 2 unless it is linked with numLinkModo 1, by screen 1
                    // linked with numLinkModo 2, and by any other screen number.
                    MaxNumBodiy = MainWindow.maxNumBody2;
                }
            }

            // The switch only maps the index i to its canvas. Slot i gets BodyColors[i] when i is
            // below the count and gray otherwise. Example: a count of 2 colors ID1 and ID2 and
            // grays ID3 to ID6. BodyColors is never read past index 5.
            for (int i = 0; i < 6; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i < MaxNumBodiy)
                        {
                            // A fresh brush is assigned on every Show, replacing the one from the
                            // previous opening.
                            CanvasID1.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            // Graying is needed on every call, because a slot colored by an
                            // earlier Show would otherwise keep its color after the count drops.
                            CanvasID1.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                    case 1:
                        if (i < MaxNumBodiy)
                        {
                            CanvasID2.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            CanvasID2.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                    case 2:
                        if (i < MaxNumBodiy)
                        {
                            CanvasID3.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            CanvasID3.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                    case 3:
                        if (i < MaxNumBodiy)
                        {
                            CanvasID4.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            CanvasID4.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                    case 4:
                        if (i < MaxNumBodiy)
                        {
                            CanvasID5.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            CanvasID5.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                    case 5:
                        if (i < MaxNumBodiy)
                        {
                            CanvasID6.Background = new SolidColorBrush(PaintBody.BodyColors[i]);
                        }
                        else
                        {
                            CanvasID6.Background = new SolidColorBrush(Colors.Gray);
                        }
                        break;
                }
            }

            // Assigning the menu as the TextBlock's ContextMenu attaches it to that element;
            // setting IsOpen then opens it at once, without a right click.
            obj.ContextMenu = cm;
            cm.IsOpen = true;
        }

        /// <summary>
        /// Writes -1 (NoSelect) into the selection picked by the same two-stage test as Show: live
        /// first, then set 1 or set 2 by the link rule.
        /// </summary>
        private void menuObject0_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                MainWindow.ActiveBodyLive = (short)(-1);
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    // In the non-live branch, the link rule from Show picks ActiveBody1 or
                    // ActiveBody2.
                    MainWindow.ActiveBody1 = (short)(-1);
                }
                else
                {
                    MainWindow.ActiveBody2 = (short)(-1);
                }
            }
        }

        /// <summary>
        /// Writes index 0 with no comparison against the body count, so the first slot can be
        /// selected even when the count is 0 and its icon is gray.
        /// </summary>
        private void menuObject1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                MainWindow.ActiveBodyLive = 0;
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    MainWindow.ActiveBody1 = 0;
                }
                else
                {
                    MainWindow.ActiveBody2 = 0;
                }
            }
        }

        /// <summary>
        /// Selects index 1 only when the active set reports more than one body; otherwise it falls
        /// back to 0 rather than storing an index past the count. Example: maxNumBody1 = 1 with set
        /// 1 active gives ActiveBody1 = 0.
        /// </summary>
        private void menuObject2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                if (MainWindow.maxNumBodyLive > 1)
                {
                    MainWindow.ActiveBodyLive = 1;
                }
                else
                {
                    MainWindow.ActiveBodyLive = 0;
                }
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    if (MainWindow.maxNumBody1 > 1)
                    {
                        MainWindow.ActiveBody1 = 1;
                    }
                    else
                    {
                        MainWindow.ActiveBody1 = 0;
                    }
                }
                else
                {
                    if (MainWindow.maxNumBody2 > 1)
                    {
                        MainWindow.ActiveBody2 = 1;
                    }
                    else
                    {
                        MainWindow.ActiveBody2 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the ID2 handler, with index 2 and a required count above 2.
        /// </summary>
        private void menuObject3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY) 
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY) 
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                if (MainWindow.maxNumBodyLive > 2)
                {
                    MainWindow.ActiveBodyLive = 2;
                }
                else
                {
                    MainWindow.ActiveBodyLive = 0;
                }
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    if (MainWindow.maxNumBody1 > 2)
                    {
                        MainWindow.ActiveBody1 = 2;
                    }
                    else
                    {
                        MainWindow.ActiveBody1 = 0;
                    }
                }
                else
                {
                    if (MainWindow.maxNumBody2 > 2)
                    {
                        MainWindow.ActiveBody2 = 2;
                    }
                    else
                    {
                        MainWindow.ActiveBody2 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Index 3 is kept only for a count above 3. Example: maxNumBody2 = 3 with set 2 active
        /// falls back to ActiveBody2 = 0.
        /// </summary>
        private void menuObject4_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                if (MainWindow.maxNumBodyLive > 3)
                {
                    MainWindow.ActiveBodyLive = 3;
                }
                else
                {
                    MainWindow.ActiveBodyLive = 0;
                }
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    if (MainWindow.maxNumBody1 > 3)
                    {
                        MainWindow.ActiveBody1 = 3;
                    }
                    else
                    {
                        MainWindow.ActiveBody1 = 0;
                    }
                }
                else
                {
                    if (MainWindow.maxNumBody2 > 3)
                    {
                        MainWindow.ActiveBody2 = 3;
                    }
                    else
                    {
                        MainWindow.ActiveBody2 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Index 4 is kept only for a count above 4, otherwise 0 is stored.
        /// </summary>
        private void menuObject5_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                if (MainWindow.maxNumBodyLive > 4)
                {
                    MainWindow.ActiveBodyLive = 4;
                }
                else
                {
                    MainWindow.ActiveBodyLive = 0;
                }
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    if (MainWindow.maxNumBody1 > 4)
                    {
                        MainWindow.ActiveBody1 = 4;
                    }
                    else
                    {
                        MainWindow.ActiveBody1 = 0;
                    }
                }
                else
                {
                    if (MainWindow.maxNumBody2 > 4)
                    {
                        MainWindow.ActiveBody2 = 4;
                    }
                    else
                    {
                        MainWindow.ActiveBody2 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Index 5, the last slot, is kept only when the count is 6 or more; otherwise 0 is stored.
        /// </summary>
        private void menuObject6_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                if (MainWindow.maxNumBodyLive > 5)
                {
                    MainWindow.ActiveBodyLive = 5;
                }
                else
                {
                    MainWindow.ActiveBodyLive = 0;
                }
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    if (MainWindow.maxNumBody1 > 5)
                    {
                        MainWindow.ActiveBody1 = 5;
                    }
                    else
                    {
                        MainWindow.ActiveBody1 = 0;
                    }
                }
                else
                {
                    if (MainWindow.maxNumBody2 > 5)
                    {
                        MainWindow.ActiveBody2 = 5;
                    }
                    else
                    {
                        MainWindow.ActiveBody2 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stores Distance (-2) instead of an index. ProcessBodyData reacts to -2 in ActiveBody1 or
        /// ActiveBody2 by calling findBodyMostClose for each frame.
        /// </summary>
        private void menuObjectAuto_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                MainWindow.ActiveBodyLive = (short)(SelectType.Distance);
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    MainWindow.ActiveBody1 = (short)(SelectType.Distance);
                }
                else
                {
                    MainWindow.ActiveBody2 = (short)(SelectType.Distance);
                }
            }
        }

        /// <summary>
        /// Stores Center (-3). ProcessBodyData has no branch for -3 and clamps every negative
        /// selection other than -2 to body 0.
        /// </summary>
        private void menuObjectAutoCenter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2 || WorkSpace.state_view2 != WorkSpace.State.PLAY)
                && (WorkSpace.state_view1 == WorkSpace.State.LIVE || WorkSpace.state_view1 == WorkSpace.State.NONE) ||
                screen_number == 2 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 1 || WorkSpace.state_view1 != WorkSpace.State.PLAY)
                 && (WorkSpace.state_view2 == WorkSpace.State.LIVE || WorkSpace.state_view2 == WorkSpace.State.NONE))
            {
                MainWindow.ActiveBodyLive = (short)(SelectType.Center);
            }
            else
            {
                if (screen_number == 1 && (!WorkSpace.LinkModo || WorkSpace.numLinkModo != 2) || screen_number == 2 && WorkSpace.LinkModo && WorkSpace.numLinkModo == 1)
                {
                    MainWindow.ActiveBody1 = (short)(SelectType.Center);
                }
                else
                {
                    MainWindow.ActiveBody2 = (short)(SelectType.Center);
                }
            }
        }
    }
}
