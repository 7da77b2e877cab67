/*
 * Tests Form1's MAC display and its URI scheme registration under the current user's registry, the
 * BLREGISTRY writer, and BLEncrypt.Decrypt.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using MacAddressValidator;
using MacAddressValidator.Logic;
using Microsoft.Win32;
using Xunit;

public class MainWindowTests
{
    /// <summary>
    /// Base64 cipher text that Decrypt turns into "42", the userid seeded by the link test.
    /// </summary>
    public const string Cipher42 = "Y+hXJ0Mp1/J6rcSOOOqPTw==";

    public static string ThisMac()
    {
        // Takes the first up, non-loopback interface's address as unseparated hex; First throws if
        // no such interface exists.
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.OperationalStatus == OperationalStatus.Up)
            .Select(nic => nic.GetPhysicalAddress().ToString()).First();
    }

    static object Command()
    {
        return Registry.CurrentUser.OpenSubKey(@"Software\Classes\milerasanchay\shell\open\command").GetValue("");
    }

    [Fact]
    public void Form1ShowsMacAndRegistersProtocol()
    {
        using (Form1 form = new Form1())
        {
            form.Show();
            // Pumps pending messages so the form's load handling fills txtMac before it is read.
            Application.DoEvents();
            Assert.Equal(ThisMac(), form.Controls["txtMac"].Text);
        }
        Assert.Equal("\"" + typeof(Form1).Assembly.Location + "\" %1", Command());
        Assert.Equal("milerasanchay", Registry.CurrentUser.OpenSubKey(@"Software\Classes\milerasanchay").GetValue("URL Protocol"));
    }

    [Fact]
    public void RegisterUriSchemeWritesGivenPath()
    {
        new BLREGISTRY().RegisterUriScheme("/opt/other.exe");
        Assert.Equal("\"/opt/other.exe\" %1", Command());
    }

    [Fact]
    public void DecryptReadsOpensslCipherText()
    {
        // printf 42 | openssl enc -aes-256-cbc -pbkdf2 -iter 1000 -md sha1 -S 4d414356616c6964 -pass pass:milerasanchay-auth | base64
        Assert.Equal("42", new BLEncrypt().Decrypt(Cipher42));
        Assert.Null(new BLEncrypt().Decrypt("not a cipher"));
        // Valid base64 that the test expects to fail decryption, so Decrypt returns null again.
        Assert.Null(new BLEncrypt().Decrypt("AAAAAAAAAAAAAAAAAAAAAA=="));
    }
}
