/*
 * Builds one CountMode row per month in App.ViewMode.AllMonth from database totals, binds the rows
 * to mylist, and shows the grand totals across all months.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using WalletAccountant.MyModel;
using WalletAccountant.Converter;
namespace WalletAccountant
{
    public partial class HistoryAll : PhoneApplicationPage
    {
         /// <summary>
         /// Both start at zero and accumulate over every month in the constructor loop.
         /// </summary>
         private double allIn, allOut;
         private List<CountMode> list = new List<CountMode>();
        public HistoryAll()
        {
            InitializeComponent();
               

            foreach (var item in App.ViewMode.AllMonth)
            {
                    double monthOut=App.ViewMode.CountAllFromDB(true,item.Month);
                            allOut += monthOut;

                  double monthIn = App.ViewMode.CountAllFromDB(false, item.Month);
                    allIn += monthIn;
                    list.Add(new CountMode
                           {
                               AllIn = monthIn,
                               AllOut = monthOut,
                               AllLeft = monthIn - monthOut,
                               Date = item.Month.ToString("yyyy年MM月")
                           });
            }
            mylist.ItemsSource = list;
            // The balance shown is derived from the summed totals, not from the per-month AllLeft
            // values.
            all.Text="总收入：" + allIn.ToString() + "\n总支出：" + allOut.ToString() + "\n总节余：" + (allIn - allOut).ToString();
        }
    }
}
