/*
 * Loads stored player settings from the SettingConfigXml singleton into a tool window, lets the
 * user edit them across four tab grids, and writes them all back and saves the XML when the window
 * closes. Window_Loaded wires every handler and fills the controls, and Window_Closed maps control
 * indexes and text back to settings, so the two must agree on item order. The airplayit switch
 * starts or stops the wrapped server at once and records its state in
 * PublicStaticParams.AirplayitHasOpen, which is shared beyond this window. Autostart is read from
 * the machine Run registry key and changed by launching a helper executable with elevation, and
 * the combo is reverted when that launch fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinForms = System.Windows.Forms;
using Microsoft.Win32;
using LogHelperNameSpace;
using System.IO;
using NewPlaylist;
using NanQi.Controls;

using System.Diagnostics;
using System.Net;


namespace TelbeLor
{
    public partial class SettingWindow : ToolWindow
    {   
        /// <summary>
        /// Singleton settings store; stays null until Window_Loaded runs, which is why
        /// Window_Closed returns early on null and saves nothing.
        /// </summary>
        SettingConfigXml xmlInstance;
        /// <summary>
        /// Cached by InitAirplayit so airplayerChecker_Check can restore the labels after they were
        /// dashed out; stays empty if the lookup fails.
        /// </summary>
        private string hostname = string.Empty;
        private string networkName = string.Empty;
        /// <summary>
        /// Server wrapper passed in by the caller; it may be null, and each use checks for that
        /// first.
        /// </summary>
        private LibAirplayWrapper.Airplay airplayit;
        /// <summary>
        /// Only attaches lifecycle handlers; control values are filled in Window_Loaded, once the
        /// XAML elements are ready, and saved in Window_Closed.
        /// </summary>
        public SettingWindow(LibAirplayWrapper.Airplay airPlay)
        {
            InitializeComponent();

            this.airplayit = airPlay;

            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.Closed += new EventHandler(Window_Closed);
        }
        /// <summary>
        /// Reads the host name and the name of the first network connection reported by a COM
        /// object. Any exception is logged and swallowed, so hostname can be set while networkName
        /// stays empty; with no connections the loop body never runs and networkName also stays
        /// empty.
        /// </summary>
        private void InitAirplayit()
        {
            try
            {
                hostname = System.Net.Dns.GetHostName();
                this.computerName.Text = hostname;

                // The object is created from a fixed class ID and used late-bound through dynamic,
                // so a missing member or failing call surfaces as an exception caught below.
                dynamic networkManagerinterface = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{DCB00C01-570F-4A9B-8D69-199FDBA5723B}")));
                dynamic networkConnections = networkManagerinterface.GetNetworkConnections();
                foreach (dynamic networkConnection in networkConnections)
                {
                    dynamic network = networkConnection.GetNetwork();
                    this.networkName = network.GetName();

                    airplayitName.Text = this.networkName;
                    // Only the first connection in the enumeration is used.
                    break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("Init airplayit failed in setting window, {0}",ex.Message));
            }
        }

        #region Settings

        /// <summary>
        /// Wires all handlers, then copies each stored setting into its control. Order matters: the
        /// startup combo's handler is attached only after its initial index is set, and the server
        /// labels are filled after InitAirplayit.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GeneralButton.Click += new RoutedEventHandler(GeneralButton_Click);
            AirplayButton.Click += new RoutedEventHandler(AirplayButton_Click);
            DownloadButton.Click += new RoutedEventHandler(DownloadButton_Click);
            SubtitleButton.Click += new RoutedEventHandler(SubtitleButton_Click);
            SnapBrwoseButton.Click += new RoutedEventHandler(SnapBrwoseButton_Click);
            SnapOpenButton.Click += new RoutedEventHandler(SnapOpenButton_Click);
            MirrorBrwoseButton.Click += new RoutedEventHandler(MirrorBrwoseButton_Click);
            MirrorOpenButton.Click += new RoutedEventHandler(MirrorOpenButton_Click);
            VideoBrwoseButton.Click += new RoutedEventHandler(VideoBrwoseButton_Click);
            VideoOpenButton.Click += new RoutedEventHandler(VideoOpenButton_Click);
            DownloadBrwoseButton.Click += new RoutedEventHandler(DownloadBrwoseButton_Click);
            SDownloadOpenButton.Click += new RoutedEventHandler(DownloadOpenButton_Click);

            airplayerChecker.Checked += new RoutedEventHandler(airplayerChecker_Check);

            FoText.PreviewKeyDown += new KeyEventHandler(TextBox_PreviewKeyDown);
            BoText.PreviewKeyDown += new KeyEventHandler(TextBox_PreviewKeyDown);
            FoText.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
            BoText.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

            FreeTypeOoacityButton.UpButtonClick += new style.UpDownButton.UpButtonClickEvent(FreeTypeOoacityButton_UpButtonClick);
            FreeTypeOoacityButton.DownButtonClick += new style.UpDownButton.UpButtonClickEvent(FreeTypeOoacityButton_DownButtonClick);

            BcOoacityButton.UpButtonClick += new style.UpDownButton.UpButtonClickEvent(BcOoacityButton_UpButtonClick);
            BcOoacityButton.DownButtonClick += new style.UpDownButton.UpButtonClickEvent(BcOoacityButton_DownButtonClick);
            // Dragging the title grid moves the window; DragMove needs the left button to be down,
            // which this event guarantees.
            TitleGrid.MouseLeftButtonDown += (param0, param1) =>
            {
                DragMove();
            };
            UserCloseButton.Click += new RoutedEventHandler(UserCloseButton_Click);

            #region Winow Controls Init
            xmlInstance = SettingConfigXml.GetInstance();
            // The enum value is used directly as the combo index, so the XAML item order must
            // match the numeric enum values that Window_Closed maps back.
            this.UpdateCombox.SelectedIndex = (int)xmlInstance.UpdateType;
            this.AboveCombox.SelectedIndex = (int)xmlInstance.StayontopType;
            this.CloseplayerCombox.SelectedIndex = (int)xmlInstance.TrayType;
            // The handler is attached on the next line only after this, so setting the initial
            // selection from the registry does not launch the helper program.
            this.StartUpCombox.SelectedIndex = CheckAutoStart() == true ? 0 : 1;
            this.StartUpCombox.SelectionChanged += new SelectionChangedEventHandler(AutoStartup_Change);
            this.ScreenShotTextBox.Text = xmlInstance.ScreenShotPath;
            this.VideoTextBox.Text = xmlInstance.ConvertAudioPath;
            this.MirrorTextBox.Text = xmlInstance.MirrorVideosPath;

            // Runs before the switch state is applied, so hostname and networkName are filled before
            // anything copies them into the labels.
            InitAirplayit();
            // The Checked handler was attached above; if setting IsChecked here raises Checked,
            // airplayerChecker_Check runs and its AirplayitHasOpen guard keeps a server that is
            // already running from being started twice.
            airplayerChecker.IsChecked = xmlInstance.AirplayitServiceOpen;
            // The labels follow the stored flag, not a query of the server; when the flag is off
            // they show a dash instead of the cached names.
            stautsName.Text = xmlInstance.AirplayitServiceOpen ? PublicStaticParams.FindSourceValue("Running_Text") : PublicStaticParams.FindSourceValue("Stopped_Text");
            airplayitName.Text = xmlInstance.AirplayitServiceOpen ? networkName : "-";
            computerName.Text =  xmlInstance.AirplayitServiceOpen ? hostname : "-";

            // A blank stored address is shown as a fixed local default; Window_Closed keeps the
            // address only while the proxy box is checked, so an unchecked proxy comes back as
            // this default next time.
            this.proxyName.Text = string.IsNullOrWhiteSpace(xmlInstance.ProxyAddress) ? "https://127.0.0.1:8080" : xmlInstance.ProxyAddress;
            this.DownloadTextBox.Text = xmlInstance.DownloadVideoPath;
            this.ProxyCheckBox.IsChecked = xmlInstance.ProxyChecked;

            // Selects the item whose content equals the stored format string; with no match the
            // selection stays as the XAML set it, and with several matches the last one wins.
            // Window_Closed saves the combo's Text, completing the round trip.
            foreach (ComboBoxItem cbi in this.VideoTypeCombox.Items)
            {
                if (cbi.Content.Equals(xmlInstance.PreferredVideoFormatValue))
                {
                    this.VideoTypeCombox.SelectedItem = cbi;
                }
            }
            foreach (ComboBoxItem cbi in this.SolutionCombox.Items)
            {
                if (cbi.Content.Equals(xmlInstance.PreferredVideoResolutionValue))
                {
                    this.SolutionCombox.SelectedItem = cbi;
                }
            }
            #endregion




            #region Subtitle(Private tags)

            // Adds one TextBlock per installed font family, drawn in that font, whose text joins
            // up to two of the family's localized names with a space; for example names A and B
            // give "A B", and a third name is ignored because j counts only names actually read.
            foreach (System.Windows.Media.FontFamily font in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                string fonttext = string.Empty;
                var langdics = font.FamilyNames;
                int j = 0;
                foreach (System.Windows.Markup.XmlLanguage xl in langdics.Keys)
                {
                    string ss;
                    if (langdics.TryGetValue(xl, out ss))
                    {
                        if (string.IsNullOrEmpty(fonttext))
                        {
                            fonttext = ss;
                        }
                        else
                        {
                            fonttext = fonttext + " " + ss;
                        }

                        j++;

                        if (j >= 2)
                        {
                            break;
                        }
                    }
                }

                TextBlock tb = new TextBlock();
                tb.FontFamily = font;
                tb.Text = fonttext;
                tb.FontSize = 12.0;

                this.FontCombox.Items.Add(tb);
                // Matches on the family Source, compared case-insensitively through ToUpper;
                // Window_Closed saves Source from the selected TextBlock, so the next open finds
                // it again.
                if (font.Source.ToUpper().Equals(xmlInstance.VlcFontFamily.ToUpper()))
                {
                    this.FontCombox.SelectedItem = tb;
                }
            }

            // These stored numbers are plain combo indexes, saved back from SelectedIndex on
            // close.
            this.EncodingCombox.SelectedIndex = xmlInstance.VlcCodepage;
            this.SizeCombox.SelectedIndex = xmlInstance.VlcFontSize;
            this.FuzzyCombox.SelectedIndex = xmlInstance.VlcFontAutoDetectFuzzy;

            // Setting these texts passes them through TextBox_TextChanged, already attached, which
            // holds them to integers from 0 to 255.
            this.FoText.Text = xmlInstance.VlcFontFreeTypeOpacity.ToString();
            this.BoText.Text = xmlInstance.VlcFontBackgroundOpacity.ToString();
            // The stored color strings are parsed with ColorConverter into brushes; Window_Closed
            // writes them back from SelectedColor.ToString().
            this.fcColor.SelectedColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(xmlInstance.VlcFontFreeTypeColor));
            this.bcColor.SelectedColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(xmlInstance.VlcFontFreeBackgroundColor));
            #endregion
        }

        /// <summary>
        /// When the proxy box is checked, a blank address or one that PublicStaticParams.IsHttp
        /// rejects shows a message and keeps the window open. Otherwise Close raises Closed, and
        /// Window_Closed saves everything.
        /// </summary>
        private void UserCloseButton_Click(object sender, EventArgs e)
        {
            //will verify there only
            if (ProxyCheckBox.IsChecked.Value)
            {
                if (string.IsNullOrWhiteSpace(this.proxyName.Text.Trim()) || !PublicStaticParams.IsHttp(this.proxyName.Text))
                {
                    MessageBox.Show("The proxy is invalid.");
                    
                    return;
                }
            }

            this.Close();
        }

        /// <summary>
        /// Maps each control back onto the settings singleton and writes it with SaveToXml. The
        /// index switches turn combo positions into enum values, and an unselected combo (-1) or an
        /// index out of range falls to the default branch.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (xmlInstance == null) { return; }
            #region Save

            // Index order: 0 Always, 1 WhilePlaing, 2 Never; -1 or any other value becomes Never.
            switch (this.AboveCombox.SelectedIndex)
            {
                case 0:
                    xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.Always;
                    break;
                case 1:
                    xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.WhilePlaing;
                    break;
                case 2:
                    xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.Never;
                    break;

                default:
                    xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.Never;
                    break;
            }

            // Index order: 0 Never, 1 Always, 2 EveryDay, 3 EveryWeek, 4 EveryMonth; any other
            // value becomes Never.
            switch (this.UpdateCombox.SelectedIndex)
            {
                case 0:
                    xmlInstance.UpdateType = (SettingConfigXml.CheckUpdatesEnum.Never);
                    break;
                case 1:
                    xmlInstance.UpdateType = SettingConfigXml.CheckUpdatesEnum.Always;
                    break;
                case 2:
                    xmlInstance.UpdateType = (SettingConfigXml.CheckUpdatesEnum.EveryDay);
                    break;
                case 3:
                    xmlInstance.UpdateType = SettingConfigXml.CheckUpdatesEnum.EveryWeek;
                    break;
                case 4:
                    xmlInstance.UpdateType = SettingConfigXml.CheckUpdatesEnum.EveryMonth;
                    break;

                default:
                    xmlInstance.UpdateType = SettingConfigXml.CheckUpdatesEnum.Never;
                    break;
            }

            // Only index 0 means minimize to tray; every other index, including -1, means exit.
            xmlInstance.TrayType = this.CloseplayerCombox.SelectedIndex == 0 ? SettingConfigXml.PlayerTrayEnum.MinimizeToTray : SettingConfigXml.PlayerTrayEnum.Exit;
            xmlInstance.ScreenShotPath = this.ScreenShotTextBox.Text;
            xmlInstance.ConvertAudioPath = this.VideoTextBox.Text;

            // Stores the switch as it stands now, which is already false after a failed start in
            // airplayerChecker_Check.
            xmlInstance.AirplayitServiceOpen = this.airplayerChecker.IsChecked;
            xmlInstance.MirrorVideosPath = this.MirrorTextBox.Text;

            // The server gets the edited mirror path right away; a failure here is ignored so the
            // rest of the save still happens.
            try
            {
                if (airplayit != null)
                {
                    this.airplayit.SetSavePath(xmlInstance.MirrorVideosPath);
                }
            }
            catch { }

            xmlInstance.DownloadVideoPath = this.DownloadTextBox.Text;
            xmlInstance.PreferredVideoFormatValue = this.VideoTypeCombox.Text;
            xmlInstance.PreferredVideoResolutionValue = this.SolutionCombox.Text;

            xmlInstance.ProxyChecked = this.ProxyCheckBox.IsChecked.Value;
            // The address is kept only while the proxy is enabled; otherwise an empty string is
            // saved.
            xmlInstance.ProxyAddress = xmlInstance.ProxyChecked ? this.proxyName.Text : string.Empty;
            // An exception in this block skips the remaining subtitle fields, but the catch lets
            // SaveToXml below still run. Convert.ToInt32 works on the opacity boxes because
            // TextBox_TextChanged keeps each one holding an integer from 0 to 255.
            try
            {
                var textBlock = this.FontCombox.SelectedItem as TextBlock;
                if (textBlock != null)
                {
                    xmlInstance.VlcFontFamily = textBlock.FontFamily.Source;
                }
                else
                {
                    // With no font selected an empty family name is stored.
                    xmlInstance.VlcFontFamily = "";
                }

                xmlInstance.VlcCodepage = this.EncodingCombox.SelectedIndex;
                xmlInstance.VlcFontSize = this.SizeCombox.SelectedIndex;
                xmlInstance.VlcFontAutoDetectFuzzy = this.FuzzyCombox.SelectedIndex;
                xmlInstance.VlcFontFreeTypeOpacity = Convert.ToInt32(this.FoText.Text);
                xmlInstance.VlcFontBackgroundOpacity = Convert.ToInt32(this.BoText.Text);
                xmlInstance.VlcFontFreeTypeColor = this.fcColor.SelectedColor.ToString();
                xmlInstance.VlcFontFreeBackgroundColor = this.bcColor.SelectedColor.ToString();
            }
            catch
            { }

            xmlInstance.SaveToXml();
            #endregion
        }

        /// <summary>
        /// Updates the status labels first, then starts or stops the server. The shared
        /// PublicStaticParams.AirplayitHasOpen flag blocks a second start while the server runs,
        /// and a failed start turns the switch back off and records the service as closed.
        /// </summary>
        private void airplayerChecker_Check(object sender, RoutedEventArgs e)
        {
            var ischecked = this.airplayerChecker.IsChecked;

            stautsName.Text = ischecked ? PublicStaticParams.FindSourceValue("Running_Text") : PublicStaticParams.FindSourceValue("Stopped_Text");
            airplayitName.Text = ischecked ? networkName : "-";
            computerName.Text = ischecked ? hostname : "-";

            // Without a wrapper only the labels change.
            if (airplayit == null) { return; }

            try
            {
                if (!ischecked)
                {
                    airplayit.StopServer();
                    xmlInstance.AirplayitServiceOpen = false;
                    PublicStaticParams.AirplayitHasOpen = false;
                }
                else
                {
                    if (PublicStaticParams.AirplayitHasOpen) { return; }

                    // Starts under the host name just placed in computerName, with the config path
                    // and port 8000; a false result means the server did not start.
                    if (!airplayit.StartServer(this.computerName.Text, General.GetConfigPath(), 8000))
                    {
                        airplayerChecker.IsChecked = false;
                        xmlInstance.AirplayitServiceOpen = false;
                        PublicStaticParams.AirplayitHasOpen = false;
                    }
                    else
                    {
                        PublicStaticParams.AirplayitHasOpen = true;
                        // Uses the stored mirror path, not the text box; an edited path reaches
                        // the server when the window closes.
                        airplayit.SetSavePath(xmlInstance.MirrorVideosPath);
                    }
                }
            }
            catch(Exception ex) 
            {
                LogHelper.WriteLog(string.Format("Airplay checker failed, {0}", ex.Message));
            }
        }

         /// <summary>
         /// Lets only top-row and numpad digits, Backspace, Delete and the left and right arrows
         /// reach the box; any other key, such as minus or a letter, is marked handled and dropped.
         /// </summary>
         private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Normalizes the text to an integer from 0 to 255: blank or unparsable text becomes 0,
        /// values are clamped, and leading zeros are dropped by x.ToString(). For example 300
        /// becomes 255 and 007 becomes 7. Setting Text raises TextChanged again, and the recursion
        /// ends once the text is already in normal form, because assigning the same string makes no
        /// change.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = "0";
                return;
            }

            int x;
            if (!int.TryParse(textBox.Text, out x))
            {
                textBox.Text = "0";
                return;
            }
            if (x < 0)
            {
                textBox.Text = "0";
                return;
            }
            else if (x > 255)
            {
                textBox.Text = "255";
                return;
            }

            textBox.Text = x.ToString();
        }


        #region button

        /// <summary>
        /// Each tab button shows its own grid, collapses the other three, then restyles the
        /// buttons.
        /// </summary>
        private void GeneralButton_Click(object sender, RoutedEventArgs e)
        {
            this.GeneralGrid.Visibility = Visibility.Visible;
            this.AirPlayGrid.Visibility = Visibility.Collapsed;
            this.DownloadGrid.Visibility = Visibility.Collapsed;
            this.SubtitleGrid.Visibility = Visibility.Collapsed;

            SetButtonStyle(sender);
        }

        private void AirplayButton_Click(object sender, RoutedEventArgs e)
        {
            this.AirPlayGrid.Visibility = Visibility.Visible;
            this.GeneralGrid.Visibility = Visibility.Collapsed;
            this.DownloadGrid.Visibility = Visibility.Collapsed;
            this.SubtitleGrid.Visibility = Visibility.Collapsed;

            SetButtonStyle(sender);
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            this.AirPlayGrid.Visibility = Visibility.Collapsed;
            this.GeneralGrid.Visibility = Visibility.Collapsed;
            this.DownloadGrid.Visibility = Visibility.Visible;
            this.SubtitleGrid.Visibility = Visibility.Collapsed;

            SetButtonStyle(sender);
        }

        private void SubtitleButton_Click(object sender, RoutedEventArgs e)
        {
            this.AirPlayGrid.Visibility = Visibility.Collapsed;
            this.GeneralGrid.Visibility = Visibility.Collapsed;
            this.DownloadGrid.Visibility = Visibility.Collapsed;
            this.SubtitleGrid.Visibility = Visibility.Visible;

            SetButtonStyle(sender);
        }

        /// <summary>
        /// Gives the clicked button its Selected style and the other three their Normal styles. Any
        /// sender that is not the General, Airplay or Download button gets the Subtitle case.
        /// FindResource throws if a style key is missing.
        /// </summary>
        private void SetButtonStyle(object sender)
        {
            if (sender == this.GeneralButton)
            {
                this.GeneralButton.Style = this.FindResource("Setting_General_Selected_Button_Style") as Style;
                this.AirplayButton.Style = this.FindResource("Setting_Airplay_Normal_Button_Style") as Style;
                this.DownloadButton.Style = this.FindResource("Setting_Download_Normal_Button_Style") as Style;
                this.SubtitleButton.Style = this.FindResource("Setting_Subtitle_Normal_Button_Style") as Style;
                return;
            }
            if (sender == this.AirplayButton)
            {
                this.AirplayButton.Style = this.FindResource("Setting_Airplay_Selected_Button_Style") as Style;
                this.GeneralButton.Style = this.FindResource("Setting_General_Normal_Button_Style") as Style;
                this.DownloadButton.Style = this.FindResource("Setting_Download_Normal_Button_Style") as Style;
                this.SubtitleButton.Style = this.FindResource("Setting_Subtitle_Normal_Button_Style") as Style;
                return;
            }
            if (sender == this.DownloadButton)
            {
                this.DownloadButton.Style = this.FindResource("Setting_Download_Selected_Button_Style") as Style;
                this.AirplayButton.Style = this.FindResource("Setting_Airplay_Normal_Button_Style") as Style;
                this.GeneralButton.Style = this.FindResource("Setting_General_Normal_Button_Style") as Style;
                this.SubtitleButton.Style = this.FindResource("Setting_Subtitle_Normal_Button_Style") as Style;
                return;
            }

            this.SubtitleButton.Style = this.FindResource("Setting_Subtitle_Selected_Button_Style") as Style;
            this.GeneralButton.Style = this.FindResource("Setting_General_Normal_Button_Style") as Style;
            this.DownloadButton.Style = this.FindResource("Setting_Download_Normal_Button_Style") as Style;
            this.AirplayButton.Style = this.FindResource("Setting_Airplay_Normal_Button_Style") as Style;
        }

        /// <summary>
        /// Opens a folder picker starting at the current path; a blank result leaves the box
        /// unchanged.
        /// </summary>
        private void SnapBrwoseButton_Click(object sender, RoutedEventArgs e)
        {
            var vPath = GeneralDialog.OpenFolder("Select Screenshot Folder", this.ScreenShotTextBox.Text);
            if (!string.IsNullOrWhiteSpace(vPath))
            {
                this.ScreenShotTextBox.Text = vPath;
            }
        }

        private void MirrorBrwoseButton_Click(object sender, RoutedEventArgs e)
        {
            var vPath = GeneralDialog.OpenFolder("Select Screenshot Folder", this.MirrorTextBox.Text);
            if (!string.IsNullOrWhiteSpace(vPath))
            {
                this.MirrorTextBox.Text = vPath;
            }
        }

        /// <summary>
        /// Opens the folder in Explorer; the quotes keep a path with spaces together as one
        /// argument.
        /// </summary>
        private void SnapOpenButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("Explorer.exe");
            startInfo.Arguments = "\"" + this.ScreenShotTextBox.Text + "\"";
            Process.Start(startInfo);
        }

        private void VideoBrwoseButton_Click(object sender, RoutedEventArgs e)
        {
            var vPath = GeneralDialog.OpenFolder("Select Convert Folder", this.VideoTextBox.Text);
            if (!string.IsNullOrWhiteSpace(vPath))
            {
                this.VideoTextBox.Text = vPath;
            }
        }

        private void VideoOpenButton_Click(object sender, RoutedEventArgs e)
        {

            ProcessStartInfo startInfo = new ProcessStartInfo("Explorer.exe");
            startInfo.Arguments = "\"" + this.VideoTextBox.Text + "\"";
            Process.Start(startInfo);
        }

        private void DownloadBrwoseButton_Click(object sender, RoutedEventArgs e)
        {
            var vPath = GeneralDialog.OpenFolder("Select Download Folder", this.DownloadTextBox.Text);
            if (!string.IsNullOrWhiteSpace(vPath))
            {
                this.DownloadTextBox.Text = vPath;
            }
        }

        private void DownloadOpenButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("Explorer.exe");
            startInfo.Arguments = "\"" + this.DownloadTextBox.Text + "\"";
            Process.Start(startInfo);
        }

        private void MirrorOpenButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("Explorer.exe");
            startInfo.Arguments = "\"" + this.MirrorTextBox.Text + "\"";
            Process.Start(startInfo);
        }

        /// <summary>
        /// Steps the opacity up by one within 0 to 255: 254 becomes 255 and 255 stays 255. The new
        /// text passes through TextBox_TextChanged again.
        /// </summary>
        private void FreeTypeOoacityButton_UpButtonClick()
        {
            int x = Convert.ToInt32(this.FoText.Text);

            x = x >= 255 ? 255 : x + 1;

            this.FoText.Text = x.ToString();
        }
        /// <summary>
        /// Steps down by one, stopping at 0.
        /// </summary>
        private void FreeTypeOoacityButton_DownButtonClick()
        {
            int x = Convert.ToInt32(this.FoText.Text);

            x = x <= 0 ? 0 : x - 1;

            this.FoText.Text = x.ToString();
        }

        /// <summary>
        /// Same stepping as the free-type buttons, applied to the background opacity box.
        /// </summary>
        private void BcOoacityButton_UpButtonClick()
        {
            int x = Convert.ToInt32(this.BoText.Text);

            x = x >= 255 ? 255 : x + 1;

            this.BoText.Text = x.ToString();
        }
        private void BcOoacityButton_DownButtonClick()
        {
            int x = Convert.ToInt32(this.BoText.Text);

            x = x <= 0 ? 0 : x - 1;

            this.BoText.Text = x.ToString();
        }


        /// <summary>
        /// Index 0 turns autostart on and any other index turns it off, by launching the helper
        /// executable beside the running program with the autostartup or unautostartup argument and
        /// the quoted program path. The launch is not awaited, so only a failure to start is
        /// caught. The combo then goes back to the other index with this handler detached, so the
        /// revert does not launch the opposite command; for example, declining elevation after
        /// picking 0 returns the combo to 1.
        /// </summary>
        private void AutoStartup_Change(object sender, SelectionChangedEventArgs e)
        {

            if (this.StartUpCombox.SelectedIndex == 0)
            {
                var exepath = Process.GetCurrentProcess().MainModule.FileName;
                ProcessStartInfo info = new ProcessStartInfo();
                // The helper must sit in the same folder as the running executable.
                info.FileName = Path.GetDirectoryName(exepath) + "\\5kplayertools.exe";
                info.Arguments = "autostartup \"" + exepath + "\"";
                var ver = Environment.OSVersion.Version;
                // On major version 6 and later, the runas verb requests elevation. It relies on
                // UseShellExecute, so the output redirects stay off. A declined elevation prompt makes Process.Start throw, which
                // leads to the revert below.
                if (ver.Major >= 6)
                {
                    info.Verb = "runas";
                }
                info.UseShellExecute = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.CreateNoWindow = true;
                info.RedirectStandardError = false;
                info.RedirectStandardOutput = false;
                try
                {
                    Process.Start(info);
                }
                catch (System.Exception ex)
                {
                    e.Handled = true;
                    // Detaching before the change and reattaching after keeps the programmatic
                    // revert from re-entering this handler.
                    this.StartUpCombox.SelectionChanged -= new SelectionChangedEventHandler(AutoStartup_Change);
                    this.StartUpCombox.SelectedIndex = 1;
                    this.StartUpCombox.SelectionChanged += new SelectionChangedEventHandler(AutoStartup_Change);
                    LogHelper.WriteLog(string.Format("Auto start up failed when selected index = 0, {0}", ex.Message));
                }

            }
            else
            {
                // Same launch settings as above, with the unautostartup argument; a failure
                // reverts the combo to index 0.
                var exepath = Process.GetCurrentProcess().MainModule.FileName;
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = Path.GetDirectoryName(exepath) + "\\5kplayertools.exe";
                info.Arguments = "unautostartup \"" + exepath + "\"";
                var ver = Environment.OSVersion.Version;
                if (ver.Major >= 6)
                {
                    info.Verb = "runas";
                }
                info.UseShellExecute = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.CreateNoWindow = true;
                info.RedirectStandardError = false;
                info.RedirectStandardOutput = false;
                try
                {
                    Process.Start(info);
                }
                catch (System.Exception ex)
                {
                    e.Handled = true;
                    this.StartUpCombox.SelectionChanged -= new SelectionChangedEventHandler(AutoStartup_Change);
                    this.StartUpCombox.SelectedIndex = 0;
                    this.StartUpCombox.SelectionChanged += new SelectionChangedEventHandler(AutoStartup_Change);
                    LogHelper.WriteLog(string.Format("Auto start up failed when selected index != 0, {0}", ex.Message));
                }

            }
            return;

        }
        /// <summary>
        /// Reports autostart as on only when the machine-wide Run key can be opened and holds a
        /// value whose name contains a fixed name fragment and whose data contains -AUTO, both
        /// matched case-insensitively through ToUpper. A missing key, no match or any exception
        /// gives false, which selects index 1 on load.
        /// </summary>
        private bool CheckAutoStart()
        {
            string RunEntryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            try
            {
                using (RegistryKey runKey = Registry.LocalMachine.OpenSubKey(RunEntryPath, false))
                {
                    if (runKey != null)
                    {

                        foreach (string n in runKey.GetValueNames())
                        {
                            if (n.ToUpper().IndexOf("5KPLAYER") >= 0)
                            {
                                var v = runKey.GetValue(n);
                                if (v != null && v.ToString().ToUpper().IndexOf("-AUTO") >= 0)
                                {
                                    return true;
                                }
                            }

                        }

                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion

        #endregion
    }
}
