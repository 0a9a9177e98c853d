/*
 * Checks CSV logging from start to finish. Each test starts the window with settings files, fills
 * the send lines, answers the file box with a log path and starts logging. It then waits on the
 * window's counters, stops, and reads the files back as UTF-32. StartLogging and Stop hold the
 * mode checks that every test relies on. Stop must come before the files are read, because rows
 * keep being written while logging runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ComSamp.Tests
{
    public class LoggingTests
    {
        static string Folder()
        {
            // Each call makes a fresh folder under HOME, so files from an earlier run never mix
            // into the file counts.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "logs" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static WindowDriver StartLogging(string log, int logingSize)
        {
            // IntervalTime=100 gives a pass every 100 ms. LogingSize sets how many rows a file
            // gets before a new file is started.
            var w = new WindowDriver("ComPort=" + WindowDriver.Port(0) + "\nIntervalTime=100\n", "LogingSize=" + logingSize + "\n");
            w.Lines("(01w002456)", "(01r002)");
            w.AnswerFile(log).Press("StartStop_Click");
            Assert.Equal("LogingMode", w.Mode);
            return w;
        }

        static void Stop(WindowDriver w)
        {
            w.Answer("OK").Press("StartStop_Click");
            Assert.Equal("WaitMode", w.Mode);
        }

        [Fact]
        public void StartWritesTheHeaderAndARowPerPassAndANewFileEveryLogingSizeRows()
        {
            string dir = Folder();
            using (var w = StartLogging(Path.Combine(dir, "log.csv"), 2))
            {
                // LogingFileNumber 1 with LogingSizeNow 1 means the first file is full with its
                // two rows and the second file has its first row.
                w.Until(() => (int)w.Get("LogingFileNumber") == 1 && (int)w.Get("LogingSizeNow") == 1);
                Stop(w);
                string[] first = File.ReadAllLines(Path.Combine(dir, "log.csv"), Encoding.UTF32);
                // Two rows follow three header lines: the second header line names the channels
                // and the third names the columns.
                Assert.Equal(5, first.Length);
                Assert.StartsWith(",,,ch01,ch02,", first[1]);
                Assert.StartsWith("data,time,hour(sec),(01w002456),(01r002),", first[2]);
                foreach (string row in new[] { first[3], first[4] })
                {
                    string[] fields = row.Split(',');
                    Assert.Equal("456", fields[3]);
                    Assert.Equal("456", fields[4]);
                    // The third line is unticked, so its field is empty.
                    Assert.Equal("", fields[5]);
                    // A row has three leading columns, one column for each of the 20 default send
                    // lines, and one more field.
                    Assert.Equal(3 + 20 + 1, fields.Length);
                }
                // The next file takes a counter before the extension, so log.csv is followed by
                // log.1.csv.
                string next = Path.Combine(dir, "log.1.csv");
                string[] second = File.ReadAllLines(next, Encoding.UTF32);
                Assert.StartsWith(",,,ch01,", second[1]);
                Assert.Equal("456", second[3].Split(',')[3]);
                // Stop closed the file: nothing more is written to it.
                long length = new FileInfo(next).Length;
                w.Pump(300);
                Assert.Equal(length, new FileInfo(next).Length);
            }
        }

        [Fact]
        public void LogingSizeZeroKeepsEveryRowInOneFile()
        {
            string dir = Folder();
            using (var w = StartLogging(Path.Combine(dir, "log.csv"), 0))
            {
                // With LogingSize 0 no new file is ever started, so all three rows land in
                // log.csv.
                w.Until(() => (int)w.Get("LogingSizeNow") == 3);
                Stop(w);
                Assert.Equal(new[] { "log.csv" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
                // The check is at least six lines, because rows can still arrive between the
                // counter reaching 3 and Stop.
                Assert.True(File.ReadAllLines(Path.Combine(dir, "log.csv"), Encoding.UTF32).Length >= 6);
            }
        }

        [Fact]
        public void RowsKeepTheLogNameTheMillisecondsAndAValueAfterABracketInTheChannel()
        {
            // The folder name holds a dot, so the path has a dot before the file's own extension.
            string dir = Path.Combine(Folder(), "v1.2");
            Directory.CreateDirectory(dir);
            using (var w = new WindowDriver("ComPort=" + WindowDriver.Port(0) + "\nIntervalTime=1005\n"))
            {
                // Both lines put a closing bracket inside the frame, and the expected rows still
                // show the value abc for both channels.
                w.Lines("(01w0)2abc)", "(01r0)2)");
                w.AnswerFile(Path.Combine(dir, "log.csv")).Press("StartStop_Click");
                w.Until(() => (int)w.Get("LogingSizeNow") == 2);
                Stop(w);
                string[] rows = File.ReadAllLines(Path.Combine(dir, "log.csv"), Encoding.UTF32);
                Assert.Equal(5, rows.Length);
                // Skip(2) starts at the hour(sec) column, where the first row is at 0.000 seconds.
                Assert.Equal(new[] { "0.000", "abc", "abc" }, rows[3].Split(',').Skip(2).Take(3));
                // With IntervalTime 1005, the second row's seconds keep their milliseconds, for
                // example 1.005, so the fraction begins with 0.
                Assert.Matches(@"^[0-9]+\.0[0-9][0-9]$", rows[4].Split(',')[2]);
            }
        }
    }
}
