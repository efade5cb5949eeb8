/*
 * Drives the main screen of monthly records: adding a month, opening a month's details, a password
 * panel shown when App.IsProtected is set, and links to the other pages. Two panels, gr for adding
 * and codegrid for the password, slide on a canvas between Canvas.Top -200 and 200, with myCan and
 * rec shown beneath them. IsAdding and IsSetting track which panel is open; they go into page
 * State on forward navigation and reopen the panels after tombstoning. OnNavigatedTo also hands
 * the page to the shared DisplayInfo, so tray messages appear here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using WalletAccountant.ViewMode;
using System.Linq;
using System.Windows.Media.Animation;
using WalletAccountant.MyModel;
using System.IO.IsolatedStorage;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace WalletAccountant
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set only when the entered password matches App.Code; until then sbc_Completed leaves the
        /// overlay visible.
        /// </summary>
        private bool IsCodeRight;
        private bool IsAdding;
        private bool IsSetting;
        private Microsoft.Phone.Shell.PhoneApplicationService service = Microsoft.Phone.Shell.PhoneApplicationService.Current;
        // 构造函数
        public MainPage()
        {
            InitializeComponent();
            // The password panel opens at construction, so the records stay covered until the
            // right code is entered.
            if(App.IsProtected)
            {
                gridcode_ainimation(true);
            }
            this.DataContext = App.ViewMode;
            this.Loaded += MainPage_Loaded;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Panel state is saved only for forward navigation, where the app may be tombstoned
            // and the page rebuilt; Back leaves the page.
            if (e.NavigationMode != NavigationMode.Back)
            {   

                if (IsSetting)
                {
                    State["issetting"] = IsSetting;
                }
                if (IsAdding)
                {
                    State["isadding"] = IsAdding;
                }



            }
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            DisplayInfo.Display.Init(e.Content as PhoneApplicationPage);
           
            // Panels reopen only when returning after tombstoning, not on a first visit; clearing
            // App.IsTombstoned stops a second restore.
            if (App.IsTombstoned)
            {
                if (e.NavigationMode != NavigationMode.New)
                {
                    if (State.ContainsKey("issetting"))
                    {
                        gridcode_ainimation(true);
                        State.Remove("issetting");
                    }
                    if (State.ContainsKey("isadding"))
                    {
                         grid_ainimation(true);
                         State.Remove("isadding");
                     }
                     App.IsTombstoned = false;
                }
            }
            base.OnNavigatedTo(e);
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
           this.ApplicationBar.IsVisible = true;

            
        }

        string ConverTo(string name)
        {
            // Splits the name after its fourth character, e.g. "201305" gives "2013年05月"; a name
            // shorter than four characters makes Substring throw.
            return name.Substring(0, 4) + "年" + name.Substring(4) + "月";
        }

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Records are keyed by the first day of the month, so any date picked in May 2013
            // becomes 2013-05-01 and matches an existing May record in the query below.
            DateTime dt = new DateTime(choseDate.Value.Value.Year, choseDate.Value.Value.Month, 1);
            var AllMonth = from n in App.ViewMode.AllMonth where dt == n.Month select n;
            if (AllMonth.Count() > 0)
            {
                MessageBox.Show("记录已存在！");
                return;
            }
            App.ViewMode.AddItems(null, new MonthInfo() { Month = dt });
            grid_ainimation(false);
            DisplayInfo.Display.SetDisplayInfo("新建月份记录成功！");
            
        }

        private void ApplicationBarMenuItemDel_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/HistoryDel.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItemAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Slides gr from Canvas.Top -200 to 200 to open it, or back to close it, over 0.3 s. The
        /// menu is disabled while the panel is open, and sb_Completed collapses the overlay only
        /// after a slide-out.
        /// </summary>
        private void grid_ainimation(bool appear)
        {
           
            DoubleAnimation _anim = new DoubleAnimation();
            _anim.Duration = TimeSpan.FromSeconds(0.3);
            if (appear)
            {
                ApplicationBar.IsMenuEnabled = false;
                myCan.Visibility = Visibility.Visible;
                rec.Visibility = Visibility.Visible;
                _anim.From = -200;
                _anim.To = 200;
            }
            else
            {
                ApplicationBar.IsMenuEnabled = true;
                _anim.From = 200;
                _anim.To = -200;
            }
            IsAdding = appear;
            Storyboard.SetTarget(_anim, gr);
            Storyboard.SetTargetProperty(_anim, new PropertyPath("(Canvas.Top)"));
            Storyboard sb = new Storyboard();
            sb.Children.Add(_anim);
            sb.Completed += new EventHandler(sb_Completed);
            sb.Begin();
        }

        void sb_Completed(object sender, EventArgs e)
        {
           // The storyboard holds its end value, so a top of -200 means the panel has just slid
           // out; after a slide-in the top is 200 and the overlay stays.
           if( Canvas.GetTop(gr)==-200)
           {
               myCan.Visibility = Visibility.Collapsed;
               rec.Visibility = Visibility.Collapsed;
           }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            grid_ainimation(false);
        }

        private void codeok_Click(object sender, RoutedEventArgs e)
        {
            // On a match the panel slides out and sbc_Completed removes the overlay; otherwise the
            // field is cleared and the panel stays open.
            if (code.Password == App.Code)
            {
                this.IsCodeRight = true;
                gridcode_ainimation(false);
               
            }
            else
            {
                MessageBox.Show("密码错误！");
                code.Password = string.Empty;
            }
            
        }

        /// <summary>
        /// Same slide as grid_ainimation, but for codegrid over 0.4 s; sbc_Completed clears
        /// IsSetting only once a correct code was entered.
        /// </summary>
        private void gridcode_ainimation(bool appear)
        {
            this.IsSetting = true;
            DoubleAnimation _anim = new DoubleAnimation();
            _anim.Duration = TimeSpan.FromSeconds(0.4);
            if (appear)
            {
                ApplicationBar.IsMenuEnabled = false;
                  myCan.Visibility = Visibility.Visible;
                  rec.Visibility = Visibility.Visible;
                _anim.From = -200;
                _anim.To = 200;
            }
            else
            {
                ApplicationBar.IsMenuEnabled = true;
                _anim.From = 200;
                _anim.To = -200;
            }
            Storyboard.SetTarget(_anim, codegrid);
            Storyboard.SetTargetProperty(_anim, new PropertyPath("(Canvas.Top)"));
            Storyboard sb = new Storyboard();
            sb.Children.Add(_anim);
            sb.Completed += new EventHandler(sbc_Completed);
            sb.Begin();
        }

        void sbc_Completed(object sender, EventArgs e)
        {
            if (IsCodeRight)
            {
                this.IsSetting = false;
                myCan.Visibility = Visibility.Collapsed;
                rec.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // While the add panel is open, Back closes it instead of leaving the page.
            if (IsAdding)
            {
                e.Cancel = true;
                grid_ainimation(false);
                return;
            }
            else
            {
                base.OnBackKeyPress(e);
            }
        }

        private void ApplicationBarMenuItemSettings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            grid_ainimation(true);
        }

        private void newitem_click(object sender, RoutedEventArgs e)
        {

        }
        private DateTime StringToDate(string str)
        {
            // Takes the year from the first four characters and the month from characters 5 and 6,
            // skipping one separator, so "2013-05" gives 1 May 2013; non-digits there make Convert
            // throw.
            return new DateTime(Convert.ToInt16(str.Substring(0, 4)), Convert.ToInt16(str.Substring(5, 2)), 1);
        }

        private void ItemButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's content is the month label; the parsed date goes on the shared view
            // model for the details page to read after navigation.
            App.ViewMode.Date= StringToDate((sender as Button).Content.ToString());
            NavigationService.Navigate(new Uri("/Detials.xaml", UriKind.Relative));
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the hint saved under "tishi" by the settings page, or a fixed message when
            // none was set.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("tishi"))
                MessageBox.Show((string)IsolatedStorageSettings.ApplicationSettings["tishi"]);
            else
            {
                MessageBox.Show("未设置提示");
            }
        }

        private void ApplicationBarMenuItemＨisCount_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/HistoryAll.xaml", UriKind.Relative));
        }
    }
}
