/*
 * Writes a URI protocol handler under HKEY_CURRENT_USER\Software\Classes so the shell runs an
 * executable with the clicked link as its argument. CheckScheme registers the handler only when
 * the URL Protocol value is absent, and otherwise shows a message.
 */
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Forms;

namespace MacAddressValidator.Logic
{
    public class BLREGISTRY
    {
        private const string UriScheme = "milerasanchay";
        private const string FriendlyName = "milerasanchay";

        public void RegisterUriScheme()
        {
            // The running assembly's path, so the handler points at this executable.
            string applicationLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;

            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("Classes").CreateSubKey(UriScheme);
            key.SetValue("URL Protocol", UriScheme);
            key.CreateSubKey(@"shell\open\command").SetValue("", string.Format("\"{0}\" %1", applicationLocation));
        }
        /// <summary>
        /// Writes the same keys, but with a caller-supplied executable path.
        /// </summary>
        public void RegisterUriScheme(string path)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("Classes").CreateSubKey(UriScheme);
            key.SetValue("URL Protocol", UriScheme);
            key.CreateSubKey(@"shell\open\command").SetValue("", string.Format("\"{0}\" %1", path));
        }
        public void CheckScheme()
        {
            string keyName = @"HKEY_CURRENT_USER\Software\Classes\" + UriScheme;
            string valueName = "URL Protocol";
            if (Registry.GetValue(keyName, valueName, null) == null)
            {
                RegisterUriScheme();
            }
            else { MessageBox.Show("Alredy Exists"); }
        }
    }
}
