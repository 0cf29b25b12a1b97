/*
 * Wraps NAudio for two separate jobs: recording the selected input device to a WAV file, and
 * playing a WAV file back with pause, seek, repeat and position queries. Microphone selection and
 * the capture format are static and shared by every instance. Each instance owns its own recorder,
 * file writer, reader and output device. Recording runs Record_Start, then a DataAvailable
 * callback per captured block that appends to the file, then Record_Stop, whose stop event
 * disposes the device and closes the writer. Playback starts with Play_Start, because the seek,
 * time and buffer methods work on the reader it creates, and Play_Stop releases both playback
 * objects.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;

namespace DRABEVEL
{
    public class Audio
    {
        // Mic infor
        private static int selectedMic = -1;
        /// <summary>
        /// Capture format used by Record_Start: 8000 samples per second on one channel.
        /// </summary>
        private static int sampleRate = 8000;
        private static int channels = 1;

        public static int SampleRate { get => sampleRate; }

        /// <summary>
        /// Accepts -1 up to one less than the current device count and silently ignores any other
        /// value, so the previous choice stays; with two devices, setting 2 changes nothing.
        /// </summary>
        public static int SelectedMic
        {
            get => selectedMic;
            set
            {
                if ((value >= -1) && (value < WaveIn.DeviceCount))
                {
                    selectedMic = value;
                }
            }
        }

        /// <summary>
        /// Builds one label per input device in device-number order, so list index i matches
        /// SelectedMic value i; a device named Mic with 2 channels gives "Mic, 2channels". Resets
        /// the selection to -1 when no devices exist, and on an exception returns the labels read
        /// so far.
        /// </summary>
        public static List<string> GetListOfMic()
        {
            List<string> audio_devices = new List<string>();
            try
            {
                int waveInDevices = WaveIn.DeviceCount;
                if (WaveIn.DeviceCount == 0)
                {
                    SelectedMic = -1;
                }

                for (int waveInDevice = 0; waveInDevice < waveInDevices; waveInDevice++)
                {
                    WaveInCapabilities deviceInfo = WaveIn.GetCapabilities(waveInDevice);
                    audio_devices.Add(deviceInfo.ProductName + ", " + deviceInfo.Channels + "channels");
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
            return audio_devices;
        }

        /// <summary>
        /// Recording state owned by one instance: the capture device, the WAV writer it feeds, and
        /// a copy of the most recent captured block.
        /// </summary>
        private WaveIn waveIn;
        private WaveFileWriter writer;
        private byte[] lastRecordedBuffer;

        public void Record_Start(string path_SaveFile)
        {
            // With no input device the call returns at once and no file is created.
            if (WaveIn.DeviceCount == 0)
            {
                return;
            }

            try
            {
                waveIn = new WaveIn();
                waveIn.DeviceNumber = SelectedMic;
                waveIn.DataAvailable += WaveIn_DataAvailable;
                waveIn.WaveFormat = new WaveFormat(sampleRate, channels);
                waveIn.StartRecording();
                // The writer takes the device's format, so the file header matches the captured
                // bytes.
                writer = new WaveFileWriter(path_SaveFile, waveIn.WaveFormat);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Runs for each captured block: keeps a fresh copy of the whole event buffer for
        /// GetRecordedBuffer and appends only the first BytesRecorded bytes to the file. Because
        /// each call allocates a new array, a buffer already handed out is never overwritten later.
        /// </summary>
        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                lastRecordedBuffer = new byte[e.Buffer.Length];
                e.Buffer.CopyTo(lastRecordedBuffer, 0);
                writer.Write(e.Buffer, 0, e.BytesRecorded);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Stopping is asynchronous: the handler is attached here so the device is disposed and the
        /// file closed only once the stop event fires. The buffer copy is cleared at once, so
        /// GetRecordedBuffer returns null after this call.
        /// </summary>
        public void Record_Stop()
        {
            try
            {
                if (waveIn != null)
                {
                    waveIn.RecordingStopped += WaveIn_RecordingStopped;
                    waveIn.StopRecording();
                }
                lastRecordedBuffer = null;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Last step of recording; closing the writer finishes the WAV file on disk.
        /// </summary>
        private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            try
            {
                if (waveIn != null) waveIn.Dispose();
                if (writer != null) writer.Close();
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Returns the copy made by the latest DataAvailable call, or null before the first block
        /// and after Record_Stop.
        /// </summary>
        public byte[] GetRecordedBuffer()
        {
            try
            {
                return lastRecordedBuffer;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }

        }




        /// <summary>
        /// Raised by the playback-stopped handler every time output stops, whether or not repeat
        /// mode is on.
        /// </summary>
        public delegate void SendPlayFinished();
        public event SendPlayFinished Event_PlayFinished;


        private WaveFileReader reader;
        private WaveOut waveOut;
        /// <summary>
        /// When true, the playback-stopped handler rewinds the reader to zero instead of pausing
        /// the output.
        /// </summary>
        public bool Modo_Repeat = false;

        /// <summary>
        /// Opens the file, binds it to a new output device, and then either plays it or stays
        /// paused at position zero. Returns the file's total duration, or zero when the file does
        /// not exist or opening throws.
        /// </summary>
        public TimeSpan Play_Start(string path_File, bool pause = false)
        {
            try
            {

                if (System.IO.File.Exists(path_File))
                {
                    reader = new WaveFileReader(path_File);
                    waveOut = new WaveOut();

                    waveOut.Init(reader);
                    waveOut.PlaybackStopped += WaveOut_PlaybackStopped;

                    if (pause)
                    {
                        waveOut.Pause();
                        reader.CurrentTime = new TimeSpan(0);
                    }
                    else
                    {
                        waveOut.Play();
                    }

                    return reader.TotalTime;
                }
                else
                {
                    return new TimeSpan(0);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return new TimeSpan(0);
            }
        }


        /// <summary>
        /// Reads the next 1600 bytes without moving playback: it saves the position, lets the read
        /// advance it, then seeks back. Returns null when 1600 or fewer bytes remain; with length
        /// 10000 and position 8400, 8400 + 1600 is not below 10000, so the result is null. Also
        /// returns null, after logging, when no file is open.
        /// </summary>
        public byte[] GetCurrentPlayBuffer()
        {
            try
            {
                byte[] buffData = new byte[1600];
                long currPositionCache = reader.Position;

                if ((reader.Position + 1600) < reader.Length)
                {

                    reader.Read(buffData, 0, 1600);
                    reader.Seek(currPositionCache, System.IO.SeekOrigin.Begin);
                }
                else
                {
                    buffData = null;
                }
                return buffData;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                return null;
            }





        }

        /// <summary>
        /// Current playback position, or zero when no reader is open, such as after Play_Stop.
        /// </summary>
        public TimeSpan GetCurrentTime()
        {
            if (reader != null)
            {
                return reader.CurrentTime;
            }
            else
            {
                return new TimeSpan(0);
            }
        }

        /// <summary>
        /// Does nothing before Play_Start or after Play_Stop, because waveOut is null then.
        /// </summary>
        public void Play_Pause(bool pause)
        {
            try
            {
                if (waveOut != null)
                {
                    if (pause)
                    {
                        waveOut.Pause();
                    }
                    else
                    {
                        waveOut.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Seeks by setting the reader's time, and the output goes on reading from the new
        /// position.
        /// </summary>
        public void Play_GoTo(TimeSpan time)
        {
            try
            {
                if (reader != null)
                {
                    reader.CurrentTime = time;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Uses two separate try blocks, so a failure while rewinding or pausing still lets
        /// Event_PlayFinished be raised, and an exception thrown by a subscriber is logged here.
        /// </summary>
        private void WaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            try
            {
                if (Modo_Repeat)
                {
                    reader.CurrentTime = new TimeSpan(0);
                }
                else
                {
                    waveOut.Pause();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }

            try
            {
                if (Event_PlayFinished != null)
                {
                    Event_PlayFinished();
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Order matters: the output is stopped and disposed before the reader it pulls from is
        /// closed.
        /// </summary>
        public void Play_Stop()
        {
            try
            {
                waveOut.Stop();
                CloseWaveOut();
                CloseInStream();
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }


        }

        /// <summary>
        /// Setting reader to null makes GetCurrentTime return zero and Play_GoTo do nothing until
        /// the next Play_Start.
        /// </summary>
        private void CloseInStream()
        {
            try
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }

            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }



        }

        private void CloseWaveOut()
        {
            try
            {
                if (waveOut != null)
                {
                    waveOut.Dispose();
                    waveOut = null;
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }

        }


    }
}
