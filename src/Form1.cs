/*
 * Shows this machine's MAC address in a text box so it can be shared for authorization. On load,
 * it registers a per-user URI scheme through BLREGISTRY so that links of that scheme launch this
 * executable. The MAC is read once in the constructor, after InitializeComponent has created
 * txtMac.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Linq;
using System.Windows.Forms;
using MacAddressValidator.Logic;

namespace MacAddressValidator
{
    public class Form1 : Form
    {
        private IContainer components = null;
        private PictureBox pictureBox1;
        private TextBox txtMac;
        private Label label2;
        private Label label1;

        BLREGISTRY BL = new BLREGISTRY();
        public Form1()
        {
            InitializeComponent();
            txtMac.Text= GetMacAddress();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // A registry failure is only shown in a message box, and the form still opens.
                BL.RegisterUriScheme();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Takes the first non-loopback interface that is up, as the system enumerates them, and
        /// formats its address as hex digits with no separators, e.g. 001A2B3C4D5E. If no interface
        /// matches, it returns the fallback text.
        /// </summary>
        static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault() ?? "MAC Address not found";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            this.pictureBox1 = new PictureBox();
            this.txtMac = new TextBox();
            this.label2 = new Label();
            this.label1 = new Label();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(132, 28);
            this.pictureBox1.Margin = new Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(207, 44);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // txtMac
            // 
            this.txtMac.BorderStyle = BorderStyle.FixedSingle;
            this.txtMac.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.txtMac.Location = new Point(32, 166);
            this.txtMac.Name = "txtMac";
            this.txtMac.Size = new Size(429, 26);
            this.txtMac.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(28, 134);
            this.label2.Name = "label2";
            this.label2.Size = new Size(176, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "MY MAC ADDRESS";
            // 
            // label1
            // 
            this.label1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = Color.DarkMagenta;
            this.label1.Location = new Point(28, 210);
            this.label1.Name = "label1";
            this.label1.Size = new Size(433, 126);
            this.label1.TabIndex = 4;
            this.label1.Text = "Share the above MAC address with the relevant authority and grant authorization for this system.";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(491, 345);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMac);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SANCHAY";
            this.Load += new EventHandler(this.Form1_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
