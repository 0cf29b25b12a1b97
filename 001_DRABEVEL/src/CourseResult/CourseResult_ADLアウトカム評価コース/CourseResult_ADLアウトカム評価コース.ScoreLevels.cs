/*
 * Loads five score-level tables from CSV files in a given folder: ScoreLevels_TUG, WalkNormal,
 * WalkQuick, OneLeg and StrongKg. Each table is cached through its own "_Charged" flag, so a table
 * is read from disk at most once after a fully successful load. Get_ResultTable_Walk reads a
 * per-exercise "score.csv" and turns its rows into display strings for stride length and speed,
 * plus a short list of frame numbers. The two GetImage methods drive the shared player control and
 * 3D view through their dispatchers, then poll static PrintDialog flags to capture a 3D snapshot
 * and crop it. The polling runs on the calling thread and stops early whenever
 * controlTime_ForceFinish is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinFormsApplication = System.Windows.Forms.Application;
using System.Threading;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
	public partial class CourseResult_ADLアウトカム評価コース : Window
	{
		/// <summary>
		/// Returns true if the table is already cached, and false if folder_path is null or the
		/// file is missing. Otherwise it reads the header row, then one row per key taken from
		/// column 0. M1–M4 and F1–F4 take a float from column 1 and a text from column 2. M5 and F5
		/// take only the text. Keys that are not listed are ignored. A key that appears twice
		/// overwrites the earlier values.
		/// </summary>
		private bool LoadScoreLevels_TUG(string folder_path)
		{
			bool result;
			// Once a load has fully succeeded, later calls return at once without touching the
			// file, even if it has since changed.
			if (this.scoreLevels_TUG_Charged)
			{
				result = true;
			}
			else if (folder_path == null || !File.Exists(folder_path + "\\ScoreLevels_TUG.csv"))
			{
				result = false;
			}
			else
			{
				try
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(folder_path + "\\ScoreLevels_TUG.csv"))
					{
						CsvRow row = new CsvRow();
						// The first row is the header: its column 1 and column 2 fill the two
						// header fields, and its column 0 is not used. Values are read by
						// position, so a short header row leaves the missing header fields
						// unchanged.
						csvFileReader.ReadRow(row);
						if (row.Count > 1)
						{
							this.scoreLevels_TUG_Header = row[1];
						}
						if (row.Count > 2)
						{
							this.scoreLevels_TUG_Header_2 = row[2];
						}
						// The same CsvRow instance is passed to every ReadRow call, so each row's
						// values are read inside the loop before the next call.
						while (csvFileReader.ReadRow(row))
						{
							switch (row[0])
							{
							case "M1":
								if (row.Count > 1)
								{
									// float.Parse uses the current culture, so the decimal
									// separator in the file must match it. For example, "1,5" and
									// "1.5" parse differently under different cultures. Text that
									// does not parse throws and ends the whole load in the catch
									// below.
									this.scoreLevels_TUG_M1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_M1_Text = row[2];
								}
								break;
							case "M2":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_M2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_M2_Text = row[2];
								}
								break;
							case "M3":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_M3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_M3_Text = row[2];
								}
								break;
							case "M4":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_M4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_M4_Text = row[2];
								}
								break;
							// M5 reads only column 2; a number in column 1 is never parsed or
							// stored.
							case "M5":
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_M5_Text = row[2];
								}
								break;
							case "F1":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_F1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_F1_Text = row[2];
								}
								break;
							case "F2":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_F2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_F2_Text = row[2];
								}
								break;
							case "F3":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_F3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_F3_Text = row[2];
								}
								break;
							case "F4":
								if (row.Count > 1)
								{
									this.scoreLevels_TUG_F4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_F4_Text = row[2];
								}
								break;
							// F5 mirrors M5: only the text in column 2 is stored.
							case "F5":
								if (row.Count > 2)
								{
									this.scoreLevels_TUG_F5_Text = row[2];
								}
								break;
							}
						}
					}
				}
				catch
				{
					// Any failure while opening or parsing shows this dialog and returns false
					// before the flag is set, so the next call tries the whole file again. Fields
					// assigned before the failing row keep their new values.
					new AlertDialog("ERROR", "Not possible to read correctly the csv file ScoreLevels_TUG.csv", AlertDialog.typeButton.OK, true).ShowDialog();
					return false;
				}
				// The flag is set only after the using block has closed the file and every row has
				// been processed.
				this.scoreLevels_TUG_Charged = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same file layout and rules as LoadScoreLevels_TUG, but it reads
		/// ScoreLevels_WalkNormal.csv into the WalkNormal fields and flag.
		/// </summary>
		private bool LoadScoreLevels_WalkNormal(string folder_path)
		{
			bool result;
			if (this.scoreLevels_WalkNormal_Charged)
			{
				result = true;
			}
			else if (folder_path == null || !File.Exists(folder_path + "\\ScoreLevels_WalkNormal.csv"))
			{
				result = false;
			}
			else
			{
				try
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(folder_path + "\\ScoreLevels_WalkNormal.csv"))
					{
						CsvRow row = new CsvRow();
						// The header row fills the WalkNormal header fields from column 1 and
						// column 2.
						csvFileReader.ReadRow(row);
						if (row.Count > 1)
						{
							this.scoreLevels_WalkNormal_Header = row[1];
						}
						if (row.Count > 2)
						{
							this.scoreLevels_WalkNormal_Header_2 = row[2];
						}
						while (csvFileReader.ReadRow(row))
						{
							switch (row[0])
							{
							case "M1":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_M1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_M1_Text = row[2];
								}
								break;
							case "M2":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_M2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_M2_Text = row[2];
								}
								break;
							case "M3":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_M3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_M3_Text = row[2];
								}
								break;
							case "M4":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_M4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_M4_Text = row[2];
								}
								break;
							// As in the other tables, M5 and F5 carry text only.
							case "M5":
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_M5_Text = row[2];
								}
								break;
							case "F1":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_F1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_F1_Text = row[2];
								}
								break;
							case "F2":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_F2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_F2_Text = row[2];
								}
								break;
							case "F3":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_F3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_F3_Text = row[2];
								}
								break;
							case "F4":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkNormal_F4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_F4_Text = row[2];
								}
								break;
							case "F5":
								if (row.Count > 2)
								{
									this.scoreLevels_WalkNormal_F5_Text = row[2];
								}
								break;
							}
						}
					}
				}
				catch
				{
					// On failure the flag stays false, so a later call reads the file again.
					new AlertDialog("ERROR", "Not possible to read correctly the csv file ScoreLevels_WalkNormal.csv", AlertDialog.typeButton.OK, true).ShowDialog();
					return false;
				}
				this.scoreLevels_WalkNormal_Charged = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same file layout and rules as LoadScoreLevels_TUG, but it reads
		/// ScoreLevels_WalkQuick.csv into the WalkQuick fields and flag.
		/// </summary>
		private bool LoadScoreLevels_WalkQuick(string folder_path)
		{
			bool result;
			if (this.scoreLevels_WalkQuick_Charged)
			{
				result = true;
			}
			else if (folder_path == null || !File.Exists(folder_path + "\\ScoreLevels_WalkQuick.csv"))
			{
				result = false;
			}
			else
			{
				try
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(folder_path + "\\ScoreLevels_WalkQuick.csv"))
					{
						CsvRow row = new CsvRow();
						csvFileReader.ReadRow(row);
						if (row.Count > 1)
						{
							this.scoreLevels_WalkQuick_Header = row[1];
						}
						if (row.Count > 2)
						{
							this.scoreLevels_WalkQuick_Header_2 = row[2];
						}
						while (csvFileReader.ReadRow(row))
						{
							switch (row[0])
							{
							case "M1":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_M1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_M1_Text = row[2];
								}
								break;
							case "M2":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_M2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_M2_Text = row[2];
								}
								break;
							case "M3":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_M3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_M3_Text = row[2];
								}
								break;
							case "M4":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_M4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_M4_Text = row[2];
								}
								break;
							// M5 carries text only here as well.
							case "M5":
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_M5_Text = row[2];
								}
								break;
							case "F1":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_F1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_F1_Text = row[2];
								}
								break;
							case "F2":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_F2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_F2_Text = row[2];
								}
								break;
							case "F3":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_F3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_F3_Text = row[2];
								}
								break;
							case "F4":
								if (row.Count > 1)
								{
									this.scoreLevels_WalkQuick_F4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_F4_Text = row[2];
								}
								break;
							case "F5":
								if (row.Count > 2)
								{
									this.scoreLevels_WalkQuick_F5_Text = row[2];
								}
								break;
							}
						}
					}
				}
				catch
				{
					// On failure the flag stays false, so a later call reads the file again.
					new AlertDialog("ERROR", "Not possible to read correctly the csv file ScoreLevels_WalkQuick.csv", AlertDialog.typeButton.OK, true).ShowDialog();
					return false;
				}
				this.scoreLevels_WalkQuick_Charged = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same file layout and rules as LoadScoreLevels_TUG, but it reads ScoreLevels_OneLeg.csv
		/// into the OneLeg fields and flag.
		/// </summary>
		private bool LoadScoreLevels_OneLeg(string folder_path)
		{
			bool result;
			if (this.scoreLevels_OneLeg_Charged)
			{
				result = true;
			}
			else if (folder_path == null || !File.Exists(folder_path + "\\ScoreLevels_OneLeg.csv"))
			{
				result = false;
			}
			else
			{
				try
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(folder_path + "\\ScoreLevels_OneLeg.csv"))
					{
						CsvRow row = new CsvRow();
						csvFileReader.ReadRow(row);
						if (row.Count > 1)
						{
							this.scoreLevels_OneLeg_Header = row[1];
						}
						if (row.Count > 2)
						{
							this.scoreLevels_OneLeg_Header_2 = row[2];
						}
						while (csvFileReader.ReadRow(row))
						{
							switch (row[0])
							{
							case "M1":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_M1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_M1_Text = row[2];
								}
								break;
							case "M2":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_M2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_M2_Text = row[2];
								}
								break;
							case "M3":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_M3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_M3_Text = row[2];
								}
								break;
							case "M4":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_M4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_M4_Text = row[2];
								}
								break;
							// M5 carries text only.
							case "M5":
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_M5_Text = row[2];
								}
								break;
							case "F1":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_F1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_F1_Text = row[2];
								}
								break;
							case "F2":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_F2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_F2_Text = row[2];
								}
								break;
							case "F3":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_F3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_F3_Text = row[2];
								}
								break;
							case "F4":
								if (row.Count > 1)
								{
									this.scoreLevels_OneLeg_F4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_F4_Text = row[2];
								}
								break;
							case "F5":
								if (row.Count > 2)
								{
									this.scoreLevels_OneLeg_F5_Text = row[2];
								}
								break;
							}
						}
					}
				}
				catch
				{
					// On failure the flag stays false, so a later call reads the file again.
					new AlertDialog("ERROR", "Not possible to read correctly the csv file ScoreLevels_OneLeg.csv", AlertDialog.typeButton.OK, true).ShowDialog();
					return false;
				}
				this.scoreLevels_OneLeg_Charged = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same file layout and rules as LoadScoreLevels_TUG, but it reads ScoreLevels_StrongKg.csv
		/// into the StrongKg fields and flag.
		/// </summary>
		private bool LoadScoreLevels_StrongKg(string folder_path)
		{
			bool result;
			if (this.scoreLevels_StrongKg_Charged)
			{
				result = true;
			}
			else if (folder_path == null || !File.Exists(folder_path + "\\ScoreLevels_StrongKg.csv"))
			{
				result = false;
			}
			else
			{
				try
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(folder_path + "\\ScoreLevels_StrongKg.csv"))
					{
						CsvRow row = new CsvRow();
						csvFileReader.ReadRow(row);
						if (row.Count > 1)
						{
							this.scoreLevels_StrongKg_Header = row[1];
						}
						if (row.Count > 2)
						{
							this.scoreLevels_StrongKg_Header_2 = row[2];
						}
						while (csvFileReader.ReadRow(row))
						{
							switch (row[0])
							{
							case "M1":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_M1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_M1_Text = row[2];
								}
								break;
							case "M2":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_M2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_M2_Text = row[2];
								}
								break;
							case "M3":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_M3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_M3_Text = row[2];
								}
								break;
							case "M4":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_M4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_M4_Text = row[2];
								}
								break;
							// M5 carries text only.
							case "M5":
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_M5_Text = row[2];
								}
								break;
							case "F1":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_F1 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_F1_Text = row[2];
								}
								break;
							case "F2":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_F2 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_F2_Text = row[2];
								}
								break;
							case "F3":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_F3 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_F3_Text = row[2];
								}
								break;
							case "F4":
								if (row.Count > 1)
								{
									this.scoreLevels_StrongKg_F4 = float.Parse(row[1]);
								}
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_F4_Text = row[2];
								}
								break;
							case "F5":
								if (row.Count > 2)
								{
									this.scoreLevels_StrongKg_F5_Text = row[2];
								}
								break;
							}
						}
					}
				}
				catch
				{
					// On failure the flag stays false, so a later call reads the file again.
					new AlertDialog("ERROR", "Not possible to read correctly the csv file ScoreLevels_StrongKg.csv", AlertDialog.typeButton.OK, true).ShowDialog();
					return false;
				}
				this.scoreLevels_StrongKg_Charged = true;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Fills the out parameters from the exercise's score.csv. Each out value first gets a
		/// default, so callers always receive a value: "__cm" for both stride lengths, the
		/// SpeedDefault resource (or null) for speed, and an empty frame list. Any exception in the
		/// body is swallowed, which leaves the defaults or whatever was filled in before the error.
		/// </summary>
		private void Get_ResultTable_Walk(int numExercise, bool isTUG, out string averageLeft_StrideLength, out string averageRight_StrideLength, out string average_Speed, out List<long> frameList)
		{
			// num scales the stride averages. It is 100 unless TAKCooperation is enabled and the
			// exercise is not TUG, in which case it is 1. For example, a Left_Average of 0.65
			// becomes "65cm" with num = 100. With num = 1, a value of 65.4 prints as "65cm",
			// because N0 rounds to whole numbers and adds group separators.
			int num = 100;
			if (!TAKCooperation.IsEnabled || isTUG)
			{
				num = 100;
			}
			else
			{
				num = 1;
			}
			frameList = new List<long>();
			averageLeft_StrideLength = "__cm";
			averageRight_StrideLength = "__cm";
			// TryFindResource returns null when the key is missing, so average_Speed can be null,
			// not an empty string.
			object average_Speed2 = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_SpeedDefault");
			string average_Speed_;
			if (average_Speed2 == null)
			{
				average_Speed_ = null;
			}
			else
			{
				average_Speed_ = average_Speed2.ToString();
			}
			average_Speed = average_Speed_;
			try
			{
				frameList = new List<long>();
				if (this.folderCoursePath_Content.Length >= 1)
				{
					this.scoreWalking_path = null;
					// numExercise indexes folderCoursePath_Content directly. Only Length >= 1 is
					// checked here, so an index out of range throws and lands in the empty catch.
					string[] files = Directory.GetFiles(this.folderCoursePath_Content[numExercise]);
					string[] array = files;
					for (int i = 0; i < array.Length; i = i + 1)
					{
						string item_path = array[i];
						// The match is a substring test on the full path. The first file in
						// GetFiles order whose path contains "score.csv" and not ".Bak" is taken.
						if (item_path.Contains("score.csv") && !item_path.Contains(".Bak"))
						{
							this.scoreWalking_path = item_path;
							break;
						}
					}
				}
				if (this.scoreWalking_path != null && File.Exists(this.scoreWalking_path))
				{
					using (CsvFileReader csvFileReader = new CsvFileReader(this.scoreWalking_path))
					{
						CsvRow row = new CsvRow();
						// Skips the header row; count then numbers the data rows from 0.
						csvFileReader.ReadRow(row);
						int count = 0;
						while (csvFileReader.ReadRow(row))
						{
							string text = row[0];
							double d;
							double d2;
							if (text == "Left_Average")
							{
								if (double.TryParse(row[1], out d))
								{
									// The "cm" suffix is always appended, whichever value num has.
									averageLeft_StrideLength = string.Format("{0:N0}cm", d * (double)num);
								}
							}
							else if (text == "Right_Average")
							{
								if (double.TryParse(row[1], out d2))
								{
									averageRight_StrideLength = string.Format("{0:N0}cm", d2 * (double)num);
								}
							}
							else if (text == "Total_Average")
							{
								// Speed is taken verbatim from column 3, with no parsing. If the
								// Speed resource is missing, concatenating null adds nothing, so
								// only the raw column value remains.
								string speedValue = row[3];
								object resourceValue = Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Speed");
								string exerciseResult_;
								if (resourceValue == null)
								{
									exerciseResult_ = null;
								}
								else
								{
									exerciseResult_ = resourceValue.ToString();
								}
								average_Speed = speedValue + exerciseResult_;
							}
							// This check runs for every row, independently of the average checks
							// above. Rows with count 3 through 9 are the fourth to tenth data
							// rows, which gives at most seven frames. Count increases on every
							// row, including rows that are skipped.
							switch (count - 3)
							{
							case 0:
							case 1:
							case 2:
							case 3:
							case 4:
							case 5:
							case 6:
								if (row[0] != "")
								{
									// Column 4 is parsed as decimal and cast to long, which drops
									// the fraction; for example, 123.7 becomes 123. A parse error
									// stops reading here through the empty catch, but the frames
									// already added are kept.
									frameList.Add((long)decimal.Parse(row[4]));
								}
								break;
							}
							count++;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Produces a top-view snapshot at the player's start frame. The image stays null whenever
		/// controlTime_ForceFinish is set before or during the sequence.
		/// </summary>
		private void GetImage_FromTop(out ImageSource imageSource_Top)
		{
			imageSource_Top = null;
			if (!this.controlTime_ForceFinish)
			{
				// The start frame is copied to a local first, so the dispatcher delegate and the
				// wait loop compare against the same value.
				long targetFrame = (long)WorkSpace.workSpace_playerControl1.startFrame;
				WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					WorkSpace.workSpace_playerControl1.GoToFrame(targetFrame);
				}));
				// Polls until the player reports the target frame. DoEvents keeps WinForms
				// messages flowing between sleeps. If the frame is never reached, the loop exits
				// only through the force-finish check.
				while (WorkSpace.workSpace_playerControl1.NumFrame != targetFrame)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					// Switches the workspace view to 3D with the arguments 0, 270 and true. The
					// 500 ms sleep after it gives the view time before capture is requested.
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 270, true);
				}));
				Thread.Sleep(500);
				// Setting both flags requests a capture. The loop waits until both have been
				// cleared again, which this method never does itself.
				PrintDialog.GetFront3DImage_Flag2 = true;
				PrintDialog.GetImage_Flag = true;
				while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				// After the first capture, the scene is zoomed out by 20 and moved up by 70 before
				// the further capture requests.
				WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Change3DZoomOut(20);
					((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).Move3DScene(WorkSpace_3DView.Direction.UP, 70);
				}));
				Thread.Sleep(500);
				PrintDialog.GetFront3DImage_Flag2 = true;
				PrintDialog.GetImage_Flag = true;
				while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				// The flags are raised and waited on a second time before Front3DImage2 is read.
				PrintDialog.GetFront3DImage_Flag2 = true;
				PrintDialog.GetImage_Flag = true;
				while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				// The cast to BitmapImage throws if Front3DImage2 holds another ImageSource type.
				imageSource_Top = PrintDialog.Front3DImage2;
				// A quarter of the width is trimmed from each side. For example, width 800 gives
				// left_Trim 200 and a 400-pixel-wide crop starting at x = 200, with the full
				// height kept. Integer division rounds the trim down for widths that are not a
				// multiple of 4.
				int left_Trim = (int)imageSource_Top.Width / 4;
				imageSource_Top = new CroppedBitmap((BitmapImage)imageSource_Top, new System.Windows.Int32Rect(left_Trim, 0, (int)imageSource_Top.Width - left_Trim * 2, (int)imageSource_Top.Height));
				// Freezing the cropped bitmap makes it read-only and usable from threads other
				// than the one that created it.
				imageSource_Top.Freeze();
			}
		}

		/// <summary>
		/// Produces a side-view snapshot at the player's last frame (Max_NumFrame), with the same
		/// wait, capture and crop steps as GetImage_FromTop. It uses no zoom or move step and makes
		/// two capture requests instead of three.
		/// </summary>
		private void GetImage_LastFrame(out ImageSource imageSource_Lateral)
		{
			imageSource_Lateral = null;
			if (!this.controlTime_ForceFinish)
			{
				long frame = WorkSpace.workSpace_playerControl1.Max_NumFrame;
				WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					WorkSpace.workSpace_playerControl1.GoToFrame(frame);
				}));
				// Polls until the player reaches the last frame, or returns with a null image if
				// force-finish is set.
				while (WorkSpace.workSpace_playerControl1.NumFrame != frame)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
				{
					// Switches to 3D with the arguments 90, 0 and true. The following sleep gives
					// the view 500 ms before the capture request.
					WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(90, 0, true);
				}));
				Thread.Sleep(500);
				// The flags are set in the reverse order from GetImage_FromTop, but the loop still
				// waits until both are cleared.
				PrintDialog.GetImage_Flag = true;
				PrintDialog.GetFront3DImage_Flag2 = true;
				while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				// The capture request is repeated once more before the image is read.
				PrintDialog.GetImage_Flag = true;
				PrintDialog.GetFront3DImage_Flag2 = true;
				while (PrintDialog.GetFront3DImage_Flag2 || PrintDialog.GetImage_Flag)
				{
					Thread.Sleep(10);
					WinFormsApplication.DoEvents();
					if (this.controlTime_ForceFinish)
					{
						return;
					}
				}
				imageSource_Lateral = PrintDialog.Front3DImage2;
				// The same quarter-width crop from each side is applied, followed by a freeze.
				int left_Trim = (int)imageSource_Lateral.Width / 4;
				imageSource_Lateral = new CroppedBitmap((BitmapImage)imageSource_Lateral, new System.Windows.Int32Rect(left_Trim, 0, (int)imageSource_Lateral.Width - left_Trim * 2, (int)imageSource_Lateral.Height));
				imageSource_Lateral.Freeze();
			}
		}
	}
}
