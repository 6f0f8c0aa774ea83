using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ScreenHelpTests {
    [Fact]
    public void MainWindowShowsTheLogoAndTheButtonsOfItsThreeSections() {
        UiThread.Run(delegate {
            using (ScreenHelp window = Open()) {
                Assert.NotNull(window.Controls[0].Controls.OfType<PictureBox>().Single().Image);
                foreach (string text in new[] { "Create viewer invitation", "Connect inside ScreenHelp", "Open Microsoft Quick Assist" }) Assert.True(Button(window, text).Visible, text);
            }
        });
    }

    private static ScreenHelp Open() {
        var window = (ScreenHelp)Activator.CreateInstance(typeof(ScreenHelp), true);
        window.Show();
        return window;
    }
    private static Button Button(Form window, string text) {
        return window.Controls[0].Controls.OfType<Button>().Single(button => button.Text == text);
    }
}
