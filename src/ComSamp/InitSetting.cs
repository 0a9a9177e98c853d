/*
 * Builds a fixed-size dialog with display settings (window style, data line size, auto clear) and
 * a logging setting (saved line size), and reports through SaveRequest whether the user confirmed
 * them. The public controls start empty. The caller fills the lists and values, shows the form,
 * and reads the controls back only when SaveRequest is true. The constructor lays out the controls
 * in WindowSetup, and Dispose releases the component container before the base form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ComSamp
{
	public class InitSetting : Form
	{
		/// <summary>
		/// Released by DisposeComponents, which skips it while it is null.
		/// </summary>
		private Container components;

		private GroupBox DisplayGroup;

		private Label LineSizeLinelabel;

		/// <summary>
		/// LineSize and LogingSize are NumericUpDown boxes whose unit label reads Line. WindowSetup
		/// sets no Minimum or Maximum, so they keep the default range of 0 to 100 until the caller
		/// widens it.
		/// </summary>
		public NumericUpDown LineSize;

		private Label LineMaxLabel;

		private Label WindowStyleLabel;

		/// <summary>
		/// Both lists use the DropDownList style, so the user can pick only items the caller has
		/// added, and an empty list leaves SelectedIndex at -1.
		/// </summary>
		public ComboBox WindowStyle;

		private Label AutoClearLabel;

		public ComboBox AutoClear;

		private Button OkButton;

		private GroupBox LogingGroup;

		private Label LogingSizeLinelabel;

		public NumericUpDown LogingSize;

		private Label LogingSizeLabel;

		/// <summary>
		/// Set to true only after OK is clicked and the question box is confirmed; nothing in this
		/// class resets it to false.
		/// </summary>
		public bool SaveRequest;

		public InitSetting()
		{
			// If WindowSetup throws, the finally disposes the base form before the exception
			// reaches the caller, since nothing catches it.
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
		/// Creates the controls, sets their properties and adds the two groups and the button to
		/// the form; BeginInit/EndInit defer the NumericUpDown value checks until all properties
		/// are set. Display rows run window style, line size, auto clear, with labels at y=22, 48,
		/// 74 and inputs 4 pixels higher at x=100. This screen order differs from the field order.
		/// </summary>
		private void WindowSetup()	//画面を作成
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(InitSetting));
			DisplayGroup = new GroupBox();
			LineSizeLinelabel = new Label();
			LineSize = new NumericUpDown();
			LineMaxLabel = new Label();
			WindowStyleLabel = new Label();
			WindowStyle = new ComboBox();
			AutoClearLabel = new Label();
			AutoClear = new ComboBox();
			OkButton = new Button();
			LogingGroup = new GroupBox();
			LogingSizeLinelabel = new Label();
			LogingSize = new NumericUpDown();
			LogingSizeLabel = new Label();
			((ISupportInitialize)LineSize).BeginInit();
			((ISupportInitialize)LogingSize).BeginInit();

			//DisplayGroup
			//
            DisplayGroup.Controls.Add(LineSizeLinelabel);
            DisplayGroup.Controls.Add(LineSize);
            DisplayGroup.Controls.Add(LineMaxLabel);
            DisplayGroup.Controls.Add(WindowStyleLabel);
            DisplayGroup.Controls.Add(WindowStyle);
            DisplayGroup.Controls.Add(AutoClearLabel);
            DisplayGroup.Controls.Add(AutoClear);
            DisplayGroup.Location = new Point(11, 23);
            DisplayGroup.Size = new Size(238, 104);
            DisplayGroup.TabStop = false;
            DisplayGroup.Text = "Display Setting";
            //
            //LineSizeLinelabel
            //
            LineSizeLinelabel.AutoSize = true;
            // The Line label at x=190 sits just past the LineSize box, which spans x=100 to 187.
            LineSizeLinelabel.Location = new Point(190, 48);
            LineSizeLinelabel.TabStop = false;
            LineSizeLinelabel.Text = "Line";
            //
            //LineSize
            //
            LineSize.Location = new Point(100, 44);
            LineSize.Size = new Size(87, 19);
            LineSize.TabStop = false;
            LineSize.TextAlign = HorizontalAlignment.Right;
            //
            //LineMaxLabel
            //
            LineMaxLabel.AutoSize = true;
            LineMaxLabel.Location = new Point(13, 48);
            LineMaxLabel.TabStop = false;
            LineMaxLabel.Text = "Data Line Size";
            LineMaxLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            //WindowStyleLabel
            //
            WindowStyleLabel.AutoSize = true;
            WindowStyleLabel.Location = new Point(13, 22);
            WindowStyleLabel.TabStop = false;
            WindowStyleLabel.Text = "Window Style";
            //
            //WindowStyle
            //
            WindowStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            WindowStyle.FormattingEnabled = true;
            WindowStyle.Location = new Point(100, 18);
            WindowStyle.Size = new Size(120, 20);
            WindowStyle.TabStop = false;
            //
            //AutoClearLabel
            //
            AutoClearLabel.AutoSize = true;
            AutoClearLabel.Location = new Point(13, 74);
            AutoClearLabel.TabStop = false;
            AutoClearLabel.Text = "Auto Clear";
            AutoClearLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            //AutoClear
            //
            AutoClear.DropDownStyle = ComboBoxStyle.DropDownList;
            AutoClear.FormattingEnabled = true;
            AutoClear.Location = new Point(100, 70);
            AutoClear.Size = new Size(120, 20);
            AutoClear.TabStop = false;
            //
            //OkButton
            //
            OkButton.Location = new Point(367, 148);
            OkButton.Size = new Size(85, 23);
            OkButton.TabStop = false;
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += OkButton_Click;
            //
            //LogingGroup
            //
            LogingGroup.Controls.Add(LogingSizeLinelabel);
            LogingGroup.Controls.Add(LogingSize);
            LogingGroup.Controls.Add(LogingSizeLabel);
            // DisplayGroup spans x=11 to 249 and LogingGroup x=260 to 483 in the 495-pixel client
            // area.
            LogingGroup.Location = new Point(260, 23);
            LogingGroup.Size = new Size(223, 104);
            LogingGroup.TabStop = false;
            LogingGroup.Text = "Loging Setting";
            //
            //LogingSizeLinelabel
            //
            LogingSizeLinelabel.AutoSize = true;
            // LogingSize spans x=95 to 182, so its Line label at x=185 follows 3 pixels after it.
            LogingSizeLinelabel.Location = new Point(185, 22);
            LogingSizeLinelabel.TabStop = false;
            LogingSizeLinelabel.Text = "Line";
            //
            //LogingSize
            //
            LogingSize.Location = new Point(95, 18);
            LogingSize.Size = new Size(87, 19);
            LogingSize.TabStop = false;
            LogingSize.TextAlign = HorizontalAlignment.Right;
            //
            //LogingSizeLabel
            //
            LogingSizeLabel.AutoSize = true;
            LogingSizeLabel.Location = new Point(13, 22);
            LogingSizeLabel.TabStop = false;
            LogingSizeLabel.Text = "Save Line Size";
            LogingSizeLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            //InitSetting
            //
            AutoScaleDimensions = new SizeF(6, 12);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(495, 189);
            Controls.Add(LogingGroup);
            Controls.Add(OkButton);
            Controls.Add(DisplayGroup);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ComSamp3";
			((ISupportInitialize)LineSize).EndInit();
            ((ISupportInitialize)LogingSize).EndInit();
        }

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Either answer closes the form; Cancel only leaves SaveRequest unset.
			if (QuestionMessageBox("Is it okay to update the setting?") == DialogResult.OK)
			{
				SaveRequest = true;
			}
			Close();
		}

		private DialogResult QuestionMessageBox(string Message)	//メッセージ出力
		{
			return MessageBox.Show(Message, "ComSamp3", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool isDisposing)
		{
            // Dispose(true) disposes the container, then runs base.Dispose(true) in the finally
            // even if that throws. The return means base.Dispose(false) runs only on the finalizer
            // path.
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
