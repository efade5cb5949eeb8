/*
 * Lets the user tick months and delete their data. A select-all box sets every CheckBox under
 * monlist through a recursive walk of the visual tree. On Done, a second walk collects the
 * MonthInfo behind each ticked box, and after confirmation each one is passed to
 * App.ViewMode.DeleteItems.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using WalletAccountant.MyModel;
namespace WalletAccountant
{
    public partial class HistoryDel : PhoneApplicationPage
    {
        private List<MonthInfo> mon = new List<MonthInfo>();
        public HistoryDel()
        {
            InitializeComponent();
            this.DataContext = App.ViewMode;   
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            DisplayInfo.Display.Init(e.Content as PhoneApplicationPage);
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// Walks depth-first and stops descending at a CheckBox, so boxes nested inside another
        /// CheckBox are not reached.
        /// </summary>
        void SearchVisualTree(DependencyObject targetElement, bool select)
        {
            var count = VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0)
                return;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(targetElement, i);
                if (child is CheckBox)
                    (child as CheckBox).IsChecked = select;
                else
                    SearchVisualTree(child, select);
            }
        }

        private void delAll_Checked(object sender, RoutedEventArgs e)
        {
            SearchVisualTree(monlist, true);
        }

        private void delAll_Unchecked(object sender, RoutedEventArgs e)
        {
            SearchVisualTree(monlist, false);
        }
        /// <summary>
        /// Reads the year from characters 0 to 3 and the month from 5 to 6, matching a four-digit
        /// year, one separator character and a two-digit month; it throws if the string is shorter
        /// or those characters are not digits.
        /// </summary>
        private DateTime StringToDate(string str)
        {
           return new DateTime(Convert.ToInt16( str.Substring(0, 4)), Convert.ToInt16( str.Substring(5, 2)), 1);
        }

        void SearchVisualTreedel(DependencyObject targetElement)
        {
                var count = VisualTreeHelper.GetChildrenCount(targetElement);
                if (count == 0)
                    return;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(targetElement, i);
                    if (child is CheckBox)
                    {
                        CheckBox cbox = child as CheckBox;
                        if (cbox.IsChecked == true)
                        {
                            // The box's DataContext is taken as the MonthInfo it was bound to; an
                            // item of another type adds null.
                            mon.Add(cbox.DataContext as MonthInfo);
                        }
                    }
                    else
                        SearchVisualTreedel(child);
                }
        }
        private void OnDoneClick(object sender, EventArgs e)
        {
            // Cleared first so repeated clicks do not collect the same month twice.
            mon.Clear();
              SearchVisualTreedel(monlist);
            if (mon.Count == 0)
            {
                MessageBox.Show("请选择要删除的月份！");
                return;
            }
            if (MessageBox.Show("确定删除数据？数据删除后不可恢复！", "删除", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                foreach (var item in mon)
                {
                    // The null first argument and false flag go to DeleteItems unchanged for every
                    // month.
                    App.ViewMode.DeleteItems(null,item,false);
                }
                 
                mon.Clear();
                // Resets the select-all box for the next selection.
                delAll.IsChecked = false;
                DisplayInfo.Display.SetDisplayInfo("数据删除成功");
            }
        }
    }
}
