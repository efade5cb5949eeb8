/*
 * Shows the expense and income records held by App.ViewMode in two pivot lists (expenses at pivot
 * index 0, incomes at index 1), with application bar buttons to add and delete records and a
 * details panel for the tapped record. The constructor loads both collections and binds the page
 * to App.ViewMode. The add and delete buttons are enabled by pivot_SelectionChanged and
 * OnSelected_Changed, depending on the pivot item and the list selection. Tapping a record fills
 * three text blocks, and grid_ainimation slides the panel in by animating Canvas.Left of mybor,
 * while sb_Completed hides it after it slides out. The Back key closes an open panel instead of
 * leaving the page, and the panel's state is kept in the page State dictionary so it can be shown
 * again after tombstoning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WalletAccountant
{
    public class Detials : PhoneApplicationPage
    {
        private PhoneApplicationService service;
        /// <summary>
        /// Taken by position from ApplicationBar.Buttons in the constructor, with the add button at
        /// index 0 and the delete button at index 1.
        /// </summary>
        private IApplicationBarIconButton btnadd;
        private IApplicationBarIconButton btndel;
        /// <summary>
        /// True while the details panel is shown or sliding in. It is set when the animation
        /// starts, not when it ends, and it is read by OnBackKeyPress and saved by OnNavigatedFrom.
        /// </summary>
        private bool isDisplaying;
        internal Grid LayoutRoot;
        internal TextBlock pagetitle;
        internal Pivot pivot;
        internal ListBox OutList;
        internal ListBox InList;
        internal ListBox calc;
        internal System.Windows.Shapes.Rectangle rec;
        internal Canvas myCan;
        internal Border mybor;
        internal TextBlock title;
        internal TextBlock money;
        internal TextBlock beizhu;
        private bool _contentLoaded;

        public Detials()
        {
            InitializeComponent();
            // Loaded once per page, before the lists bind: a Back from AddItem returns to this
            // page, whose lists show the same collections that AddItem adds to.
            App.ViewMode.LoadCollectionFromDB(true);
            App.ViewMode.LoadCollectionFromDB(false);
            this.DataContext = App.ViewMode;
            // These casts need the page's application bar to have at least two icon buttons, in
            // this order.
            btnadd = (IApplicationBarIconButton)ApplicationBar.Buttons[0];
            btndel = (IApplicationBarIconButton)ApplicationBar.Buttons[1];
        }

        private void Detials_Loaded(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Passes the navigated page to DisplayInfo.Display before the delete handlers call
            // SetDisplayInfo on this page.
            DisplayInfo.Display.Init(e.Content as PhoneApplicationPage);
            // The saved panel is restored only when the process was tombstoned and this is a
            // return navigation. A New navigation always starts with the panel hidden.
            if (App.IsTombstoned && e.NavigationMode != NavigationMode.New)
            {
                object o;
                // The key "isplaying" must match the one written in OnNavigatedFrom. When a key is
                // missing, the field or text keeps its current value.
                if (State.TryGetValue("isplaying", out o)) isDisplaying = (bool)o;
                if (isDisplaying)
                {
                    if (State.TryGetValue("title", out o)) title.Text = (string)o;
                    if (State.TryGetValue("money", out o)) money.Text = (string)o;
                    if (State.TryGetValue("des", out o)) beizhu.Text = (string)o;
                    // Replays the slide-in from -480, so the restored panel animates into view
                    // rather than appearing at once.
                    grid_ainimation(true);
                }
            }
            base.OnNavigatedTo(e);
        }

        private void LoadData(string filename, bool isOut)
        {
            if (isOut) OutList.ItemsSource = null;
            else InList.ItemsSource = null;
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(filename, FileMode.OpenOrCreate, store))
                using (StreamReader steamReader = new StreamReader(file))
                {
                    string strType = isOut ? "out" : "in";
                    XDocument doc = XDocument.Load(steamReader);
                    IEnumerable<Model> Items =
                        doc.Descendants(strType)
                           .OrderByDescending(query => int.Parse(query.Element("time").Value))
                           .Select(query => new Model
                           {
                               Money = query.Element("total").Value + "￥",
                               Name = query.Element("describe").Value,
                               Time = string.Format("{0:####-##-##}",
                                                    Convert.ToInt32(query.Element("time").Value)),
                               Path = query.Element("path").Value
                           });
                    if (isOut)
                        OutList.ItemsSource = Items;
                    else
                        InList.ItemsSource = Items;
                }
            }
            catch
            {
                MessageBox.Show("文件访问错误！");
            }
        }

        /// <summary>
        /// Tells the add page which kind of record to create through the isOut query value: "yes"
        /// on the expense pivot and "no" for any other index.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            string isOut = "no";
            if (pivot.SelectedIndex == 0) isOut = "yes";
            NavigationService.Navigate(new Uri("/additem.xaml?isOut=" + isOut, UriKind.Relative));
        }

        private void OnDeleteButtonClick(object sender, EventArgs e)
        {
            // The expense branch needs both the expense pivot and a selected expense row. Every
            // other case, including no selection, goes to the income branch.
            if (pivot.SelectedIndex == 0 && OutList.SelectedIndex != -1)
            {
                if (MessageBox.Show("确定删除此项支出记录吗?", "删除?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // Looks up the record by the list's selected index in AllMoneyOut. This relies
                    // on OutList showing that collection in the same order.
                    App.ViewMode.DeleteItems(App.ViewMode.AllMoneyOut[OutList.SelectedIndex], null, true);
                    DisplayInfo.Display.SetDisplayInfo("删除记录成功！");
                }
            }
            else
            {
                if (MessageBox.Show("确定删除此项收入记录吗?", "删除?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // Looks up the income record by InList's selected index in AllMoneyIn. The
                    // final false marks it as income, where the expense branch passes true.
                    App.ViewMode.DeleteItems(App.ViewMode.AllMoneyIn[InList.SelectedIndex], null, false);
                    DisplayInfo.Display.SetDisplayInfo("删除记录成功！");
                }
            }
        }

        private void DelItem(string filename, bool isOut)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(filename, FileMode.OpenOrCreate, store))
                using (StreamReader stdRead = new StreamReader(stream))
                {
                    Model temp;
                    if (isOut) temp = OutList.SelectedItem as Model;
                    else temp = InList.SelectedItem as Model;
                    string total = temp.Money.Substring(0, temp.Money.Length - 1);
                    string des = temp.Name;
                    string time =
                        temp.Time.Substring(0, 4) + temp.Time.Substring(5, 2) + temp.Time.Substring(8, 2);
                    XDocument doc = XDocument.Load(stdRead);
                    string strType = isOut ? "out" : "in";
                    doc.Root.Elements(strType)
                       .First(p => p.Element("time").Value == time
                                   && p.Element("total").Value == total
                                   && p.Element("describe").Value == des)
                       .Remove();
                    stdRead.Close();
                    stream.Dispose();

                    using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(filename, FileMode.Create, store)))
                    {
                        doc.Save(sw);
                    }
                }
            }
            catch
            {
                MessageBox.Show("文件访问错误！");
            }
        }

        private void AddItem(string filename, int type, string money, string des, string time, bool isOut)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(filename, FileMode.OpenOrCreate, store))
                {
                    string strType = isOut ? "out" : "in";
                    string[] icons =
                    {
                        "food.png",
                        "clothe.png",
                        "traffic.png",
                        "daliy.png",
                        "net.png",
                        "others.png",
                        "salary.png",
                        "others.png"
                    };
                    XElement newItem =
                        new XElement(strType,
                                     new XElement("time", time),
                                     new XElement("describe", des),
                                     new XElement("total", money),
                                     new XElement("path", "images/" + icons[type]),
                                     new XElement("type", type.ToString()));
                    using (StreamReader stdRead = new StreamReader(stream))
                    {
                        XDocument doc = XDocument.Load(stdRead);
                        XElement root = doc.Root;
                        root.Add(newItem);
                        stdRead.Close();
                        stream.Dispose();

                        using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(filename, FileMode.Create, store)))
                        {
                            doc.Save(sw);
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("文件访问错误！");
            }
        }

        /// <summary>
        /// Handles three cases. The income pivot (1) and the expense pivot (0) enable add and
        /// enable delete only when their own list has a selection. Any other pivot item disables
        /// both buttons.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pivot.SelectedIndex == 1)
            {
                if (InList.SelectedIndex == -1) btndel.IsEnabled = false;
                else btndel.IsEnabled = true;
                btnadd.IsEnabled = true;
            }
            else
            {
                if (pivot.SelectedIndex == 0)
                {
                    if (OutList.SelectedIndex == -1) btndel.IsEnabled = false;
                    else btndel.IsEnabled = true;
                    btnadd.IsEnabled = true;
                }
                else
                {
                    btndel.IsEnabled = false;
                    btnadd.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Shared by both lists. Clearing the selection sets SelectedIndex to -1, which disables
        /// delete again.
        /// </summary>
        private void OnSelected_Changed(object sender, SelectionChangedEventArgs e)
        {
            ListBox item = sender as ListBox;
            if (item.SelectedIndex == -1) btndel.IsEnabled = false;
            else btndel.IsEnabled = true;
        }

        /// <summary>
        /// The tapped button's DataContext is the record's MoneyInfo. The current pivot index
        /// chooses the expense or income wording for the amount line, and the date is written as
        /// year, month and day.
        /// </summary>
        private void Detials_click(object sender, RoutedEventArgs e)
        {
            Button cBtn = sender as Button;
            MyModel.MoneyInfo temp = (MyModel.MoneyInfo)cBtn.DataContext;
            title.Text = temp.Date.ToString("yyyy年MM月dd日");

            if (pivot.SelectedIndex == 0)
                money.Text = temp.Type + "支出：" + temp.Money.ToString();
            else money.Text = temp.Type + "收入：" + temp.Money.ToString();
            beizhu.Text = "备注：" + temp.Describe;
            grid_ainimation(true);
        }

        /// <summary>
        /// Builds a new 0.3 second storyboard on each call that animates the attached Canvas.Left
        /// of mybor. Showing moves it from -480 to 15, and hiding moves it from 15 to -480.
        /// </summary>
        private void grid_ainimation(bool appear)
        {
            // Hidden in both directions. Only sb_Completed shows the bar again, after the panel
            // has slid out.
            ApplicationBar.IsVisible = false;

            DoubleAnimation con = new DoubleAnimation();
            con.Duration = TimeSpan.FromSeconds(0.3);
            if (appear)
            {
                // The canvas and rectangle are made visible before the slide-in so the panel can
                // be seen as it moves. They are collapsed only after the slide-out ends.
                ApplicationBar.IsMenuEnabled = false;
                myCan.Visibility = Visibility.Visible;
                rec.Visibility = Visibility.Visible;
                con.From = -480.0;
                con.To = 15.0;
            }
            else
            {
                ApplicationBar.IsMenuEnabled = true;
                con.From = 15.0;
                con.To = -480.0;
            }
            // Updated before the animation runs, so a Back press during a slide-out is no longer
            // cancelled.
            isDisplaying = appear;
            Storyboard.SetTarget(con, mybor);
            Storyboard.SetTargetProperty(con, new PropertyPath("(Canvas.Left)"));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(con);
            // The handler is attached to each new storyboard, so it runs once for every show or
            // hide.
            storyboard.Completed += sb_Completed;
            storyboard.Begin();
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            // After a slide-in, Left ends at 15 and nothing happens. After a slide-out, it rests
            // at the To value of -480, so the overlay collapses and the application bar returns.
            if (Canvas.GetLeft(mybor) == -480.0)
            {
                myCan.Visibility = Visibility.Collapsed;
                rec.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Checks the TextBlock children of the clicked button's parent grid. A text starting with
        /// the expense label opens CalcPage, and any other text opens CountInPage. In either case
        /// an empty list shows a message instead of navigating.
        /// </summary>
        private void CheckSum_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Grid grid = (Grid)btn.Parent;
            foreach (UIElement child in grid.Children)
            {
                if (child is TextBlock)
                {
                    TextBlock txt = child as TextBlock;
                    if (txt.Text.StartsWith("支出"))
                    {
                        // Uses the item count of the bound list to decide whether there is
                        // anything to total before navigating.
                        if (OutList.Items.Count != 0)
                            NavigationService.Navigate(new Uri("/CalcPage.xaml", UriKind.Relative));
                        else
                            MessageBox.Show("支出记录为空，无意义的统计！");
                    }
                    else
                    {
                        if (InList.Items.Count != 0)
                            NavigationService.Navigate(new Uri("/CountInPage.xaml", UriKind.Relative));
                        else
                            MessageBox.Show("收入记录为空，无意义的统计！");
                    }
                }
            }
        }

        private void hidedetails_click(object sender, RoutedEventArgs e)
        {
            grid_ainimation(false);
        }

        /// <summary>
        /// While the panel is displayed, Back is cancelled and only closes the panel. Otherwise the
        /// normal back navigation goes ahead.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (isDisplaying)
            {
                e.Cancel = true;
                grid_ainimation(false);
            }
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // State is saved whenever leaving forward or to the background, so a panel closed since
            // an earlier save does not reopen; a Back navigation ends the page.
            if (e.NavigationMode != NavigationMode.Back)
            {
                State["isplaying"] = isDisplaying;
                State["title"] = title.Text;
                State["money"] = money.Text;
                State["des"] = beizhu.Text;
            }
            base.OnNavigatedFrom(e);
        }

        // Initialize component
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                Application.LoadComponent(this, new Uri("/Money%20Watcher;component/Detials.xaml", UriKind.Relative));
                LayoutRoot = (Grid)FindName("LayoutRoot");
                pagetitle = (TextBlock)FindName("pagetitle");
                pivot = (Pivot)FindName("pivot");
                OutList = (ListBox)FindName("OutList");
                InList = (ListBox)FindName("InList");
                calc = (ListBox)FindName("calc");
                rec = (System.Windows.Shapes.Rectangle)FindName("rec");
                myCan = (Canvas)FindName("myCan");
                mybor = (Border)FindName("mybor");
                title = (TextBlock)FindName("title");
                money = (TextBlock)FindName("money");
                beizhu = (TextBlock)FindName("beizhu");
            }
        }
    }
}
