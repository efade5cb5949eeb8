/*
 * LINQ to SQL context opened with the given connection string, exposing MoneyInfo and MonthInfo
 * rows as two tables.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Data.Linq;
using System.Data.Linq.Mapping;
namespace WalletAccountant.MyModel
{
    public class DBContext:DataContext
    {
        public DBContext(string DBconnectStr) : base(DBconnectStr) { }
        public Table<MoneyInfo> MoneyItems;
        public Table<MonthInfo> MonthItems;
   
    }
}
