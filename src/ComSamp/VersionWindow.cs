using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComSamp
{
	public class VersionWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button OkButton;
		public System.Windows.Forms.Label VersionNumber;
		public System.Windows.Forms.Label Copyright;
		public System.Windows.Forms.LinkLabel URL;
		private System.Windows.Forms.PictureBox pictureBox1;

		public VersionWindow()
		{
			// Stays false if WindowSetup throws, so the finally block can tell a failed
			// construction from a successful one.
			bool setupCompleted = false;

			try
			{
				WindowSetup();
				setupCompleted = true;
			}
			finally
			{
				if (!setupCompleted)
				{
					// Releases whatever the partial setup already created, then the original
					// exception continues out of the constructor.
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			// The null check lets disposal proceed when no components container exists.
			if (components != null)
			{
				components.Dispose();
			}
		}

		private void InitializeComponent()
		{
		}

		private void WindowSetup()
		{
				// Used to look up the picture image and the window icon by resource name for the
				// VersionWindow type.
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionWindow));
				this.OkButton = new System.Windows.Forms.Button();
				this.VersionNumber = new System.Windows.Forms.Label();
				this.Copyright = new System.Windows.Forms.Label();
				this.URL = new System.Windows.Forms.LinkLabel();
				pictureBox1 = new System.Windows.Forms.PictureBox();
				((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
				// 
				// OkButton
				// 
				this.OkButton.Location = new System.Drawing.Point(348, 133);
				this.OkButton.Size = new System.Drawing.Size(92, 23);
				this.OkButton.TabStop = false;
				this.OkButton.Text = "OK";
				this.OkButton.UseVisualStyleBackColor = true;
				this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
				// 
				// VersionNumber
				// 
				this.VersionNumber.AutoSize = true;
				this.VersionNumber.Location = new System.Drawing.Point(85, 24);
				this.VersionNumber.Size = new System.Drawing.Size(93, 13);
				this.VersionNumber.TabStop = false;
				this.VersionNumber.Text = "Ver.01.02";
				// 
				// Copyright
				// 
				this.Copyright.AutoSize = true;
				this.Copyright.Location = new System.Drawing.Point(12, 94);
				this.Copyright.Size = new System.Drawing.Size(54, 12);
				this.Copyright.TabStop = false;
				this.Copyright.Text = "Copyright(C) 2006-2012 ALRELIA ELECTRONICS INC. All Rights Reserved.";
				// 
				// URL
				// 
				this.URL.AutoSize = true;
				this.URL.Location = new System.Drawing.Point(12, 117);
				this.URL.Size = new System.Drawing.Size(27, 12);
				this.URL.TabStop = false;
				this.URL.Text = "http://www.alrelia-inc.com/";
				// Wires the link to URLClicked, which opens whatever Text this label holds at
				// click time.
				this.URL.LinkClicked +=
				   new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.URLClicked);
				// 
				// pictureBox1
				// 
				pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
				pictureBox1.Location = new System.Drawing.Point(12, 15);
				pictureBox1.Size = new System.Drawing.Size(67, 67);
				pictureBox1.TabStop = false;
				// 
				// VersionWindow
				// 
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
				// Font scaling against the 6x12 base lets the layout resize when the system font
				// differs.
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.ClientSize = new System.Drawing.Size(471, 178);
				this.Controls.Add(pictureBox1);
				this.Controls.Add(this.URL);
				this.Controls.Add(this.Copyright);
				this.Controls.Add(this.VersionNumber);
				this.Controls.Add(this.OkButton);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.ShowInTaskbar = false;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.Text = "ComSamp3";
				((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();

		}

		void OkButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		void URLClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Uses the label's Text rather than the clicked link's data, so changing the public
			// URL text changes the target.
			System.Diagnostics.Process.Start(this.URL.Text);
		}


		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally ensures the base form is still disposed even if releasing the
				// components container throws.
				try
				{
                    this.DisposeComponents();
                }
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// Finalizer path: managed objects are not touched here; only the base class's
				// cleanup for this case runs.
				base.Dispose(false);
			}
		}

	}
}
