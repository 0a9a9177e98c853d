/*
 * Builds a fixed-size dialog that shows serial port settings (port, data bits, parity, stop bits,
 * speed) beside software settings (protocol, Bcc and three millisecond times), and reports through
 * SaveRequest whether the user confirmed them. The input controls are public, and nothing here
 * fills the lists or reads the values. The caller loads the choices and current values after
 * construction, shows the form, and reads the controls back only when SaveRequest is true. The
 * constructor lays out every control in WindowSetup, and Dispose releases the component container
 * before the base form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ComSamp
{
	public class ComSetting : Form
	{
		/// <summary>
		/// Released by DisposeComponents, which skips it while it is null.
		/// </summary>
		private IContainer components;

		private GroupBox HostGroup;

		private Label ComPortLabel;

		private Label SpeedLabel;

		private Label DataBitsLabel;

		private Label ParityLabel;

		private Label StopBitsLabel;

		/// <summary>
		/// The five serial port lists are public so the caller can add choices and read the
		/// selection. With the DropDownList style set in WindowSetup the user can only pick an item
		/// the caller added, so an empty list leaves SelectedIndex at -1.
		/// </summary>
		public ComboBox BaudRate;

		public ComboBox Port;

		public ComboBox DataBits;

		public ComboBox StopBits;

		public ComboBox Parity;

		private Button OkButton;

		private GroupBox SoftwareGroup;

		private Label ProtocolLabel;

		private Label BccLabel;

		private Label TimeOutLabel1;

		private Label IntervalTimeLabel1;

		private Label DelayTimeLabel1;

		/// <summary>
		/// Protocol and Bcc behave like the serial lists, and the three NumericUpDown fields below
		/// hold times that the labels beside them mark as msec.
		/// </summary>
		public ComboBox Protocol;

		public ComboBox Bcc;

		public NumericUpDown TimeOutTime;

		public NumericUpDown IntervalTime;

		public NumericUpDown DelayTime;

		private Label TimeOutLabel2;

		private Label IntervalTimeLabel2;

		private Label DelayTimeLabel2;

		/// <summary>
		/// Becomes true only when the user clicks OK and then confirms the question box; nothing in
		/// this class resets it to false, so a caller reusing one instance still sees an earlier
		/// true.
		/// </summary>
		public bool SaveRequest;

		public ComSetting()
		{
			// Tracks whether WindowSetup finished; if it throws, the finally disposes the base
			// form, and the exception still reaches the caller because nothing catches it.
			var setupCompleted = false;
			try
			{
				WindowSetup();
				setupCompleted = true;
			}
			finally
			{
				if (!setupCompleted)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		protected void InitializeComponent()
		{
		}

		/// <summary>
		/// Creates every control first, then sets each one's properties, then adds the two groups
		/// and the button to the form. The BeginInit/EndInit pair on the NumericUpDown boxes defers
		/// their value checks until all properties are set. Labels sit at x=13 and inputs at x=86
		/// on rows 26 pixels apart, with labels at y=22, 48, 74, 100, 126 and each input 4 pixels
		/// higher (18, 44, 70, 96, 122), so every label lines up with its input.
		/// </summary>
		private void WindowSetup()	//画面を作成
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ComSetting));
			HostGroup = new GroupBox();
			ComPortLabel = new Label();
			DataBitsLabel = new Label();
			ParityLabel = new Label();
			StopBitsLabel = new Label();
			SpeedLabel = new Label();
			Port = new ComboBox();
			DataBits = new ComboBox();
			Parity = new ComboBox();
			StopBits = new ComboBox();
			BaudRate = new ComboBox();
			OkButton = new Button();
			SoftwareGroup = new GroupBox();
			ProtocolLabel = new Label();
			BccLabel = new Label();
			TimeOutLabel1 = new Label();
			IntervalTimeLabel1 = new Label();
			DelayTimeLabel1 = new Label();
			Protocol = new ComboBox();
			Bcc = new ComboBox();
			TimeOutTime = new NumericUpDown();
			IntervalTime = new NumericUpDown();
			DelayTime = new NumericUpDown();
			TimeOutLabel2 = new Label();
			IntervalTimeLabel2 = new Label();
			DelayTimeLabel2 = new Label();
			((ISupportInitialize)TimeOutTime).BeginInit();
			((ISupportInitialize)IntervalTime).BeginInit();
			((ISupportInitialize)DelayTime).BeginInit();
			//
			//HostGroup
			//
			HostGroup.Controls.Add(ComPortLabel);
			HostGroup.Controls.Add(DataBitsLabel);
			HostGroup.Controls.Add(ParityLabel);
			HostGroup.Controls.Add(StopBitsLabel);
			HostGroup.Controls.Add(SpeedLabel);
			HostGroup.Controls.Add(Port);
			HostGroup.Controls.Add(DataBits);
			HostGroup.Controls.Add(Parity);
			HostGroup.Controls.Add(StopBits);
			HostGroup.Controls.Add(BaudRate);
			// HostGroup spans x=11 to 234 and SoftwareGroup x=253 to 483, leaving 19 pixels
			// between them and 12 to the right edge of the 495-pixel client area.
			HostGroup.Location = new Point(11, 23);
			HostGroup.Size = new Size(223, 154);
			HostGroup.TabStop = false;
			HostGroup.Text = "SerialPort Setting";
			//
			//ComPortLabel
			//
			ComPortLabel.AutoSize = true;
			ComPortLabel.Location = new Point(13, 22);
			ComPortLabel.TabStop = false;
			ComPortLabel.Text = "Com Port";
			ComPortLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//DataBitsLabel
			//
			DataBitsLabel.AutoSize = true;
			DataBitsLabel.Location = new Point(13, 48);
			DataBitsLabel.TabStop = false;
			DataBitsLabel.Text = "Data Bits";
			DataBitsLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//ParityLabel
			//
			ParityLabel.AutoSize = true;
			ParityLabel.Location = new Point(13, 74);
			ParityLabel.Size = new Size(35, 12);
			ParityLabel.TabStop = false;
			ParityLabel.Text = "Parity";
			ParityLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//StopBitsLabel
			//
			StopBitsLabel.AutoSize = true;
			StopBitsLabel.Location = new Point(13, 100);
			StopBitsLabel.TabStop = false;
			StopBitsLabel.Text = "Stop Bits";
			StopBitsLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//SpeedLabel
			//
			SpeedLabel.AutoSize = true;
			SpeedLabel.Location = new Point(13, 126);
			SpeedLabel.TabStop = false;
			SpeedLabel.Text = "Speed";
			SpeedLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//Port
			//
			Port.DropDownStyle = ComboBoxStyle.DropDownList;
			Port.FormattingEnabled = true;
			Port.Location = new Point(86, 18);
			Port.Size = new Size(120, 20);
			// TabStop is false on every control in this form, so the Tab key does not move focus
			// between them.
			Port.TabStop = false;
			//
			//DataBits
			//
			DataBits.DropDownStyle = ComboBoxStyle.DropDownList;
			DataBits.FormattingEnabled = true;
			DataBits.Location = new Point(86, 44);
			DataBits.Size = new Size(120, 20);
			DataBits.TabStop = false;
			//
			//Parity
			//
			Parity.DropDownStyle = ComboBoxStyle.DropDownList;
			Parity.FormattingEnabled = true;
			Parity.Location = new Point(86, 70);
			Parity.Size = new Size(120, 20);
			Parity.TabStop = false;
			//
			//StopBits
			//
			StopBits.DropDownStyle = ComboBoxStyle.DropDownList;
			StopBits.FormattingEnabled = true;
			StopBits.Location = new Point(86, 96);
			StopBits.Size = new Size(120, 20);
			StopBits.TabStop = false;
			//
			//BaudRate
			//
			BaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
			BaudRate.FormattingEnabled = true;
			BaudRate.Location = new Point(86, 122);
			BaudRate.Size = new Size(120, 20);
			BaudRate.TabStop = false;
			//
			//OkButton
			//
			OkButton.Location = new Point(376, 194);
			OkButton.Size = new Size(85, 23);
			OkButton.TabStop = false;
			OkButton.Text = "OK";
			OkButton.UseVisualStyleBackColor = true;
			OkButton.Click += OkButton_Click;
			//
			//SoftwareGroup
			//
			SoftwareGroup.Controls.Add(ProtocolLabel);
			SoftwareGroup.Controls.Add(BccLabel);
			SoftwareGroup.Controls.Add(TimeOutLabel1);
			SoftwareGroup.Controls.Add(IntervalTimeLabel1);
			SoftwareGroup.Controls.Add(DelayTimeLabel1);
			SoftwareGroup.Controls.Add(Protocol);
			SoftwareGroup.Controls.Add(Bcc);
			SoftwareGroup.Controls.Add(TimeOutTime);
			SoftwareGroup.Controls.Add(IntervalTime);
			SoftwareGroup.Controls.Add(DelayTime);
			SoftwareGroup.Controls.Add(TimeOutLabel2);
			SoftwareGroup.Controls.Add(IntervalTimeLabel2);
			SoftwareGroup.Controls.Add(DelayTimeLabel2);
			SoftwareGroup.Location = new Point(253, 23);
			SoftwareGroup.Size = new Size(230, 154);
			SoftwareGroup.TabStop = false;
			SoftwareGroup.Text = "Software Setting";
			//
			//ProtocolLabel
			//
			ProtocolLabel.AutoSize = true;
			ProtocolLabel.Location = new Point(13, 22);
			ProtocolLabel.TabStop = false;
			ProtocolLabel.Text = "Protocol";
			ProtocolLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//BccLabel
			//
			BccLabel.AutoSize = true;
			BccLabel.Location = new Point(13, 48);
			BccLabel.TabStop = false;
			BccLabel.Text = "Bcc";
			BccLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			//TimeOutLabel1
			//
			TimeOutLabel1.AutoSize = true;
			TimeOutLabel1.Location = new Point(13, 74);
			TimeOutLabel1.TabStop = false;
			TimeOutLabel1.Text = "Time Out";
			//
			//IntervalTimeLabel1
			//
			IntervalTimeLabel1.AutoSize = true;
			IntervalTimeLabel1.Location = new Point(13, 100);
			IntervalTimeLabel1.TabStop = false;
			IntervalTimeLabel1.Text = "Interval Time";
			//
			//DelayTimeLabel1
			//
			DelayTimeLabel1.AutoSize = true;
			DelayTimeLabel1.Location = new Point(13, 126);
			DelayTimeLabel1.TabStop = false;
			DelayTimeLabel1.Text = "Delay Time";
			//
			//Protocol
			//
			Protocol.DropDownStyle = ComboBoxStyle.DropDownList;
			Protocol.FormattingEnabled = true;
			Protocol.Location = new Point(86, 18);
			Protocol.Size = new Size(120, 20);
			Protocol.TabStop = false;
			//
			//Bcc
			//
			Bcc.DropDownStyle = ComboBoxStyle.DropDownList;
			Bcc.FormattingEnabled = true;
			Bcc.Location = new Point(86, 44);
			Bcc.Size = new Size(120, 20);
			Bcc.TabStop = false;
			//
			//TimeOutTime
			//
			TimeOutTime.Location = new Point(86, 70);
			TimeOutTime.Size = new Size(87, 19);
			TimeOutTime.TabStop = false;
			TimeOutTime.TextAlign = HorizontalAlignment.Right;
			//
			//IntervalTime
			//
			IntervalTime.Location = new Point(86, 96);
			IntervalTime.Size = new Size(87, 19);
			IntervalTime.TabStop = false;
			IntervalTime.TextAlign = HorizontalAlignment.Right;
			//
			//DelayTime
			//
			DelayTime.Location = new Point(86, 122);
			DelayTime.Size = new Size(87, 19);
			DelayTime.TabStop = false;
			DelayTime.TextAlign = HorizontalAlignment.Right;
			//
			//TimeOutLabel2
			//
			TimeOutLabel2.AutoSize = true;
			// The msec unit labels start at x=176, 3 pixels past the right edge of the time boxes
			// (86 + 87 = 173).
			TimeOutLabel2.Location = new Point(176, 74);
			TimeOutLabel2.TabStop = false;
			TimeOutLabel2.Text = "msec";
			//
			//IntervalTimeLabel2
			//
			IntervalTimeLabel2.AutoSize = true;
			IntervalTimeLabel2.Location = new Point(176, 100);
			IntervalTimeLabel2.TabStop = false;
			IntervalTimeLabel2.Text = "msec";
			//
			//DelayTimeLabel2
			//
			DelayTimeLabel2.AutoSize = true;
			DelayTimeLabel2.Location = new Point(176, 126);
			DelayTimeLabel2.TabStop = false;
			DelayTimeLabel2.Text = "msec";
			//
			//ComSetting
			//
			AutoScaleDimensions = new SizeF(6, 12);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(495, 238);
			Controls.Add(SoftwareGroup);
			Controls.Add(HostGroup);
			Controls.Add(OkButton);
			// A FixedSingle border with no maximize or minimize box keeps the hand-placed layout
			// at its 495 by 238 client size.
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "ComSamp3";
			((ISupportInitialize)TimeOutTime).EndInit();
			((ISupportInitialize)IntervalTime).EndInit();
			((ISupportInitialize)DelayTime).EndInit();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Either answer in the question box closes the form; Cancel only skips setting
			// SaveRequest, so the user cannot go back to edit the values from here.
			if (QuestionMessageBox("Is it okay to update the setting?") == DialogResult.OK)
			{
				SaveRequest = true;
			}
			Close();
		}

		/// <summary>
		/// Shows Message with OK and Cancel buttons under the same title as the form and returns
		/// the button that closed the box.
		/// </summary>
		private DialogResult QuestionMessageBox(string Message)	//メッセージ出力
		{
			return MessageBox.Show(Message, "ComSamp3", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool isDisposing)
		{
			// On the Dispose(true) path the container goes first, and base.Dispose(true) runs in
			// the finally even if that throws. The return then skips base.Dispose(false), which is
			// reached only on the finalizer path.
			if (isDisposing)
			{
				try
				{
					DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
