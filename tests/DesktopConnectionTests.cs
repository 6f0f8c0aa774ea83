/*
 * Tests drive the DesktopConnection window on the shared UI thread and reach its private fields
 * and parameterless methods by name through reflection, so a renamed member fails the test with an
 * exception. One test feeds malformed and valid computer names to ConnectHost and reads the status
 * label. The other forces the pending state and checks that RefreshConnection and DisconnectHost
 * both restore the inputs.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public sealed class DesktopConnectionTests {
    /// <summary>
    /// Pending disables these controls and AssertReset expects them enabled again, while disconnect
    /// always moves the opposite way.
    /// </summary>
    private static readonly string[] Inputs = { "address", "size", "clipboard", "connect" };

    [Fact]
    public void ConnectHostRejectsMalformedNamesAndHandsDnsNamesAndAddressesToTheClient() {
        UiThread.Run(delegate {
            using (var window = new DesktopConnection()) {
                foreach (string name in new[] { "", "   ", "bad name!" }) {
                    Field<TextBox>(window, "address").Text = name;
                    Call(window, "ConnectHost");
                    Assert.Equal("Enter a DNS computer name or IP address.", Field<Label>(window, "status").Text);
                    // The rejected name is the assertion message, so a failure shows which case
                    // failed.
                    Assert.True(Field<Button>(window, "connect").Enabled, name);
                }
                foreach (string name in new[] { "localhost", "127.0.0.1", "::1" }) {
                    Field<TextBox>(window, "address").Text = name;
                    Call(window, "ConnectHost");
                    // Only the start of the status is checked, since whatever follows that prefix
                    // is not fixed by this test.
                    Assert.StartsWith("Windows could not start the connection.", Field<Label>(window, "status").Text);
                }
            }
        });
    }

    [Fact]
    public void PendingConnectionResetsWhenTheClientIsMissingAndOnDisconnect() {
        UiThread.Run(delegate {
            using (var window = new DesktopConnection()) {
                Pending(window);
                Call(window, "RefreshConnection");
                AssertReset(window, "The Windows Remote Desktop client is unavailable.");
                // Pending is set again because the reset just checked has cleared it.
                Pending(window);
                Call(window, "DisconnectHost");
                AssertReset(window, "Disconnected.");
            }
        });
    }

    /// <summary>
    /// The state that ConnectHost leaves once the client has taken the computer name.
    /// </summary>
    private static void Pending(DesktopConnection window) {
        typeof(DesktopConnection).GetField("pending", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, true);
        foreach (string name in Inputs) Field<Control>(window, name).Enabled = false;
        Field<Button>(window, "disconnect").Enabled = true;
    }
    private static void AssertReset(DesktopConnection window, string status) {
        Assert.Equal(status, Field<Label>(window, "status").Text);
        foreach (string name in Inputs) Assert.True(Field<Control>(window, name).Enabled, name);
        Assert.False(Field<Button>(window, "disconnect").Enabled);
    }
    /// <summary>
    /// T must be the field's type or a base of it, as Control is for a TextBox.
    /// </summary>
    private static T Field<T>(DesktopConnection window, string name) {
        return (T)typeof(DesktopConnection).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
    }
    private static void Call(DesktopConnection window, string name) {
        // Invoke passes no arguments, so only parameterless methods can be called.
        typeof(DesktopConnection).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, null);
    }
}
