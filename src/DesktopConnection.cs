/*
 * Hosts an ActiveX Remote Desktop client control in a form where the user enters a computer name,
 * picks a desktop size and chooses clipboard sharing. ConnectHost sets up the control through
 * late-bound dynamic calls, locks the inputs and starts a half-second timer. RefreshConnection
 * polls the control's Connected value to update the status line, and DisconnectHost and Reset
 * return the form to idle. The pending flag gates polling and disconnecting.
 */
using System;
using System.Windows.Forms;
internal sealed class DesktopConnection : Form {
 readonly DesktopView view=new DesktopView();
 readonly TextBox address=new TextBox{Width=245};
 readonly Button connect=new Button{Text="Connect",AutoSize=true};
 readonly Button disconnect=new Button{Text="Disconnect",Enabled=false,AutoSize=true};
 readonly CheckBox clipboard=new CheckBox{Text="Share clipboard",AutoSize=true};
 readonly ComboBox size=new ComboBox{Width=122,DropDownStyle=ComboBoxStyle.DropDownList};
 readonly Label status=new Label{Dock=DockStyle.Bottom,Height=30,Text="Use the computer name on your organization’s network or VPN."};
 /// <summary>
 /// pending is set only after a Connect call returns without throwing, and Reset clears it, so the
 /// timer runs only while a connection is pending or live.
 /// </summary>
 readonly Timer timer=new Timer{Interval=500};bool pending;
 public DesktopConnection(){Text="Remote desktop · ScreenHelp by Briratra";ClientSize=new System.Drawing.Size(1050,740);MinimumSize=new System.Drawing.Size(720,480);
  var top=new FlowLayoutPanel{Dock=DockStyle.Top,Height=48,Padding=new Padding(6)};top.Controls.Add(new Label{Text="Computer",AutoSize=true,Padding=new Padding(0,5,4,0)});size.Items.AddRange(new object[]{"Fit window","1280 × 720","1920 × 1080"});size.SelectedIndex=0;top.Controls.Add(address);top.Controls.Add(size);top.Controls.Add(clipboard);top.Controls.Add(connect);top.Controls.Add(disconnect);
  // The Fill view is added before the Top and Bottom bars so that it takes only the space they
  // leave.
  view.BeginInit();view.Dock=DockStyle.Fill;Controls.Add(view);Controls.Add(top);Controls.Add(status);view.EndInit();
  // Closing the form disconnects first, and the timer is disposed only after the form has closed.
  connect.Click+=(s,e)=>ConnectHost();disconnect.Click+=(s,e)=>DisconnectHost();timer.Tick+=(s,e)=>RefreshConnection();FormClosed+=(s,e)=>timer.Dispose();FormClosing+=(s,e)=>DisconnectHost();AcceptButton=connect;
 }
 /// <summary>
 /// CheckHostName returns Unknown for empty text and for anything that is neither a DNS name nor an
 /// IP address.
 /// </summary>
 void ConnectHost(){string host=address.Text.Trim();if(Uri.CheckHostName(host)==UriHostNameType.Unknown){status.Text="Enter a DNS computer name or IP address.";return;}
  // For "Fit window" the size follows the view, with a floor of 640×480. A 500×400 view gives
  // 640×480, and index 2 gives 1920×1080.
  try{dynamic c=view.Client;c.Server=host;c.DesktopWidth=size.SelectedIndex==1?1280:size.SelectedIndex==2?1920:Math.Max(640,view.Width);c.DesktopHeight=size.SelectedIndex==1?720:size.SelectedIndex==2?1080:Math.Max(480,view.Height);dynamic s=c.AdvancedSettings7;s.EnableCredSspSupport=true;s.AuthenticationLevel=1;s.RedirectDrives=false;s.RedirectClipboard=clipboard.Checked;s.RedirectPrinters=false;c.Connect();
    pending=true;address.Enabled=false;size.Enabled=false;clipboard.Enabled=false;connect.Enabled=false;disconnect.Enabled=true;status.Text="Connecting to "+host+"…";timer.Start();}catch(Exception ex){status.Text="Windows could not start the connection. "+ex.Message;}}
 /// <summary>
 /// Only 1 and 0 change the state, and any other value leaves the status text as it is.
 /// </summary>
 void RefreshConnection(){if(!pending)return;try{dynamic c=view.Client;int code=(int)c.Connected;if(code==1)status.Text="Connected to "+address.Text.Trim()+".";if(code==0)Reset("Disconnected. Check the computer name, VPN, Windows access and certificate.");}catch(Exception){Reset("The Windows Remote Desktop client is unavailable.");}}
 /// <summary>
 /// Reset runs even when Disconnect throws.
 /// </summary>
 void DisconnectHost(){if(!pending)return;try{dynamic c=view.Client;c.Disconnect();}catch(Exception){}Reset("Disconnected.");}
 void Reset(string text){timer.Stop();pending=false;status.Text=text;address.Enabled=true;size.Enabled=true;clipboard.Enabled=true;connect.Enabled=true;disconnect.Enabled=false;}
 sealed class DesktopView:AxHost{public DesktopView():base("301B94BA-5D25-4A12-BFFE-3B6E7A616585"){}public dynamic Client{get{return GetOcx();}}}
}
