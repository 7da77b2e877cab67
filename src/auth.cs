/*
 * Handles a launch through the registered URI. The link text is split into a token and an
 * encrypted user id, the id is decrypted with BLEncrypt, and the pair is checked against the Users
 * table together with this machine's MAC address. A fully matching row gets auth_status 1;
 * otherwise, rows for that token and user id get auth_status 2. Any failure, including a malformed
 * link, is shown in a message box.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using MacAddressValidator.Logic;

namespace MacAddressValidator
{
    public class auth : Form
    {
        private System.ComponentModel.IContainer components = null;

        static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Up)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault() ?? "MAC Address not found";
        }
        BLEncrypt EncManager = new BLEncrypt();

        public auth(string value)
        {
            InitializeComponent();
            Validate(value);
        }

        protected void Validate(string value)
        {
            try
            {
                string[] parts = value.Replace("milerasanchay://", "").Split('*');

                string _token = parts[0];
                string _userid = parts[1];
                // A null from Decrypt becomes an empty user id, so the parameter always gets a
                // string.
                _userid = EncManager.Decrypt(_userid) ?? "";

                string _mac = GetMacAddress();
                CommonLogics cls = new CommonLogics();
                string qry = "select * from Users where token=@token and userid=@userid and [auth_mac]=@mac";
                // A nonzero row count means the token, user id and MAC all match one row.
                if (cls.return_datatable(qry, new SqlParameter("@token", _token), new SqlParameter("@userid", _userid), new SqlParameter("@mac", _mac)).Rows.Count != 0)
                {
                    qry = "update Users set [auth_status]=1 where token=@token and userid=@userid and [auth_mac]=@mac";
                    cls.Execute(qry, new SqlParameter("@token", _token), new SqlParameter("@userid", _userid), new SqlParameter("@mac", _mac));
                }
                else {
                    // This filter leaves out the MAC, so a valid token and user id sent from an
                    // unlisted machine are marked with status 2, while an unknown pair updates no
                    // rows.
                    qry = "update Users set [auth_status]=2 where token=@token and userid=@userid";
                    cls.Execute(qry, new SqlParameter("@token", _token), new SqlParameter("@userid", _userid));
                }
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 131);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "auth";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "auth";
            this.ResumeLayout(false);
        }
    }
}
