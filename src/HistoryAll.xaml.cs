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
         /// Running totals across all months, summed while the per-month rows are built.
         /// </summary>
         private double allIn, allOut;
         private List<CountMode> list = new List<CountMode>();
        public HistoryAll()
        {
            InitializeComponent();
               

            // Totals are read from the database once in the constructor, so the page shows figures
            // as of its creation.
            foreach (var item in App.ViewMode.AllMonth)
            {
                    double outtime=App.ViewMode.CountAllFromDB(true,item.Month);
                            allOut += outtime;

                  double intime = App.ViewMode.CountAllFromDB(false, item.Month);
                    allIn += intime;
                    list.Add(new CountMode
                           {
                               AllIn = intime,
                               AllOut = outtime,
                               AllLeft = intime - outtime,
                               Date = item.Month.ToString("yyyy年MM月")
                           });
            }
            mylist.ItemsSource = list;
            all.Text="总收入：" + allIn.ToString() + "\n总支出：" + allOut.ToString() + "\n总节余：" + (allIn - allOut).ToString();
        }
    }
}
