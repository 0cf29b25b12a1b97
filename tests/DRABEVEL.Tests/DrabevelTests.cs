using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DRABEVEL;
using Xunit;

namespace DRABEVEL.Tests
{
    // Each test works in its own temp folder, deleted afterwards.
    public class DrabevelTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("drabevel_").FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void CsvExport_FieldsWithCommasQuotesAndLineBreaks_ReadBackAsWritten()
        {
            string path = Path.Combine(_dir, "export.csv");
            using (var writer = new CsvFileWriter(path))
            {
                writer.WriteRow(new CsvRow { "Name", "Angle" });
                writer.WriteRow_MultiLinesSupport(new CsvRow { "knee, left", "say \"hi\"", "line1\nline2", null });
            }
            Assert.Equal("Name,Angle\n\"knee, left\",\"say \"\"hi\"\"\",\"line1\nline2\",\n",
                File.ReadAllText(path).Replace("\r\n", "\n"));

            using (var reader = new CsvFileReader(path))
            {
                var row = new CsvRow();
                Assert.True(reader.ReadRow(row));
                Assert.Equal(new[] { "Name", "Angle" }, row);
                Assert.True(reader.ReadRow2(row));
                Assert.Equal(new[] { "knee, left", "say \"hi\"", "line1\nline2", "" }, row);
                Assert.False(reader.ReadRow(row));
            }
        }

        [Fact]
        public void TakeMeasureWindow_SavedWithTake_LoadsBack()
        {
            string path = Path.Combine(_dir, "FileMeasureControl.info");
            var saved = new FileMeasureControl(path);
            saved.FileMeasureControInfo.MeasureControl = "Measure_Knee";
            saved.FileMeasureControInfo.Special_name = "left";
            saved.Save();

            var loaded = new FileMeasureControl(path).FileMeasureControInfo;
            Assert.Equal("Measure_Knee", loaded.MeasureControl);
            Assert.Equal("left", loaded.Special_name);
        }

        // The player falls back to the menu lookup when MeasureControl is null; Special_name is
        // handed on as it is, so it must never be null.
        [Theory]
        [InlineData(null)]
        [InlineData("not xml")]
        public void TakeMeasureWindow_MissingOrCorruptFile_FallsBackToDefaults(string content)
        {
            string path = Path.Combine(_dir, "FileMeasureControl.info");
            if (content != null)
            {
                File.WriteAllText(path, content);
            }
            var info = new FileMeasureControl(path).FileMeasureControInfo;
            Assert.Null(info.MeasureControl);
            Assert.Equal("", info.Special_name);
            // A failed load leaves the file closed, so it can be opened alone at once.
            if (content != null)
            {
                File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void WalkSetting_ElementsMissingFromFile_KeepDefaults_MissingFileThrowsNotFound()
        {
            string path = Path.Combine(_dir, "WalkSetting.xml");
            File.WriteAllText(path, "<XmlWalkSettingContainer><OmitFrames>5</OmitFrames></XmlWalkSettingContainer>");
            var settings = XmlWalkSettingContainer.Deserialize(path);
            Assert.Equal(5, settings.OmitFrames);
            Assert.True(settings.StepFrameMark);
            Assert.False(settings.OmitFirstStep);

            // The reader takes exactly this exception to mean "no walk settings".
            Assert.Throws<FileNotFoundException>(() => XmlWalkSettingContainer.Deserialize(Path.Combine(_dir, "none.xml")));
        }

        // A line's angle from its (dy, dx): [-180, 180), or [0, 360) with the flag.
        [Theory]
        [InlineData(-1, 0, -90, 270)]
        [InlineData(0, -1, -180, 180)]
        [InlineData(0, 1, 0, 0)]
        public void LineAngle_FromDeltas_InHalfOpenRange(double dy, double dx, double deg, double deg360)
        {
            var angle = new HpgAngle(dy, dx);
            Assert.Equal(deg, angle.GetDeg(false), 9);
            Assert.Equal(deg360, angle.GetDeg(true), 9);
        }

        // Joint angles are shown in [-90, 270): whole turns are added or taken off.
        [Theory]
        [InlineData(370, 0, 10)]
        [InlineData(-100, -90, 260)]
        [InlineData(270, -90, -90)]
        public void Normalize_BringsAngleIntoTurnStartingAtMin(double angle, double min, double expected)
        {
            Assert.Equal(expected, HpgAngle.Normalize(angle, min));
        }

        // A take from another machine is read through the binder: what the take writers store
        // reads back, and any other type is refused before it is built.
        [Fact]
        public void RecordingFile_ReadsWhatTakesStore_RefusesOtherTypes()
        {
#pragma warning disable SYSLIB0011
            var stream = new MemoryStream();
            var writer = new BinaryFormatter();
            writer.Serialize(stream, (byte)3);
            writer.Serialize(stream, 0L);
            writer.Serialize(stream, new byte[] { 1, 2 });
            writer.Serialize(stream, new List<long> { 10, 20 });
            writer.Serialize(stream, new List<string> { "x" });
            stream.Position = 0;

            var reader = new BinaryFormatter { Binder = new DRABEVEL.Lib.RecordingFileBinder() };
            Assert.Equal((byte)3, reader.Deserialize(stream));
            Assert.Equal(0L, reader.Deserialize(stream));
            Assert.Equal(new byte[] { 1, 2 }, reader.Deserialize(stream));
            Assert.Equal(new List<long> { 10, 20 }, reader.Deserialize(stream));
            Assert.Throws<SerializationException>(() => reader.Deserialize(stream));
#pragma warning restore SYSLIB0011
        }
    }
}
