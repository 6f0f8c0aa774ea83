/*
 * Builds one window that offers three ways to get remote help: a browser-based screen-sharing
 * session created on a web service, an in-app Remote Desktop connection, and Microsoft Quick
 * Assist. The constructor stacks labels and buttons into one scrolling top-down panel through
 * AddText and AddButton, so they appear in the order they are added. The session button posts to
 * the service, checks the returned identifiers, opens a host link in the default browser and shows
 * a guest-only link to copy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;

internal sealed class ScreenHelp : Form {
    /// <summary>
    /// Read once when the type initializes, so changing the variable needs a restart; when it is
    /// unset the built-in address is used.
    /// </summary>
    private static readonly string SiteUrl = Environment.GetEnvironmentVariable("SCREENHELP_SITE_URL") ?? "https://share-room.example";
    private static readonly Color Ink = Color.FromArgb(18, 47, 67);
    private readonly FlowLayoutPanel content = new FlowLayoutPanel();

    private ScreenHelp() {
        Text = "ScreenHelp by Briratra";
        AutoScaleMode = AutoScaleMode.Dpi;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(620, 548);
        MinimumSize = new Size(590, 540);
        BackColor = Color.FromArgb(251, 250, 246);
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

        content.Dock = DockStyle.Fill;
        content.Padding = new Padding(32, 24, 20, 20);
        content.AutoScroll = true;
        content.FlowDirection = FlowDirection.TopDown;
        content.WrapContents = false;
        Controls.Add(content);
        var logo = new PictureBox { Size = new Size(142, 38), Padding = new Padding(8), BackColor = Ink, SizeMode = PictureBoxSizeMode.Zoom };
        // The picture is copied into a new Bitmap because an image loaded from a stream needs that
        // stream to stay open, and both are disposed here.
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("briratra.png"))
        using (Image image = Image.FromStream(stream)) logo.Image = new Bitmap(image);
        content.Controls.Add(logo);
        AddText("ScreenHelp", 31f, true);
        AddText("Share a screen", 16f, true);
        AddText("Create a single-use viewer link. Your browser opens so you can approve the helper and choose what to share.", 11f, false);
        // No action is passed here because the handler below needs the link box and copy button,
        // which are created afterwards; the button still sits above them because controls are
        // added in call order.
        var create = AddButton("Create viewer invitation", null);
        var link = new TextBox { Width = 480, ReadOnly = true, Visible = false };
        content.Controls.Add(link);
        // Setting the clipboard throws ExternalException when another program holds it, so the
        // text is selected instead for manual copying.
        var copy = AddButton("Copy viewer link", delegate {
            try { Clipboard.SetText(link.Text); }
            catch (System.Runtime.InteropServices.ExternalException) { link.Focus(); link.SelectAll(); }
        });
        copy.Visible = false;
        create.Click += async delegate {
            // Disabled while the request runs so clicks cannot start overlapping sessions; the
            // finally block re-enables it on success or failure.
            create.Enabled = false;
            try {
                using (var client = new WebClient()) {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string response = await client.UploadStringTaskAsync(SiteUrl + "/api/sessions", "POST", "{}");
                    var created = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(response);
                    // Parsing and reformatting throws on a missing key or non-GUID text, so only
                    // plain GUID text reaches the links; a braced GUID such as {…} becomes the
                    // lowercase hyphenated form.
                    string id = Guid.Parse(created["id"]).ToString();
                    string host = Guid.Parse(created["host"]).ToString();
                    string guest = Guid.Parse(created["guest"]).ToString();
                    // The identifiers sit after # in the URL fragment, which browsers do not send
                    // to the server with the page request.
                    string path = SiteUrl + "/session.html#id=" + id;
                    Process.Start(new ProcessStartInfo(path + "&host=" + host + "&guest=" + guest) { UseShellExecute = true });
                    // Unlike the browser link, the shareable link leaves out the host value and
                    // carries only the id and guest.
                    link.Text = path + "&guest=" + guest;
                    link.Visible = true; copy.Visible = true; create.Text = "Create another invitation";
                }
            }
            catch (Exception) {
                // Network, JSON, missing-key, GUID and browser-launch failures all end here with
                // the same message.
                MessageBox.Show(this, "Could not open the support room. Check your internet connection and default browser, then try again.", Text);
            }
            finally { create.Enabled = true; }
        };
        AddText("Connect to a Windows desktop", 16f, true);
        AddText("Use your Windows account to control a Remote Desktop-enabled computer over your network or VPN. The desktop opens inside ScreenHelp.", 11f, false);
        AddButton("Connect inside ScreenHelp", delegate {
            // Showing it with this form as owner keeps it tied to the main window; a failure to
            // create it is reported as a missing component.
            try { new DesktopConnection().Show(this); }
            catch (Exception) { MessageBox.Show(this, "The Windows Remote Desktop component could not be loaded.", Text); }
        });
        AddText("Get hands-on help", 16f, true);
        AddText("Microsoft Quick Assist opens a separate Windows session. Your helper provides a code. You choose whether to share your screen and whether to allow control.", 11f, false);
        AddButton("Open Microsoft Quick Assist", delegate { Open("ms-quick-assist://"); });
    }

    private void AddText(string text, float size, bool bold) {
        content.Controls.Add(new Label {
            Text = text, AutoSize = true, MaximumSize = new Size(510, 0), Margin = new Padding(0, 8, 0, 4), ForeColor = Ink,
            Font = new Font("Segoe UI", size, bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular)
        });
    }
    private Button AddButton(string text, Action action) {
        var button = new Button {
            Text = text, AutoSize = true, BackColor = Ink, ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10f, System.Drawing.FontStyle.Bold),
            Padding = new Padding(12, 4, 12, 4), Margin = new Padding(0, 4, 0, 9)
        };
        if (action != null) button.Click += delegate { action(); };
        content.Controls.Add(button);
        return button;
    }
    private void Open(string destination) {
        try { Process.Start(new ProcessStartInfo(destination) { UseShellExecute = true }); }
        catch (Win32Exception) {
            // A Win32Exception means Windows could not open the destination; the message depends
            // on whether it is the Quick Assist scheme.
            MessageBox.Show(this, destination.StartsWith("ms-quick") ? "Install Microsoft Quick Assist from the Microsoft Store, then try again." : "Open " + destination + " in your browser.", Text);
        }
    }
    [STAThread]
    public static void Main() {
        // The OR adds TLS 1.2 while keeping any protocols already enabled.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new ScreenHelp());
    }
}
