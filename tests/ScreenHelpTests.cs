/*
 * Tests open the ScreenHelp window on the shared UI thread and find its buttons by their text
 * among the children of its first control. The static constructor starts ShareRoom on a free
 * loopback port in a background thread and points SCREENHELP_SITE_URL at it before any test runs.
 * Parallel runs are turned off because the tests share ShareRoom.Sessions, the clipboard and the
 * open forms. CloseMessageBoxes clicks, pumps messages and closes every other form that appears,
 * returning how many it closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ScreenHelpTests {
    static ScreenHelpTests() {
        // SiteUrl is read once, so the stand-in runs and is named before ScreenHelp is first used.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener listener = ShareRoom.Open("http://127.0.0.1:" + port + "/");
        new Thread(() => ShareRoom.Serve(listener)) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("SCREENHELP_SITE_URL", "http://127.0.0.1:" + port);
    }

    [Fact]
    public void MainWindowShowsTheLogoAndTheButtonsOfItsThreeSections() {
        UiThread.Run(delegate {
            using (ScreenHelp window = Open()) {
                Assert.NotNull(window.Controls[0].Controls.OfType<PictureBox>().Single().Image);
                foreach (string text in new[] { "Create viewer invitation", "Connect inside ScreenHelp", "Open Microsoft Quick Assist" }) Assert.True(Button(window, text).Visible, text);
            }
        });
    }

    [Fact]
    public void CreateViewerInvitationCreatesOneSessionAndEnablesTheButtonAgain() {
        UiThread.Run(delegate {
            using (ScreenHelp window = Open()) {
                Button create = Button(window, "Create viewer invitation");
                // On Mono the browser cannot be started, so the message box follows the created session.
                Assert.Equal(1, CloseMessageBoxes(create.PerformClick, () => create.Enabled));
                // Sessions is static, so this count covers every session created in the process so
                // far.
                Assert.Single(ShareRoom.Sessions);
                Assert.True(create.Enabled);
            }
        });
    }

    [Fact]
    public void CopyViewerLinkPutsTheLinkOnTheClipboard() {
        UiThread.Run(delegate {
            using (ScreenHelp window = Open()) {
                TextBox link = window.Controls[0].Controls.OfType<TextBox>().Single();
                Button copy = Button(window, "Copy viewer link");
                link.Text = "http://127.0.0.1/session.html#id=" + Guid.NewGuid() + "&guest=" + Guid.NewGuid();
                // PerformClick does nothing on a button that is not visible, so both controls are
                // shown before the click.
                link.Visible = true; copy.Visible = true;
                copy.PerformClick();
                Assert.Equal(link.Text, Clipboard.GetText());
            }
        });
    }

    [Fact]
    public void QuickAssistWithoutAHandlerShowsTheInstallMessage() {
        UiThread.Run(delegate {
            using (ScreenHelp window = Open()) {
                Button quickAssist = Button(window, "Open Microsoft Quick Assist");
                // Done is always true, so only a box that opens and closes during the click itself
                // is counted.
                Assert.Equal(1, CloseMessageBoxes(quickAssist.PerformClick, () => true));
            }
        });
    }

    private static ScreenHelp Open() {
        // Passing true allows a non-public constructor.
        var window = (ScreenHelp)Activator.CreateInstance(typeof(ScreenHelp), true);
        window.Show();
        return window;
    }
    private static Button Button(Form window, string text) {
        return window.Controls[0].Controls.OfType<Button>().Single(button => button.Text == text);
    }
    /// <summary>
    /// Clicks, then pumps messages until done, closing every message box that opens meanwhile.
    /// Returns how many opened.
    /// </summary>
    private static int CloseMessageBoxes(Action click, Func<bool> done) {
        // A set keeps a box that stays open over several ticks from being counted twice.
        var boxes = new HashSet<Form>();
        using (var timer = new System.Windows.Forms.Timer { Interval = 50 }) {
            timer.Tick += delegate {
                // The list is copied first because closing a form changes Application.OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => !(form is ScreenHelp)).ToList()) if (boxes.Add(box)) box.Close();
            };
            timer.Start();
            click();
            DateTime end = DateTime.Now.AddSeconds(30);
            // DoEvents lets the timer and pending work run, and after thirty seconds the count is
            // returned even if done never became true.
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }
        return boxes.Count;
    }
}
