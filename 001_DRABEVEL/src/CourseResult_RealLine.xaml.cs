/*
 * Shows course results as name and score rows and sizes a set of graphic columns. Each
 * AddScoreToListResult method reads a score CSV and appends one row pair per data line to a name
 * grid and a result grid. A shared row counter lets successive files stack their rows. Zoom
 * buttons, the mouse wheel and the sensor checkboxes all end in ResizeGraphicColumns or
 * PaintAllCanvas. Closing the window clears the shared SubScreen_Helper.BlockRefresh flag.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DRABEVEL
{
	public partial class CourseResult_RealLine : Window
    {
        private string folderCoursePath;
        /// <summary>
        /// Current cap on visible graphic columns. The zoom handlers keep it between 1 and
        /// Real_Max_NumOfGraphics.
        /// </summary>
        private int Max_NumOfGraphics = 5;
        /// <summary>
        /// Number of graphics to lay out. ResizeGraphicColumns uses the smaller of this value and
        /// the cap.
        /// </summary>
        private int numOFGraphics = 1;
        /// <summary>
        /// Upper bound that zooming out may raise Max_NumOfGraphics back to.
        /// </summary>
        private int Real_Max_NumOfGraphics = 5;

        public CourseResult_RealLine(string folderCoursePath)
        {
            InitializeComponent();
            this.folderCoursePath = folderCoursePath;
            MainWindow.ChargeDataBinding(this);
        }
        private void PaintAllCanvas()
        {
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing if the file is missing. On entry numFilesList is the grid row to start at;
        /// on return it is one past the last row added. For example, 3 data rows starting at 0
        /// leave it at 3, and the next file starts there.
        /// </summary>
        private void AddScoreToListResult_Before(string score_fileName, ref int numFilesList)
        {
            if (System.IO.File.Exists(score_fileName))
            {
                CsvFileReader csv = new CsvFileReader(score_fileName);
                CsvRow row = new CsvRow();
                //Leer la primera fila
                csv.ReadRow(row);
                 int row_index = numFilesList;
                // The same CsvRow is refilled on each pass, and ReadRow returning false ends the
                // loop. Every data row adds a 40-pixel row to both grids at the same index, which
                // keeps names and results aligned.
                while (csv.ReadRow(row))
                {
                    //Nombre de curso
                    System.Windows.Controls.RowDefinition rowDef01_01 = new System.Windows.Controls.RowDefinition();
                    rowDef01_01.Height = new GridLength(40);
                    // RowDefinitionCollection.Insert needs an index from 0 to the current row
                    // count, so numFilesList must not exceed the rows already in the grid.
                    ScoreNameGrid.RowDefinitions.Insert(row_index, rowDef01_01);

                    // A disabled 2-pixel gray splitter at the bottom of the cell acts only as a
                    // separator line; it cannot be dragged.
                    GridSplitter g_split1 = new GridSplitter();
                    g_split1.VerticalAlignment = VerticalAlignment.Bottom;
                    g_split1.HorizontalAlignment = HorizontalAlignment.Stretch;
                    g_split1.Height = 2;
                    g_split1.Background = Brushes.Gray;
                    g_split1.IsEnabled = false;
                    Grid.SetRow(g_split1, row_index);
                    ScoreNameGrid.Children.Add(g_split1);

                    TextBlock txtbox01_01 = new TextBlock();
                    txtbox01_01.VerticalAlignment = VerticalAlignment.Center;
                    txtbox01_01.HorizontalAlignment = HorizontalAlignment.Center;
                    // Field 0 holds the course name. The tooltip repeats it because long names are
                    // cut with an ellipsis.
                    txtbox01_01.Text = row[0];
                    txtbox01_01.TextWrapping = TextWrapping.WrapWithOverflow;
                    txtbox01_01.Foreground = Brushes.White;
                    txtbox01_01.FontSize = 24;
                    txtbox01_01.TextTrimming = TextTrimming.CharacterEllipsis;
                    txtbox01_01.ToolTip = row[0];
                    Grid.SetRow(txtbox01_01, row_index);
                    ScoreNameGrid.Children.Add(txtbox01_01);
                    //Resultado de curso
                    RowDefinition rowDef02_01 = new RowDefinition();
                    rowDef02_01.Height = new GridLength(40);
                    ScoreResultGrid.RowDefinitions.Insert(row_index, rowDef02_01);

                    GridSplitter g_split2 = new GridSplitter();
                    g_split2.VerticalAlignment = VerticalAlignment.Bottom;
                    g_split2.HorizontalAlignment = HorizontalAlignment.Stretch;
                    g_split2.Height = 2;
                    g_split2.Background = Brushes.Gray;
                    g_split2.IsEnabled = false;
                    Grid.SetRow(g_split2, row_index);
                    ScoreResultGrid.Children.Add(g_split2);

                    TextBlock txtbox02_01 = new TextBlock();
                    txtbox02_01.VerticalAlignment = VerticalAlignment.Center;
                    txtbox02_01.HorizontalAlignment = HorizontalAlignment.Center;
                    // Field 2 is the value shown in the result grid.
                    txtbox02_01.Text = row[2];
                    txtbox02_01.TextWrapping = TextWrapping.WrapWithOverflow;
                    txtbox02_01.Foreground = Brushes.White;
                    txtbox02_01.FontSize = 24;
                    Grid.SetRow(txtbox02_01, row_index);
                    ScoreResultGrid.Children.Add(txtbox02_01);
                    row_index++;
                }
                // The reader is closed only when the whole file was read without an exception.
                csv.Close();
                csv.Dispose();
                csv = null;
                numFilesList = row_index;
            }
        }
        /// <summary>
        /// Same steps as AddScoreToListResult_Before, but it fills ScoreNameGrid2 and
        /// ScoreResultGrid2, with its own row counter passed in by the caller.
        /// </summary>
        private void AddScoreToListResult_After(string score_fileName, ref int numFilesList)
        {
            if (System.IO.File.Exists(score_fileName))
            {
                CsvFileReader csv = new CsvFileReader(score_fileName);
                CsvRow row = new CsvRow();
                //Leer la primera fila
                csv.ReadRow(row);
                int row_index = numFilesList;
                while (csv.ReadRow(row))
                {
                    //Nombre de curso
                    System.Windows.Controls.RowDefinition rowDef01_01 = new System.Windows.Controls.RowDefinition();
                    rowDef01_01.Height = new GridLength(40);
                    ScoreNameGrid2.RowDefinitions.Insert(row_index, rowDef01_01);

                    GridSplitter g_split1 = new GridSplitter();
                    g_split1.VerticalAlignment = VerticalAlignment.Bottom;
                    g_split1.HorizontalAlignment = HorizontalAlignment.Stretch;
                    g_split1.Height = 2;
                    g_split1.Background = Brushes.Gray;
                    g_split1.IsEnabled = false;
                    Grid.SetRow(g_split1, row_index);
                    ScoreNameGrid2.Children.Add(g_split1);

                    TextBlock txtbox01_01 = new TextBlock();
                    txtbox01_01.VerticalAlignment = VerticalAlignment.Center;
                    txtbox01_01.HorizontalAlignment = HorizontalAlignment.Center;
                    txtbox01_01.Text = row[0];
                    txtbox01_01.ToolTip = row[0];
                    txtbox01_01.TextWrapping = TextWrapping.WrapWithOverflow;
                    txtbox01_01.Foreground = Brushes.White;
                    txtbox01_01.FontSize = 24;
                    txtbox01_01.TextTrimming = TextTrimming.CharacterEllipsis;
                    Grid.SetRow(txtbox01_01, row_index);
                    ScoreNameGrid2.Children.Add(txtbox01_01);
                    //Resultado de curso
                    RowDefinition rowDef02_01 = new RowDefinition();
                    rowDef02_01.Height = new GridLength(40);
                    ScoreResultGrid2.RowDefinitions.Insert(row_index, rowDef02_01);

                    GridSplitter g_split2 = new GridSplitter();
                    g_split2.VerticalAlignment = VerticalAlignment.Bottom;
                    g_split2.HorizontalAlignment = HorizontalAlignment.Stretch;
                    g_split2.Height = 2;
                    g_split2.Background = Brushes.Gray;
                    g_split2.IsEnabled = false;
                    Grid.SetRow(g_split2, row_index);
                    ScoreResultGrid2.Children.Add(g_split2);

                    TextBlock txtbox02_01 = new TextBlock();
                    txtbox02_01.VerticalAlignment = VerticalAlignment.Center;
                    txtbox02_01.HorizontalAlignment = HorizontalAlignment.Center;
                    txtbox02_01.Text = row[2];
                    txtbox02_01.TextWrapping = TextWrapping.WrapWithOverflow;
                    txtbox02_01.Foreground = Brushes.White;
                    txtbox02_01.FontSize = 24;
                    Grid.SetRow(txtbox02_01, row_index);
                    ScoreResultGrid2.Children.Add(txtbox02_01);
                    row_index++;
                }
                csv.Close();
                csv.Dispose();
                csv = null;
                numFilesList = row_index;
            }
        }
        /// <summary>
        /// Gives every column of both grids the same pixel width, GraphicPanel.ActualWidth divided
        /// by the smaller of numOFGraphics and Max_NumOfGraphics. With a width of 1000, 8 graphics
        /// and a cap of 5, each column is 200 pixels wide. With 1 graphic it is 1000.
        /// </summary>
        private void ResizeGraphicColumns()
        {
            int numCeldas = 1;
            if (numOFGraphics > Max_NumOfGraphics)
                numCeldas = Max_NumOfGraphics;
            else
                numCeldas = numOFGraphics;

            foreach (ColumnDefinition col in grid_trainingResult.ColumnDefinitions)
            {
                // ActualWidth is a double, so this divides in floating point. The divisor stays at
                // least 1 because the cap never falls below 1 and numOFGraphics starts at 1.
                col.Width = new GridLength((GraphicPanel.ActualWidth / numCeldas), GridUnitType.Pixel);
            }
            foreach (ColumnDefinition col in grid_TrainingResult_Graphic.ColumnDefinitions)
            {
                col.Width = new GridLength((GraphicPanel.ActualWidth / numCeldas), GridUnitType.Pixel);
            }
            PaintAllCanvas();
        }

        private void GraphicPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
 	    {
            // A positive Delta lowers the cap, giving fewer and wider columns, and stops at 1. A
            // negative Delta raises it up to Real_Max_NumOfGraphics. A Delta of 0 changes nothing.
            if (e.Delta > 0)
                if (Max_NumOfGraphics >1)
                {
                    Max_NumOfGraphics -=1;
                    ResizeGraphicColumns();
                }
            if (e.Delta < 0)
                if (Max_NumOfGraphics < Real_Max_NumOfGraphics)
                {
                    Max_NumOfGraphics += 1;
                    ResizeGraphicColumns();
                }
 	    }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checked events can fire while InitializeComponent applies IsChecked from XAML,
            // before the window is initialized. The guard skips repainting until then, and every
            // sensor and balance handler below uses it.
            if (this.IsInitialized)
                PaintAllCanvas();
        }
        private void cbRightSensor_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();

        }
        private void cbRightSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();
        }
        private void cbLeftBalance_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();
        }
        private void cbLeftBalance_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();
        }
        private void cbLeftSensor_Checked(object sender, RoutedEventArgs e)
        {

            if (this.IsInitialized)
                PaintAllCanvas();

        }
        private void cbLeftSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();

        }
        private void cbRightBalance_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();

        }
        private void cbRightBalance_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
                PaintAllCanvas();

        }
        /// <summary>
        /// Same step as a positive mouse-wheel Delta: one fewer column, down to at least 1.
        /// </summary>
        private void imgZoomPlus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Max_NumOfGraphics > 1)
            {
                Max_NumOfGraphics -= 1;
                ResizeGraphicColumns();
            }
        }
        /// <summary>
        /// Same step as a negative mouse-wheel Delta: one more column, up to
        /// Real_Max_NumOfGraphics.
        /// </summary>
        private void imgZoomMin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Max_NumOfGraphics < Real_Max_NumOfGraphics)
            {
                Max_NumOfGraphics += 1;
                ResizeGraphicColumns();
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Releases the shared refresh block so other screens can refresh again.
            SubScreen_Helper.BlockRefresh = false;
        }
    }
}
