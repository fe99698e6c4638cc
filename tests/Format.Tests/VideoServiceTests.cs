/*
 * Runs the FactoryService ffmpeg helpers on real clips for probing, conversion, cutting,
 * thumbnails and joining. The clips come from one Clips fixture per test class, so all tests share
 * its temporary folder, which is deleted with the fixture, and clip names differ between tests.
 * Each test checks output paths, lengths within 0.3 seconds, and how far the progress callback
 * got.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FactoryModel.Model;
using FactoryService.Util;
using Xunit;

namespace FactoryTests
{
    public class VideoServiceTests : IClassFixture<Clips>
    {
        private readonly Clips clips;

        /// <summary>
        /// xUnit creates the Clips fixture once for the class and passes the same instance to every
        /// test.
        /// </summary>
        public VideoServiceTests(Clips clips)
        {
            this.clips = clips;
        }

        private static void AssertAbout(double seconds, TimeSpan duration)
        {
            // Allows 0.3 s either way: for example, a 3 s clip passes anywhere from 2.7 to 3.3 s,
            // because an encoded length can differ slightly from the seconds asked for.
            Assert.InRange(duration.TotalSeconds, seconds - 0.3, seconds + 0.3);
        }

        [Fact]
        public void ProbeGivesDurationSizeBitrateAndAudio()
        {
            var path = clips.Make("probe.mp4", 3, "320x240", true);
            VideoCmdHelper.GetVideoDuration(path, out TimeSpan duration, out string rate, out string bitrate);
            AssertAbout(3, duration);
            Assert.Equal("320x240", rate);
            Assert.True(double.Parse(bitrate) > 0);

            TimeSpan all = TimeSpan.Zero;
            string allRate = null, other = null, format = null, codeStyle = null, formatRate = null;
            Assert.True(VideoCmdHelper.GetVideoAllDuration(path, ref all, ref allRate, ref other, ref format, ref codeStyle, ref formatRate));
            // The full probe gives the size, the codec name and the frame rate as text, so a
            // testsrc clip made at 25 frames a second reads "25 fps".
            Assert.Equal(("320x240", "h264", "25 fps"), (allRate, codeStyle, formatRate));
            Assert.Contains("mp4", format);

            var silent = clips.Make("silent.mkv", 1, "160x120", false);
            // GetVideoAllDuration returns whether the file has audio: the clip made with a tone
            // gives true, and this one, made without, gives false.
            Assert.False(VideoCmdHelper.GetVideoAllDuration(silent, ref all, ref allRate, ref other, ref format, ref codeStyle, ref formatRate));
        }

        [Fact]
        public void FileThatIsNotMediaGivesZeroDuration()
        {
            var path = Path.Combine(clips.Folder, "notes.mp4");
            File.WriteAllText(path, "not a video");
            // A text file with an .mp4 name yields TimeSpan.Zero rather than an exception.
            Assert.Equal(TimeSpan.Zero, Clips.Duration(path));
        }

        [Theory]
        [InlineData("Webm")]
        [InlineData("gif")]
        public void ConvertWritesFileOfSameLengthAndReportsProgress(string target)
        {
            var model = new VideoFormatModel { VideoSource = clips.Make("convert-" + target + ".mp4", 2, "160x120", true), FormatEnum = target.GetFormatEnum() };
            var folder = Path.Combine(clips.Folder, "converted");
            var reached = TimeSpan.Zero;
            new CmdVideoFormatHelper(model, time => reached = time).RunVideoFormat(folder, out string output);
            // The output keeps the source's base name in the given folder and takes the
            // lower-cased target as its extension, so "Webm" gives convert-Webm.webm.
            Assert.Equal(Path.Combine(folder, "convert-" + target + "." + target.ToLowerInvariant()), output);
            AssertAbout(2, Clips.Duration(output));
            // The callback keeps the last time reported, so getting past 1 s of a 2 s clip shows
            // that progress came during the run.
            Assert.True(reached > TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void UnknownFormatNameGivesNone()
        {
            Assert.Equal(FormatEnum.None, "wmv".GetFormatEnum());
            // The lookup ignores case, so MKV maps to Mkv, and a name it does not list, such as
            // wmv, gives None rather than throwing.
            Assert.Equal(FormatEnum.Mkv, "MKV".GetFormatEnum());
        }

        [Fact]
        public void CutWritesTheRangeAndKeepsEarlierFiles()
        {
            var model = new VideoCutModel { MediaSource = clips.Make("long.mp4", 5, "160x120", true) };
            var folder = Path.Combine(clips.Folder, "cut");
            string first = "long_cut", second = "long_cut";
            new CmdVideoCutHelper(model, null).RunVideoCut(1, 3, folder, ref first);
            new CmdVideoCutHelper(model, null).RunVideoCut(1, 3, folder, ref second);
            Assert.Equal(Path.Combine(folder, "long_cut.mp4"), first);
            // Both cuts ask for long_cut. The second finds long_cut.mp4 already written and gets
            // long_cut(1).mp4, leaving the first file in place. The ref name comes back as a full
            // path with the source's extension.
            Assert.Equal(Path.Combine(folder, "long_cut(1).mp4"), second);
            // Cutting from second 1 to second 3 leaves about 2 seconds.
            AssertAbout(2, Clips.Duration(first));
        }

        [Fact]
        public void ThumbnailIsWrittenWhereExitClears()
        {
            WindowsThumbnailProvider.BitmapToBitmapImage(clips.Make("thumb.mp4", 1, "320x240", false), 256, 144, ThumbnailOptions.None, out string source);
            Assert.True(new FileInfo(source).Length > 0);
            // The thumbnail path comes back through source and lies in
            // ValueBase.FormatImageDirectory, outside the fixture's folder, so the test deletes
            // the file itself.
            Assert.Equal(ValueBase.FormatImageDirectory, Path.GetDirectoryName(source));
            File.Delete(source);
        }

        [Fact]
        public void JoinGivesOneFileAtChosenSizeWithAudio()
        {
            // Filled as the join list fills them: from the probe.
            var models = new List<JoinListModel>();
            // The inputs differ in size, frame rate and streams: a 320x240 clip with audio, a
            // 160x90 clip at 30 frames a second without audio, and an audio-only mp3.
            foreach (var path in new[] { clips.Make("a.mp4", 2, "320x240", true), clips.Make("b.mp4", 3, "160x90", false, 30), clips.Make("c.mp3", 2, null, true) })
            {
                TimeSpan time = TimeSpan.Zero;
                string size = null, bitrate = null, container = null, codec = null, fps = null;
                bool audio = VideoCmdHelper.GetVideoAllDuration(path, ref time, ref size, ref bitrate, ref container, ref codec, ref fps);
                models.Add(new JoinListModel { FileSource = path, HasAudio = audio, Duration = time, Rate = size, FormatRate = fps });
            }
            string output = "a_Join3";
            var reached = TimeSpan.Zero;
            new CmdVideoJoinHelper(models, time => reached = time).RunVideoJoin(320, 240, Path.Combine(clips.Folder, "join"), ref output);

            TimeSpan duration = TimeSpan.Zero;
            string rate = null, other = null, format = null, codeStyle = null, formatRate = null;
            Assert.True(VideoCmdHelper.GetVideoAllDuration(output, ref duration, ref rate, ref other, ref format, ref codeStyle, ref formatRate));
            // The lengths add up as 2 + 3 + 2 = 7 seconds, and the output takes the chosen 320x240
            // at 25 fps while still carrying audio.
            AssertAbout(7, duration);
            Assert.Equal(("320x240", "25 fps"), (rate, formatRate));
            // Progress past 6 of the 7 seconds shows that the callback followed the join almost to
            // its end.
            Assert.True(reached > TimeSpan.FromSeconds(6));
        }
    }
}
