/*
 * Runs a three-step registration dialog that moves between steps by sliding panels with margin
 * animations. Step one checks country, name and email. Step two checks a repeated email and starts
 * a registration call on a worker thread, and a two-second DispatcherTimer polls for its result.
 * Step three accepts a license code found in PublicStaticParams.LicenseCodeArr. The worker and the
 * timer share registerCode, where "NULL" means no answer yet. Settings are fetched in
 * Window_Loaded, changed by the skip and register actions, and saved in Window_Closed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls; 

namespace TelbeLor
{ 
    public partial class RegisterWindow : ToolWindow
    {
        /// <summary>
        /// Created disabled in InitAnTimer and enabled only by ConfimButton_Click. It is turned off
        /// on the first tick that finds a result, and again on close.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer anTimer;
        SettingConfigXml xmlInstance;
       
        /// <summary>
        /// A value of "NULL" means no result yet. An empty or whitespace result counts as failure
        /// in anTimer_Tick, and any other value advances to the license step.
        /// </summary>
        private string registerCode="NULL";
        public RegisterWindow()
        {
            InitializeComponent();

            // All other handlers are attached in Window_Loaded, after the settings instance is
            // fetched.
            this.Loaded += new RoutedEventHandler(Window_Loaded);
        } 

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marks the query handled without setting e.CanExecute, which keeps its default of
            // false.
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            xmlInstance = SettingConfigXml.GetInstance();
            this.Closed += Window_Closed;
            NextButton.Click += Next_Click;

            ConfimButton.Click+= ConfimButton_Click;
            DremainBtn.Click += DremainBtn_Click;
            CountryCombox.SelectionChanged += CountryCombox_SelectionChanged;
            RegisterButton.Click += RegisterBtn_Click;
            OtherTextbox.KeyDown += Key_Down;
            NameTextbox.KeyDown += Key_Down;
            EmailTextbox.KeyDown += Key_Down;
            ConfirmTextbox.KeyDown += Key_Down;
            LicenseTextbox.KeyDown += Key_Down;

            // Handles the link by opening a URL built from the "Player_Url6" resource string
            // followed by StaticName.
            SiteLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler((ss, ee) => PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url6") + PublicStaticParams.StaticName));

          
            // The timer must exist before any confirm click, because ConfimButton_Click enables it
            // without a null check.
            InitAnTimer();
            DisplayWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {

            if (anTimer != null) anTimer.IsEnabled = false;

            if (xmlInstance != null)
            {
                // Persists LicenseSkipVersion, RegisterLicense or LicenseVersion if the skip or
                // register buttons changed them.
                xmlInstance.SaveToXml();
            }
        }

        private void DisplayWindow()
        {
            if (xmlInstance == null) return;


            // Index 0 shows only the English panel, and index 1 shows both Japanese panels. Any
            // other value leaves the visibility set in XAML.
            switch (xmlInstance.LanguageIndex)
            {
                case 0:
                    EnGrid.Visibility = Visibility.Visible;
                    JpGrid.Visibility = Visibility.Collapsed;
                    JpSGrid.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    EnGrid.Visibility = Visibility.Collapsed;
                    JpGrid.Visibility = Visibility.Visible;
                    JpSGrid.Visibility = Visibility.Visible;
                    break; 
            }

        }

     


        #region KeyDown
        /// <summary>
        /// Pressing Enter moves focus from the other-country box to name, then to email. In the
        /// email, confirm and license boxes it acts as that step's button, but only while the
        /// step's panel has a left margin between 0 and Width, meaning it is on screen. All other
        /// keys pass through.
        /// </summary>
        private void Key_Down(object sender, KeyEventArgs e)
        {
            TextBox s = sender as TextBox;
            if (s == null) return;

            if (e.Key == Key.Return)
            {
                if (s == OtherTextbox)
                {
                    NameTextbox.Focus();
                    return;
                }

                if (s == NameTextbox)
                {
                    EmailTextbox.Focus();
                    return;
                }

                if (s == EmailTextbox)
                {
                    // After Next_Click slides FirstGrid to -500, this check fails, so Enter in the
                    // now hidden email box does nothing.
                    if (FirstGrid.Margin.Left>=0 && FirstGrid.Margin.Left<=Width)
                    {
                        Next_Click(NextButton, null);
                    }
                    return;
                }


                if (s == ConfirmTextbox)
                {
                    if (SecondGrid.Margin.Left >= 0 && SecondGrid.Margin.Left <= Width)
                    {
                        ConfimButton_Click(ConfimButton, null);
                    }
                    return;
                }

                if (s == LicenseTextbox)
                {
                    if (ThirdGrid.Margin.Left >= 0 && ThirdGrid.Margin.Left <= Width)
                    {
                        RegisterBtn_Click(RegisterButton,null);
                    }
                    return;
                }

                
            }
        }
        #endregion

        #region Timer

        private void InitAnTimer()
        {
            anTimer = new System.Windows.Threading.DispatcherTimer();
            anTimer.Interval = TimeSpan.FromSeconds(2);
            anTimer.Tick += anTimer_Tick;
            anTimer.IsEnabled = false;
        }

        private void anTimer_Tick(object sender, EventArgs e)
        {
            // No answer yet, so the timer stays enabled and checks again in two seconds.
            if (registerCode.Equals("NULL"))return;

            // Stops polling and re-enables the confirm button before either outcome, so the user
            // can retry after a failure.
            anTimer.IsEnabled = false;
            ConfimButton.IsEnabled = true;

            // An empty result shows the "Register_Time_Out" message and leaves the dialog on step
            // two.
            if (string.IsNullOrWhiteSpace(registerCode))
            {
                AnimateGrid.Visibility = Visibility.Collapsed;
                MsgDlgWin msgTipWin = new MsgDlgWin();
                msgTipWin.Owner = System.Windows.Application.Current.MainWindow;
                msgTipWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgTipWin.MsgText.MaxWidth = 260;
                msgTipWin.MsgText.Text = PublicStaticParams.FindSourceValue("Register_Time_Out");
                msgTipWin.Width = 400;
                msgTipWin.Height = 150;
                msgTipWin.MessageGrid.Visibility = Visibility.Visible;
                msgTipWin.ShowDialog();
                return;
            }

            //display license code
            RegisterButton.Visibility = Visibility.Visible;
            // On success, the step-two controls are hidden and RegisterButton becomes the active
            // button.
            NextButton.Visibility = Visibility.Collapsed;
            ConfimButton.Visibility = Visibility.Collapsed;
            AnimateGrid.Visibility = Visibility.Collapsed;
            SendCombox.Visibility = Visibility.Collapsed;
             
            // The From values force start positions whatever the current margin is. Step two
            // slides from 0 to -500 while step three slides from 500 to 0, both over 500 ms.
            System.Windows.Media.Animation.ThicknessAnimation ani = new System.Windows.Media.Animation.ThicknessAnimation();
            ani.From = new Thickness(0, 0, 0, 0);
            ani.To = new Thickness(-500, 0, 0, 0);
            ani.Duration = TimeSpan.FromMilliseconds(500);
            SecondGrid.BeginAnimation(FrameworkElement.MarginProperty, ani);

            System.Windows.Media.Animation.ThicknessAnimation ani2 = new System.Windows.Media.Animation.ThicknessAnimation();
            ani2.From = new Thickness(500, 0, 0, 0);
            ani2.To = new Thickness(0, 0, 0, 0);
            ani2.Duration = TimeSpan.FromMilliseconds(500);
            ThirdGrid.BeginAnimation(FrameworkElement.MarginProperty, ani2);

        }
        #endregion


        private void CountryCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboxTip.Visibility = Visibility.Collapsed;
            CountryTip.Visibility = Visibility.Collapsed;
           
            // Every item must be a ComboBoxItem with a non-null Tag, or this line throws. The tag
            // "other" reveals the free-text country box and focuses it.
            OtherTextbox.Visibility = (CountryCombox.SelectedItem as ComboBoxItem).Tag.ToString().Equals("other") ? Visibility.Visible : Visibility.Collapsed;
            if (OtherTextbox.Visibility == Visibility.Visible)
            {
                OtherTextbox.Focus();
            }

        }

       
      

        /// <summary>
        /// Stores the running executable's major version as LicenseSkipVersion, then closes.
        /// Window_Closed writes that value to the settings file.
        /// </summary>
        private void DremainBtn_Click(object sender, RoutedEventArgs e)
        {
            if (xmlInstance != null)
            {
                string exeName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                xmlInstance.LicenseSkipVersion = Upgrade.UpgradeConfig.GetMajorExeVersion(exeName);
            }
           
            this.Close();
        }

        /// <summary>
        /// Validates fields in order: country chosen, other-country text if that box is shown,
        /// name, email filled, then email format. The first failure shows its tip and stops. All
        /// tips are hidden first, so only the current problem is shown.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ComboxTip.Visibility = Visibility.Collapsed;
            CountryTip.Visibility = Visibility.Collapsed;
            NameTip.Visibility = Visibility.Collapsed;
            EmailTip.Visibility = Visibility.Collapsed;

            if (CountryCombox.SelectedIndex == -1)
            {
                ComboxTip.Visibility = Visibility.Visible;
                return;
            }

            if (OtherTextbox.Visibility == Visibility.Visible)
            {
                // Either the helper's check or blank text counts as empty.
                if (NanQi.Controls.TextBoxHelper.CheckNull(OtherTextbox) || string.IsNullOrWhiteSpace(OtherTextbox.Text))
                {
                    CountryTip.Visibility = Visibility.Visible;
                    return;
                }
            }

            if (NanQi.Controls.TextBoxHelper.CheckNull(NameTextbox) || string.IsNullOrWhiteSpace(NameTextbox.Text))
            { 
                NameTip.Visibility = Visibility.Visible;
                return;
            }

            if (NanQi.Controls.TextBoxHelper.CheckNull(EmailTextbox) || string.IsNullOrWhiteSpace(EmailTextbox.Text))
            {
                EmailTip.Visibility = Visibility.Visible;
                EmailTipTextbox.Text = PublicStaticParams.FindSourceValue("Register_Fill");
                return;
            } 

            bool b = System.Text.RegularExpressions.Regex.IsMatch(EmailTextbox.Text, @"^[a-z0-9]+([._\\-]*[a-z0-9])*@([a-z0-9]+[-a-z0-9]*[a-z0-9]+.){1,63}[a-z0-9]+$");
            if (!b)
            {
                EmailTip.Visibility = Visibility.Visible;
                EmailTipTextbox.Text = PublicStaticParams.FindSourceValue("Register_Error_Email");
                EmailTextbox.SelectAll();
                return;
            }

            // Slides step one out to -500 and step two in from 500, both over 500 ms.
            System.Windows.Media.Animation.ThicknessAnimation ani = new System.Windows.Media.Animation.ThicknessAnimation();
            ani.From = new Thickness(0, 0, 0, 0);
            ani.To = new Thickness(-500, 0, 0, 0);
            ani.Duration = TimeSpan.FromMilliseconds(500);
            FirstGrid.BeginAnimation(FrameworkElement.MarginProperty, ani);

            System.Windows.Media.Animation.ThicknessAnimation ani2 = new System.Windows.Media.Animation.ThicknessAnimation();
            ani2.From = new Thickness(500, 0, 0, 0);
            ani2.To = new Thickness(0, 0, 0, 0);
            ani2.Duration = TimeSpan.FromMilliseconds(500);
            SecondGrid.BeginAnimation(FrameworkElement.MarginProperty, ani2);
            

            // In Japanese mode the two Japanese panels slide in step with the form panels.
            if (xmlInstance != null && xmlInstance.LanguageIndex == 1)
            {
                System.Windows.Media.Animation.ThicknessAnimation ani3 = new System.Windows.Media.Animation.ThicknessAnimation();
                ani3.From = new Thickness(0, 0, 0, 0);
                ani3.To = new Thickness(-500, 0, 0, 0);
                ani3.Duration = TimeSpan.FromMilliseconds(500);
                JpGrid.BeginAnimation(FrameworkElement.MarginProperty, ani3);

                System.Windows.Media.Animation.ThicknessAnimation ani4 = new System.Windows.Media.Animation.ThicknessAnimation();
                ani4.From = new Thickness(500, 0, 0, 0);
                ani4.To = new Thickness(0, 0, 0, 0);
                ani4.Duration = TimeSpan.FromMilliseconds(500);
                JpSGrid.BeginAnimation(FrameworkElement.MarginProperty, ani4);
            }

            NextButton.Visibility = Visibility.Collapsed;
            ConfimButton.Visibility = Visibility.Visible;
            // Focus goes to the confirm box so Enter there triggers ConfimButton_Click through
            // Key_Down.
            ConfirmTextbox.Focus();
        }

        /// <summary>
        /// Step two checks that the confirm box is filled, matches the email pattern and equals the
        /// first email. A mismatch returns to step one, and a match starts registration in the
        /// background.
        /// </summary>
        private void ConfimButton_Click(object sender, RoutedEventArgs e)
        {
            ConfimButton.IsEnabled =true;
            ConfrimTip.Visibility = Visibility.Collapsed;
            if (NanQi.Controls.TextBoxHelper.CheckNull(ConfirmTextbox) || string.IsNullOrWhiteSpace(ConfirmTextbox.Text))
            {
                ConfrimTip.Visibility = Visibility.Visible;
                ConfirmTipTextbox.Text = PublicStaticParams.FindSourceValue("Register_Fill");
                return;
            }

            bool b = System.Text.RegularExpressions.Regex.IsMatch(ConfirmTextbox.Text, @"^[a-z0-9]+([._\\-]*[a-z0-9])*@([a-z0-9]+[-a-z0-9]*[a-z0-9]+.){1,63}[a-z0-9]+$");
            if (!b)
            {
                ConfrimTip.Visibility = Visibility.Visible;
                ConfirmTipTextbox.Text = PublicStaticParams.FindSourceValue("Register_Error_Email");
                ConfirmTextbox.SelectAll();
                return;
            }

            // Both sides are trimmed before comparing, and the comparison is case-sensitive.
            if (!ConfirmTextbox.Text.Trim().Equals(EmailTextbox.Text.Trim()))
            {
                MsgDlgWin msgTipWin = new MsgDlgWin();
                msgTipWin.Owner = System.Windows.Application.Current.MainWindow;
                msgTipWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgTipWin.MsgText.Text = PublicStaticParams.FindSourceValue("Register_Not_Match");
                msgTipWin.Width = 400;
                msgTipWin.Height = 170;
                msgTipWin.MessageGrid.Visibility = Visibility.Visible;
                msgTipWin.ShowDialog();

                // Clears both email boxes and all tips, then plays the step-one slide in reverse:
                // step one returns from -500 to 0 and step two leaves to 500.
                ConfirmTextbox.Text = string.Empty;
                EmailTextbox.Text = string.Empty;
                ConfirmTextbox.Text = string.Empty;
                ComboxTip.Visibility = Visibility.Collapsed;
                CountryTip.Visibility = Visibility.Collapsed;
                NameTip.Visibility = Visibility.Collapsed;
                EmailTip.Visibility = Visibility.Collapsed;
                ConfrimTip.Visibility = Visibility.Collapsed;

                System.Windows.Media.Animation.ThicknessAnimation ani = new System.Windows.Media.Animation.ThicknessAnimation();
                ani.From = new Thickness(-500, 0, 0, 0);
                ani.To = new Thickness(0, 0, 0, 0);
                ani.Duration = TimeSpan.FromMilliseconds(500);
                FirstGrid.BeginAnimation(FrameworkElement.MarginProperty, ani);

                System.Windows.Media.Animation.ThicknessAnimation ani2 = new System.Windows.Media.Animation.ThicknessAnimation();
                ani2.From = new Thickness(0, 0, 0, 0);
                ani2.To = new Thickness(500, 0, 0, 0);
                ani2.Duration = TimeSpan.FromMilliseconds(500);
                SecondGrid.BeginAnimation(FrameworkElement.MarginProperty, ani2);


                if (xmlInstance != null && xmlInstance.LanguageIndex == 1)
                {
                    System.Windows.Media.Animation.ThicknessAnimation ani3 = new System.Windows.Media.Animation.ThicknessAnimation();
                    ani3.From = new Thickness(-500, 0, 0, 0);
                    ani3.To = new Thickness(0, 0, 0, 0);
                    ani3.Duration = TimeSpan.FromMilliseconds(500);
                    JpGrid.BeginAnimation(FrameworkElement.MarginProperty, ani3);

                    System.Windows.Media.Animation.ThicknessAnimation ani4 = new System.Windows.Media.Animation.ThicknessAnimation();
                    ani4.From = new Thickness(0, 0, 0, 0);
                    ani4.To = new Thickness(500, 0, 0, 0);
                    ani4.Duration = TimeSpan.FromMilliseconds(500);
                    JpSGrid.BeginAnimation(FrameworkElement.MarginProperty, ani4);
                }

                // Restores step one's button so the user can enter the email again.
                NextButton.Visibility = Visibility.Visible;
                ConfimButton.Visibility = Visibility.Collapsed;
                return;
            }


            // The button stays disabled while a request is pending, so a second request cannot
            // start before anTimer_Tick re-enables it.
            AnimateGrid.Visibility = Visibility.Visible;
            ConfimButton.IsEnabled = false;
            // Inputs are read into locals on the UI thread, because the worker thread must not
            // touch WPF controls.
            string country = (CountryCombox.SelectedItem as ComboBoxItem).Tag.ToString();
            string name = NameTextbox.Text;
            string email = EmailTextbox.Text;
            // Sends "ja" when LanguageIndex is 1 and "en" otherwise.
            string lan = xmlInstance != null && xmlInstance.LanguageIndex == 1 ? "ja" : "en";  
            // Resetting to "NULL" before the thread starts makes the timer wait for this request's
            // answer, not a previous one.
            registerCode = "NULL";
            var t = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                registerCode = clrVerification.RegisterCls.Register_Free_SoftWare("5kplayer", name, email, "windows", lan, country, 1);
            }));
            t.Start();
            // Polls every two seconds until the worker stores a value other than "NULL".
            anTimer.IsEnabled = true;
        }


        /// <summary>
        /// Step three trims the code and checks it for an exact, case-sensitive match in
        /// LicenseCodeArr. A match sets FreeRegister, stores the code and the running major
        /// version, shows success and closes, and closing saves the settings. Otherwise it shows an
        /// error and selects the text for retyping.
        /// </summary>
        private void RegisterBtn_Click(object sender, RoutedEventArgs e)
        {
            CodeTip.Visibility = Visibility.Collapsed;
            // Whitespace-only input counts as empty and only shows the tip.
            if (string.IsNullOrWhiteSpace(LicenseTextbox.Text))
            {
                CodeTip.Visibility = Visibility.Visible;
                return;
            }

            string code = LicenseTextbox.Text.Trim();
            if (PublicStaticParams.LicenseCodeArr.Contains(code))
            {
                PublicStaticParams.FreeRegister = true;

                if (xmlInstance != null)
                {
                    string exeName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                    xmlInstance.RegisterLicense = code;
                    xmlInstance.LicenseVersion = Upgrade.UpgradeConfig.GetMajorExeVersion(exeName);
                }

                MsgDlgWin msgTipWin = new MsgDlgWin();
                msgTipWin.Owner = System.Windows.Application.Current.MainWindow;
                msgTipWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgTipWin.MsgText.Text = PublicStaticParams.FindSourceValue("Register_Success");
                msgTipWin.Width = 350;
                msgTipWin.Height = 150;
                msgTipWin.MessageGrid.Visibility = Visibility.Visible;
                msgTipWin.ShowDialog();
                this.Close();
            }
            else
            { 
                MsgDlgWin msgTipWin = new MsgDlgWin();
                msgTipWin.Owner = System.Windows.Application.Current.MainWindow;
                msgTipWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgTipWin.MsgText.Text = PublicStaticParams.FindSourceValue("Register_Error_Code");
                msgTipWin.Width = 350;
                msgTipWin.Height = 150;
                msgTipWin.MessageGrid.Visibility = Visibility.Visible;
                msgTipWin.ShowDialog();
                LicenseTextbox.SelectAll();
            }
        }
         
    }
}
