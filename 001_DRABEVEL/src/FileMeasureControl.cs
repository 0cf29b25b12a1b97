/*
 * Holds a FileMeasureControlXml loaded from the given path and writes it back to the same path on
 * Save. It falls back to a fresh default instance when the file is missing or deserializing
 * throws. Exceptions from loading and saving are logged through LogOut at Debug level rather than
 * propagated.
 */
using System;

namespace DRABEVEL
{
	public class FileMeasureControl
	{
		FileMeasureControlXml fileMeasureControlXml;
		public FileMeasureControlXml FileMeasureControInfo { get { return fileMeasureControlXml; } }

		private String path;

		public FileMeasureControl(String nameConfigFilePath)
		{
			path = nameConfigFilePath;
			try
			{
				if (System.IO.File.Exists(nameConfigFilePath))
				{
					this.fileMeasureControlXml = FileMeasureControlXml.Deserialize(nameConfigFilePath);
				}
				else
				{
					this.fileMeasureControlXml = new FileMeasureControlXml();
				}
			}
			catch (Exception e)
			{
				LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
				this.fileMeasureControlXml = new FileMeasureControlXml();
			}
		}

		/// <summary>
		/// path is left null here, so a later Save passes null to Serialize and only logs whatever
		/// that throws.
		/// </summary>
		public FileMeasureControl()
		{
			this.fileMeasureControlXml = new FileMeasureControlXml();
		}

		public void Save()
		{
			try
			{
				FileMeasureControlXml.Serialize(path, fileMeasureControlXml);
			}
			catch (Exception e) { LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug); }
		}
	}
}
