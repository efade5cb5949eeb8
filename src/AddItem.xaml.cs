/*
 * Page for entering one expense or income record inside the month held by App.ViewMode.Date. The
 * query string sets the mode on load, and that mode is kept both in isOut and in which of the
 * addout and addin panels is visible. The OK handler checks the text fields and the picked date,
 * then hands a new MoneyInfo to App.ViewMode. The field text and the checked radio button's name
 * go into page State on every departure except Back, and are read back after tombstoning.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Text.RegularExpressions;
using WalletAccountant.MyModel;
namespace WalletAccountant
{
    public partial class AddItem : PhoneApplicationPage
    {
        /// <summary>
        /// Decides which radio panels find() searches; it starts true and is cleared only when the
        /// page is opened with isOut=no.
        /// </summary>
        private bool isOut = true;
        /// <summary>
        /// Captured once in the constructor; every saved record must share its year and month.
        /// </summary>
        private DateTime dt;
        public AddItem()
        {
            InitializeComponent();
                         dt = App.ViewMode.Date;
                       ApplicationTitle.Text = dt.ToString("yyyy年MM月");
            this.Loaded += new RoutedEventHandler(AddItem_Loaded);
        }

        void AddItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Any value other than no leaves the page in expense mode.
            string str = this.NavigationContext.QueryString["isOut"];
            if (str == "no")
            {
                isOut = false;
                this.PageTitle.Text = "添加收入";

                this.times.Text = "收入时间：";
                this.typek.Text = "收入类别：";
                this.desc.Text = "收入备注：";
                addin.Visibility = Visibility.Visible;
                addout.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            DisplayInfo.Display.Init(e.Content as PhoneApplicationPage);
            // Runs only after tombstoning and not on a fresh navigation; the State keys must match
            // those written in OnNavigatedFrom, and both collections are reloaded, once per flag
            // value.
            if (App.IsTombstoned && e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                 this.money.Text = State["money"] as string;
                this.des.Text = State["dec"] as string;
                string str = State["radio"] as string;
                RadioButton radio = FindName(str) as RadioButton;
                radio.IsChecked = true;
                App.ViewMode.LoadCollectionFromDB(true);
                App.ViewMode.LoadCollectionFromDB(false);
            }
            base.OnNavigatedTo(e);
        }

        private void OnOkBtnClick(object sender, RoutedEventArgs e)
        {
            if (des.Text.Length > 50)
            {
                MessageBox.Show("备注请控制在50字以内!");
                return;
            }
            if (this.money.Text.Trim() == String.Empty)
            {
                MessageBox.Show("金额不能为空!");
                return;
            }
            // Comparing yyyyMM strings checks year and month together, so the same month of
            // another year fails too.
            string choseTime = this.choseDate.Value.Value.ToString("yyyyMM");
             if ( dt.ToString("yyyyMM")!=choseTime)
             {
                 MessageBox.Show("日期不在当月范围内!");
                 return;
             }
            // The amount must start with a digit from 1 to 9 and may have one or two decimals: 12
            // and 12.5 pass, while 12.345, 012 and 0.5 fail.
            Regex reg = new Regex("^[1-9]+\\d*(\\.\\d{1,2})?$");
            if (reg.IsMatch(money.Text))
            {
                if(Convert.ToDouble( money.Text)>=100000000)
                {
                    MessageBox.Show("单笔金额不得超过100000000元~");
                    return;
                }
                // IsOut follows the panel visibility set on load; an empty description is stored
                // as a fixed placeholder text.
                MoneyInfo mInfo = new MoneyInfo
                {
                    Date = this.choseDate.Value.Value,
                    IsOut = addout.Visibility== Visibility.Visible,
                    Money = Convert.ToDouble(this.money.Text),
                    Type = WhichType(),
                    Describe = des.Text == String.Empty ? "无备注" : des.Text
                };
                App.ViewMode.AddItemsMoneyOutAndIn(mInfo, mInfo.IsOut); 
                // Only the amount and description are cleared, so the category and date carry over
                // to the next entry.
                des.Text = money.Text = string.Empty;
                 DisplayInfo.Display.SetDisplayInfo("添加成功！");
            }
            else
            {
                MessageBox.Show("请输入正确的金额~");
                this.money.Focus();
                this.money.SelectAll();
            }
        }
        /// <summary>
        /// Returns the Name of the first checked RadioButton in the current mode's panels (out1
        /// then out2 for expense, out3 for income), or null when none is checked; OnNavigatedFrom
        /// stores that null as is.
        /// </summary>
        private string find()
        {
            if (isOut)
            {
                foreach (var item in out1.Children)
                {
                    if (item is RadioButton)
                    {
                        RadioButton radio = item as RadioButton;
                        if (radio.IsChecked == true)
                            return radio.Name;
                    }
                }
                foreach (var item in out2.Children)
                {
                    if (item is RadioButton)
                    {
                        RadioButton radio = item as RadioButton;
                        if (radio.IsChecked == true)
                            return radio.Name;
                    }
                }
            }
            else
            {
                foreach (var item in out3.Children)
                {
                    if (item is RadioButton)
                    {
                        RadioButton radio = item as RadioButton;
                        if (radio.IsChecked == true)
                            return radio.Name;
                    }
                }
            }
            return null;

        }


protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
{
    if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
    {
        State["money"] = this.money.Text;
        State["dec"] = this.des.Text;
        State["radio"] = find();
    }
    base.OnNavigatedFrom(e);
}
        /// <summary>
        /// Tests the buttons in a fixed order and returns the category of the first checked one;
        /// with none checked, or with a button not tested here, the fallback category comes back.
        /// </summary>
        private string WhichType()
        {
            if (addout.Visibility == Visibility.Visible)
            {
                if (zero.IsChecked == true)
                    return "餐饮";

                if (one.IsChecked == true)
                    return "服饰";

                if (tow.IsChecked == true)
                    return "交通";

                if (three.IsChecked == true)
                    return "日杂";

                if (four.IsChecked == true)
                    return "通信";

                if (six.IsChecked == true)
                    return "医疗";

                if (seven.IsChecked == true)
                    return "投资";

                return "其它";
            }

            if (zeroIn.IsChecked == true)
                return "工资";

            if (oneIn.IsChecked == true)
                return "投资";

            return "其它";

        }

        private void money_KeyDown(object sender, KeyEventArgs e)
        {
         
        }
    }
}
