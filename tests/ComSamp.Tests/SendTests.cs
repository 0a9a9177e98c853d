/*
 * Exercises sending in each protocol against a device script served on a pseudo-terminal. Each
 * test writes the port, protocol and timeout into the settings, fills the send lines, and presses
 * a handler. It then waits for the window to return to WaitMode before checking replies, checksum
 * labels and lamps. Row 0 usually writes a value and row 1 reads it back, so the second reply
 * shows the write arrived. Mode changes, timeouts, a missing port and the checksum helpers are
 * also tested, through the window's own private methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace ComSamp.Tests
{
    public class SendTests
    {
        static WindowDriver Start(int protocol, string more = "")
        {
            // WindowDriver.Port gives a port whose device answers in the given protocol, and
            // TimeOutTime 500 bounds the wait for each reply.
            return new WindowDriver("ComPort=" + WindowDriver.Port(protocol) + "\nProtocol=" + protocol + "\nTimeOutTime=500\n" + more);
        }

        static void SendPass(WindowDriver w)
        {
            w.Press("SendButton_Click");
            // A single pass ends in WaitMode once the last ticked line is done.
            w.Until(() => w.Mode == "WaitMode");
        }

        [Fact]
        public void Protocol0PassWritesThenReadsTheValueBackWithItsBcc()
        {
            using (var w = Start(0))
            {
                w.Lines("(01w005777)", "(01r005)");
                SendPass(w);
                // The expected reply is the sent frame with w replaced by a.
                Assert.Equal("(01a005777)", w.Received(0));
                Assert.Equal("(01a005777)", w.Received(1));
                // The label holds the received frame's checksum in hex.
                Assert.Equal("63", w.Get<Label>("BccData", 1).Text);
                // Lime marks a line that got its reply.
                Assert.Equal(Color.Lime, w.Get<Label>("SendLamp", 1).BackColor);
                // The access time display is filled once a pass has run.
                Assert.NotEqual("", ((Label)w.Get("AccessTimerDsp")).Text);
            }
        }

        [Fact]
        public void Protocol0WithoutBccSendsAndReadsPlainFrames()
        {
            using (var w = Start(0, "BccCheck=0\n"))
            {
                w.Lines("(01w006abc)");
                SendPass(w);
                Assert.Equal("(01a006abc)", w.Received(0));
                // With BccCheck=0 no checksum is shown.
                Assert.Equal("", w.Get<Label>("BccData", 0).Text);
            }
        }

        [Fact]
        public void ModbusRtuPassWritesThenReadsARegister()
        {
            using (var w = Start(1))
            {
                // Spaces in the hex are ignored, and the reply is shown as hex without spaces.
                w.Lines("01 06 00 07 12 34", "010300070001");
                SendPass(w);
                Assert.Equal("010600071234", w.Received(0));
                Assert.Equal("0103021234", w.Received(1));
                // For RTU the label holds the reply's CRC as four hex digits.
                Assert.Equal("B533", w.Get<Label>("BccData", 1).Text);
            }
        }

        [Fact]
        public void ModbusAsciiPassWritesThenReadsRegisters()
        {
            using (var w = Start(2))
            {
                // Lower-case hex is accepted, and replies are shown in upper case, as 0A.
                w.Lines("01 10 00 08 00 02 04 00 0a 01 02", "0103 0008 0002");
                SendPass(w);
                Assert.Equal("011000080002", w.Received(0));
                Assert.Equal("010304000A0102", w.Received(1));
                // For the ASCII form the label holds a one-byte LRC as two hex digits.
                Assert.Equal("EB", w.Get<Label>("BccData", 1).Text);
            }
        }

        [Fact]
        public void ModbusExceptionRepliesAreShown()
        {
            using (var w = Start(1))
            {
                w.Lines("01 07", "01 03 00 63 00 02");
                SendPass(w);
                // An exception reply carries the function code with its top bit set, so 07 becomes
                // 87, followed by the exception code.
                Assert.Equal("018701", w.Received(0));
                Assert.Equal("018302", w.Received(1));
                // An exception reply still counts as a reply, so the lamp is lime, not red.
                Assert.Equal(Color.Lime, w.Get<Label>("SendLamp", 1).BackColor);
            }
        }

        [Fact]
        public void EnterInASendBoxSendsThatLineOnly()
        {
            using (var w = Start(0))
            {
                w.Lines("(01w007x)", "(01r007)");
                // Return in row 1's box sends that row alone.
                w.Call("SendData_KeyDown", w.Get<TextBox>("SendData", 1), new KeyEventArgs(Keys.Return));
                w.Until(() => w.Mode == "WaitMode");
                // Row 0 stays empty even though it is ticked.
                Assert.Equal("", w.Received(0));
                Assert.StartsWith("(01a007", w.Received(1));
            }
        }

        [Fact]
        public void RepeatRunsPassesUntilStopIsConfirmed()
        {
            using (var w = Start(0, "IntervalTime=100\n"))
            {
                w.Lines("(01r001)");
                w.Press("RepeatButton_Click");
                // The test waits for a reply, clears it, and waits for another, which shows that
                // passes repeat.
                w.Until(() => w.Received(0) != "");
                w.Ui(() => w.Get<TextBox>("ReceiveData", 0).Text = "");
                w.Until(() => w.Received(0) != "");
                Assert.Equal("RepeatMode", w.Mode);
                // Pressing Repeat again asks before stopping, and Cancel keeps the passes going.
                w.Answer("Cancel").Press("RepeatButton_Click");
                Assert.Equal("RepeatMode", w.Mode);
                w.Answer("OK").Press("RepeatButton_Click");
                Assert.Equal("WaitMode", w.Mode);
                // This lets a pass in flight finish, then clears the box and checks that no new
                // pass writes a reply.
                w.Pump(300);
                w.Ui(() => w.Get<TextBox>("ReceiveData", 0).Text = "");
                w.Pump(400);
                Assert.Equal("", w.Received(0));
            }
        }

        [Fact]
        public void AStationThatDoesNotAnswerTimesOut()
        {
            using (var w = Start(0, "TimeOutTime=200\n"))
            {
                // Station 02 gets no answer, so row 0 times out after 200 ms and the pass moves on
                // to row 1.
                w.Lines("(02r001)", "(01r001)");
                SendPass(w);
                Assert.Equal("", w.Received(0));
                // Red marks the line that timed out.
                Assert.Equal(Color.Red, w.Get<Label>("SendLamp", 0).BackColor);
                Assert.Equal(Color.Lime, w.Get<Label>("SendLamp", 1).BackColor);
            }
        }

        [Fact]
        public void StopDuringAPassReturnsToWaitAndSendsNoMore()
        {
            using (var w = Start(0, "TimeOutTime=400\n"))
            {
                // The 400 ms timeout on the unanswered first line keeps the pass busy long enough
                // for it to be stopped.
                w.Lines("(02r001)", "(01r001)");
                w.Press("SendButton_Click");
                Assert.Equal("OneLoopMode", w.Mode);
                // A second Send while in OneLoopMode stops the pass.
                w.Press("SendButton_Click");
                Assert.Equal("WaitMode", w.Mode);
                // Send again while the first line still waits for its reply: nothing starts.
                w.Press("SendButton_Click");
                Assert.Equal("WaitMode", w.Mode);
                // This waits longer than the timeout, so row 1 would have been sent by now if the
                // pass had gone on.
                w.Pump(800);
                Assert.Equal("", w.Received(1));
            }
        }

        [Fact]
        public void SendWithNoPortOpenShowsTheErrorAndWaits()
        {
            // ComPort=--- names no port, so sending fails.
            using (var w = new WindowDriver("ComPort=---\n"))
            {
                w.Lines("(01r001)");
                // This OK answers the error box that the failed send opens.
                w.Answer("OK");
                w.Press("SendButton_Click");
                // Exactly one box opens: the error.
                w.Until(() => w.Boxes.Count == 1);
                Assert.Equal("WaitMode", w.Mode);
                Assert.NotEqual("", (string)w.Get("ErrorMessage"));
            }
        }

        [Fact]
        public void ChecksumsMatchKnownFrames()
        {
            using (var w = new WindowDriver())
            {
                byte[] buff = new byte[16];
                // HexToBin fills the buffer from spaced or unspaced hex and returns the byte
                // count.
                int n = (int)w.Call("HexToBin", "01 03 00 00 00 0a", buff);
                Assert.Equal(6, n);
                Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 10 }, new ArraySegment<byte>(buff, 0, n));
                // Crc16Calc, LrcCalc and BccCalc are checked against fixed frames with known
                // results.
                Assert.Equal((ushort)0xCDC5, (ushort)w.Call("Crc16Calc", buff, n));
                n = (int)w.Call("HexToBin", "010300000001", buff);
                Assert.Equal((byte)0xFB, (byte)w.Call("LrcCalc", buff, n));
                byte[] text = System.Text.Encoding.ASCII.GetBytes("(01r001)");
                Assert.Equal((byte)0x43, (byte)w.Call("BccCalc", text, text.Length));
            }
        }
    }
}
