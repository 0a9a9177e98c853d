/*
 * Checks the main window's settings, files, dialogs, clear buttons and layout. Each test starts
 * the window with chosen settings files and calls its menu and button handlers directly. Every
 * modal box a handler opens must be answered in order through Answer, and w.Boxes records each box
 * that opened, so box counts show which confirmations and errors appeared. Settings are read back
 * from the UTF-32 files the window writes into the settings folder, and controls are read through
 * their private fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ComSamp.Tests
{
    public class WindowTests
    {
        static string Ini(string name)
        {
            // The window writes its settings files in UTF-32.
            return File.ReadAllText(Path.Combine(WindowDriver.SettingFolder, name), Encoding.UTF32);
        }

        static string Text(WindowDriver w, string label)
        {
            return ((Control)w.Get(label)).Text;
        }

        static int PanelRows(WindowDriver w)
        {
            // Each line row holds six controls in panel1, so the control count divided by six
            // gives the number of rows.
            return ((Panel)w.Get("panel1")).Controls.Count / 6;
        }

        [Fact]
        public void FirstStartWritesTheDefaultSettingsAndReadsThemBack()
        {
            using (var w = new WindowDriver())
            {
                // With no settings files the window writes its defaults, such as 20 lines and baud
                // index 3, which is shown as 9600bps.
                Assert.Contains("LineSize=20", Ini("InitSetting.ini"));
                Assert.Contains("BaudRate=3", Ini("ComSetting.ini"));
                Assert.Equal(20, PanelRows(w));
                Assert.Equal("9600bps", Text(w, "BaudRateLabel"));
                Assert.Equal("B8N2", Text(w, "ComSetLabel"));
                // Protocol 0 is shown by its name in ProtocolStrTbl.
                Assert.Equal(((string[])w.Get("ProtocolStrTbl"))[0], Text(w, "ProtocolLabel"));
                // The default window style has a fixed-size border.
                Assert.Equal(FormBorderStyle.FixedSingle, w.Window.FormBorderStyle);
            }
        }

        [Fact]
        public void OutOfRangeSettingsAreReportedAndTheDefaultsKept()
        {
            // BaudRate 12 and LineSize 150 are out of range. Two error boxes are expected, and the
            // third argument answers them OK.
            using (var w = new WindowDriver("BaudRate=12\nParity=1\n", "LineSize=150\n", 2))
            {
                Assert.Equal(2, w.Boxes.Count);
                Assert.Equal(20, PanelRows(w));
                Assert.Equal("9600bps", Text(w, "BaudRateLabel"));
                // Parity=1 is in range and is applied, giving O in place of N, while the baud rate
                // and line count keep their defaults.
                Assert.Equal("B8O2", Text(w, "ComSetLabel"));
            }
        }

        [Fact]
        public void SaveAsSaveAndOpenBringBackAllLinesAndTicks()
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "lines" + Guid.NewGuid().ToString("N") + ".txt");
            using (var w = new WindowDriver())
            {
                w.Ui(() =>
                {
                    // All 99 lines are filled and every third row is ticked, so the saved file
                    // must carry the text and tick of each row.
                    for (int i = 0; i < 99; i++)
                    {
                        // The comma inside each text checks that it survives a save and open.
                        w.Get<TextBox>("SendData", i).Text = "line," + i;
                        w.Get<CheckBox>("SendSw", i).Checked = i % 3 == 0;
                    }
                });
                w.AnswerFile(path).Press("MenuSaveAsFile_Click");
                // Save As keeps the chosen path, so a later Save writes there without opening a
                // box.
                Assert.Equal(path, w.Get("SettingFileName"));
                w.Ui(() => w.Get<TextBox>("SendData", 98).Text = "changed");
                // No box opens, because Save reuses SettingFileName.
                w.Press("MenuSaveFile_Click");
                w.Answer("OK").Press("SendClear_Click");
                Assert.Equal("", w.Get<TextBox>("SendData", 0).Text);
                // Opening brings back the 98 unchanged lines and the changed one, which shows that
                // Save wrote the later edit.
                w.AnswerFile(path).Press("MenuOpenFile_Click");
                for (int i = 0; i < 98; i++)
                {
                    Assert.Equal("line," + i, w.Get<TextBox>("SendData", i).Text);
                    Assert.Equal(i % 3 == 0, w.Get<CheckBox>("SendSw", i).Checked);
                }
                Assert.Equal("changed", w.Get<TextBox>("SendData", 98).Text);
                // Three boxes so far: the Save As file box, the clear confirmation and the Open
                // file box.
                Assert.Equal(3, w.Boxes.Count);
                // A file that can no longer be written is reported on Save.
                File.Delete(path);
                Directory.CreateDirectory(path);
                w.Answer("OK").Press("MenuSaveFile_Click");
                // A directory at the path makes the write fail, which adds one error box.
                Assert.Equal(4, w.Boxes.Count);
            }
        }

        [Fact]
        public void ADroppedFileOpensAndALineNumberOutOfRangeIsReported()
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "drop" + Guid.NewGuid().ToString("N") + ".txt");
            // Lines starting with ; are skipped. Line numbers start at 1, so 01 is row 0 and 99 is
            // row 98, while 100 lies past the 99 rows.
            File.WriteAllText(path, ";comment\nSendData,01,abc,1\nSendData,100,x,1\nSendData,99,zz,0\n", Encoding.UTF32);
            using (var w = new WindowDriver())
            {
                var data = new DataObject(DataFormats.FileDrop, new[] { path });
                w.Answer("OK").Call("MainWindow_DragDrop", w.Window, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                Assert.Single(w.Boxes);
                Assert.Equal("abc", w.Get<TextBox>("SendData", 0).Text);
                Assert.True(w.Get<CheckBox>("SendSw", 0).Checked);
                Assert.Equal("zz", w.Get<TextBox>("SendData", 98).Text);
                Assert.False(w.Get<CheckBox>("SendSw", 98).Checked);
            }
        }

        [Fact]
        public void ComSettingAppliesAndSavesConfirmedValuesOnly()
        {
            // Starting the port first makes it exist when the dialog lists the ports.
            string port = WindowDriver.Port(1);
            using (var w = new WindowDriver("ComPort=---\n"))
            {
                // The first attempt sets protocol 2 and presses OK in the dialog, then Cancel in
                // the confirmation, so nothing is applied or saved.
                w.Answer(form =>
                {
                    var dialog = (ComSetting)form;
                    dialog.Protocol.SelectedIndex = 2;
                    WindowDriver.Click(form, "OK");
                }).Answer("Cancel").Press("MenuComSetting_Click");
                Assert.Equal(((string[])w.Get("ProtocolStrTbl"))[0], Text(w, "ProtocolLabel"));
                // The file still holds exactly the line the test wrote, so it was not rewritten.
                Assert.Equal("ComPort=---\n", Ini("ComSetting.ini"));

                w.Answer(form =>
                {
                    var dialog = (ComSetting)form;
                    dialog.Port.SelectedItem = port;
                    dialog.Protocol.SelectedIndex = 1;
                    // Baud index 8 is shown as 115200bps, and parity index 1 as O.
                    dialog.BaudRate.SelectedIndex = 8;
                    dialog.Parity.SelectedIndex = 1;
                    WindowDriver.Click(form, "OK");
                }).Answer("OK").Press("MenuComSetting_Click");
                var serial = (SerialPort)w.Get("serialPort1");
                // Confirming reopens the serial port with the chosen name and speed.
                Assert.True(serial.IsOpen);
                Assert.Equal(port, serial.PortName);
                Assert.Equal(115200, serial.BaudRate);
                Assert.Equal(port, Text(w, "ComLabel"));
                Assert.Equal("Modbus(RTU)", Text(w, "ProtocolLabel"));
                Assert.Equal("115200bps", Text(w, "BaudRateLabel"));
                Assert.Equal("8O2", Text(w, "ComSetLabel"));
                // Protocol 1 shows CRC as its check.
                Assert.Equal("CRC", Text(w, "BccLabel"));
                string ini = Ini("ComSetting.ini");
                Assert.Contains("ComPort=" + port + "\n", ini);
                Assert.Contains("Protocol=1\n", ini);
                Assert.Contains("BaudRate=8\n", ini);
            }
        }

        [Fact]
        public void InitSettingAppliesAndSavesConfirmedValuesOnly()
        {
            using (var w = new WindowDriver())
            {
                // OK in the dialog followed by Cancel in the confirmation leaves the settings as
                // they were.
                w.Answer(form => WindowDriver.Click(form, "OK")).Answer("Cancel").Press("MenuInitSetting_Click");
                w.Answer(form =>
                {
                    var dialog = (InitSetting)form;
                    dialog.LineSize.Value = 5;
                    dialog.WindowStyle.SelectedIndex = 1;
                    dialog.LogingSize.Value = 1000;
                    WindowDriver.Click(form, "OK");
                }).Answer("OK").Press("MenuInitSetting_Click");
                // LineSize 5 rebuilds the panel with five rows of six controls each.
                Assert.Equal(5, PanelRows(w));
                // WindowStyle 1 gives a sizable border.
                Assert.Equal(FormBorderStyle.Sizable, w.Window.FormBorderStyle);
                string ini = Ini("InitSetting.ini");
                Assert.Contains("LineSize=5\n", ini);
                Assert.Contains("WindowStyle=1\n", ini);
                Assert.Contains("LogingSize=1000\n", ini);
            }
        }

        [Fact]
        public void CloseAsksThenEndsTheProgram()
        {
            using (var w = new WindowDriver())
            {
                // Close asks first, and Cancel keeps the window open.
                w.Answer("Cancel").Press("MenuClose_Click");
                Assert.True(w.Window.Visible);
                w.Answer("OK").Press("MenuClose_Click");
                Assert.False(w.Window.Visible);
                // Closing the window also closes the serial port.
                Assert.False(((System.IO.Ports.SerialPort)w.Get("serialPort1")).IsOpen);
            }
        }

        [Fact]
        public void ClearButtonsAskFirst()
        {
            using (var w = new WindowDriver())
            {
                w.Lines("(01r001)");
                w.Ui(() =>
                {
                    w.Get<TextBox>("ReceiveData", 0).Text = "reply";
                    w.Get<Label>("SendLamp", 0).BackColor = Color.Red;
                });
                // Cancel on either clear leaves both columns as they were.
                w.Answer("Cancel").Press("SendClear_Click");
                w.Answer("Cancel").Press("ReceiveClear_Click");
                Assert.Equal("(01r001)", w.Get<TextBox>("SendData", 0).Text);
                Assert.Equal("reply", w.Received(0));
                w.Answer("OK").Press("SendClear_Click");
                Assert.Equal("", w.Get<TextBox>("SendData", 0).Text);
                // Clearing the send lines also unticks them but keeps the replies.
                Assert.False(w.Get<CheckBox>("SendSw", 0).Checked);
                Assert.Equal("reply", w.Received(0));
                w.Answer("OK").Press("ReceiveClear_Click");
                Assert.Equal("", w.Received(0));
                // Clearing the replies also turns the lamp from red back to lime.
                Assert.Equal(Color.Lime, w.Get<Label>("SendLamp", 0).BackColor);
            }
        }

        [Fact]
        public void VersionBoxShowsItsImageAndOkClosesIt()
        {
            using (var w = new WindowDriver())
            {
                Image image = null;
                w.Answer(form =>
                {
                    // The image is read inside the answer, while the box is still open.
                    image = ((PictureBox)WindowDriver.Field(form, "pictureBox1")).Image;
                    Assert.Equal("ComSamp3 Ver.01.02", ((VersionWindow)form).VersionNumber.Text);
                    WindowDriver.Click(form, "OK");
                }).Press("MenuVersion_Click");
                // Only the version box opens.
                Assert.Equal(new[] { "VersionWindow" }, w.Boxes);
                Assert.NotNull(image);
            }
        }

        [Fact]
        public void ASizableWindowLaysItsColumnsOutAgainWhenResized()
        {
            using (var w = new WindowDriver(null, "WindowStyle=1\n"))
            {
                w.Pump(200);
                // Widening the sizable window by 200 pixels makes it lay out its columns again.
                w.Ui(() => w.Window.Width = w.Window.Width + 200);
                w.Pump(200);
                int width = ((Panel)w.Get("panel1")).Width;
                // The send and receive boxes share the panel width less 136 pixels: (670 - 136) /
                // 2 = 267.
                int chx = (width - 136) / 2;
                Assert.Equal(670, width);
                Assert.Equal(chx, w.Get<TextBox>("SendData", 50).Width);
                // The receive box starts 45 pixels past the send box's width, at 312.
                Assert.Equal(chx + 45, w.Get<TextBox>("ReceiveData", 50).Left);
                // The lamp sits after both boxes and gaps of 45, 7 and 48 pixels, at 267 + 267 +
                // 100 = 634.
                Assert.Equal(chx + chx + 45 + 7 + 48, w.Get<Label>("SendLamp", 50).Left);
            }
        }
    }
}
