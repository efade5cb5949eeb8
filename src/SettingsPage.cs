/*
 * Lets the user set or change the app password, an optional hint and whether protection is on, all
 * stored in IsolatedStorageSettings under "code", "tishi" and "protected". The constructor reads
 * the stored flag and whether a code exists, and setText switches the form between first-time
 * setup and change mode, which shows the old password field. setnow_Click validates the input and
 * saves it. Leaving by Back writes "protected" from the toggle, and leaving forward parks the
 * typed fields in page State so OnNavigatedTo can restore them after tombstoning.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;

namespace WalletAccountant
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        private bool isProtectd;
        private bool havecode;
        

        // 构造函数
        public SettingsPage()
        {
            InitializeComponent();
            // A missing key leaves isProtectd false, so the toggle starts unchecked.
            settings.TryGetValue<bool>("protected", out isProtectd);
            setter.IsChecked = isProtectd;
            havecode = settings.Contains("code");
            setText(havecode);
        }

        private void setText(bool code)
        {
            if (!code)
            {
                stack.Visibility = Visibility.Collapsed;
                this.tit.Text = "密码设置   *为必填内容";
                  this.t2.Text = "*请输入密码：";
                  this.t3.Text = "*请再次输入密码：";
            }
            else
            {
                stack.Visibility = Visibility.Visible;
                tit.Text = "密码修改   *为必填内容";
                 t2.Text = "*请输入新密码：";
                 t3.Text = "*请再次输入新密码：";
            }
        }

        private void setnow_Click(object sender, RoutedEventArgs e)
        {
            // Rejected here only when both boxes are empty; a single empty box still fails the
            // pattern check below.
            if (newcode1.Password == string.Empty&&newcode2.Password==string.Empty)
            {
                MessageBox.Show("密码不能为空");
                SetString();
                return;
            }

            // One to ten ASCII letters or digits, e.g. "abc123" passes, while an 11-character or
            // spaced password is refused and all fields are cleared.
            Regex re = new Regex(@"^[0-9a-zA-Z]{1,10}$");

            if (!re.IsMatch(newcode1.Password) || !re.IsMatch(newcode2.Password))
            {
                MessageBox.Show("密码格式错误");
                SetString();
                return;
            }

            // The hint may be at most 12 characters; only the hint box is cleared here, and the
            // passwords stay.
            if (tishi.Text.Length > 12)
            {
                MessageBox.Show("提示信息过长");
                tishi.Text = string.Empty;
                return;
            }
            
                // First-time setup needs no old password; after saving, havecode and setText
                // switch the form into change mode.
                if (!havecode)
                {
                    if (newcode1.Password == newcode2.Password)
                    {
                        MessageBox.Show("密码设置成功，请记牢！");
                        settings["code"] = newcode1.Password;
                        // Saving a code turns protection on here; on Back, OnNavigatedFrom sets it
                        // again from the toggle.
                        settings["protected"] = true;
                        if (tishi.Text != string.Empty)
                        {
                            settings["tishi"] = tishi.Text;
                        }
                        SetString();
                        havecode = true;
                        setText(true);
                    }
                    else
                    {
                        MessageBox.Show("两次输入密码不一致！");
                        SetString();
                    }
                }
                else
                {
                    string code;
                    settings.TryGetValue<string>("code", out code);
                    // Change mode requires the stored code in the old password box before the new
                    // pair is compared.
                    if (oricode.Password != code)
                    {
                        MessageBox.Show("原密码不正确！");
                        SetString();
                        return;
                    }
                    if (newcode1.Password == newcode2.Password)
                    {
                        MessageBox.Show("密码设置成功，请记牢！");
                        settings["code"] = newcode1.Password;
                        settings["protected"] = true;
                        if (tishi.Text != string.Empty)
                        {
                            settings["tishi"] = tishi.Text;
                        }
                        SetString();
                    }
                    else
                    {
                        MessageBox.Show("新密码输入不一致！");
                        SetString();
                    }
                }
            
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                // Protection is on only when a code is saved; a checked toggle with no stored code
                // still writes false.
                if (setter.IsChecked == true)
                {
                    if (!settings.Contains("code"))
                    {
                        settings["protected"] = false;
                    }
                    else
                    {
                        settings["protected"] = true;
                    }
                }
                else
                {
                    settings["protected"] = false;
                }

            }
            if (e.NavigationMode != NavigationMode.Back)
            {
                // Typed values are kept for forward navigation, so a tombstoned page can refill
                // them in OnNavigatedTo.
                if (setter.IsEnabled)
                {
                    State["t1"] = oricode.Password;
                    State["t2"] = newcode1.Password;
                    State["t3"] = newcode2.Password;
                    State["tishi"] = tishi.Text;
                }
            }
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (App.IsTombstoned)
            {
                if (e.NavigationMode != NavigationMode.New)
                {
                    Object m;
                    if (State.TryGetValue("t1", out m)) oricode.Password = (string)m;
                    if (State.TryGetValue("t2", out m)) newcode1.Password = (string)m;
                    if (State.TryGetValue("t3", out m)) newcode2.Password = (string)m;
                    if (State.TryGetValue("tishi", out m)) tishi.Text = (string)m;
                    
                }
            }

            base.OnNavigatedTo(e);
        }

        void SetString()
        {
            oricode.Password = newcode1.Password = newcode2.Password = string.Empty;
            tishi.Text =  string.Empty;
        }

        private void setter_Click(object sender, RoutedEventArgs e)
        {
            // Toggling protection clears any half-typed passwords and hint.
            SetString();

        }
    }
}
