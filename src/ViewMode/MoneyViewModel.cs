/*
 * Keeps observable collections of money records and month entries in step with a LINQ to SQL
 * DBContext so bound views update as data changes. Loads fill the collections with newest-first
 * query results, and add and delete methods submit to the database first and then patch the
 * matching collection in place. Date sets the one-month window for loading records, and
 * CountAllFromDB takes its month as a parameter. A collection must be loaded or assigned before
 * any method that adds to, removes from or sums it, or a null reference is hit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using WalletAccountant.MyModel;


namespace WalletAccountant.ViewMode
{
    public class MoneyViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime Date { get; set; }

        #region 

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match the
        /// property's name exactly or bindings won't refresh.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 初始化链接
        /// </summary>
        public MoneyViewModel(string dbConnecting)
        {
            // The context is created once here and shared by every query and submit below.
            dbContext = new DBContext(dbConnecting);
        }

        #endregion

        #region 操作的数据类
        public DBContext dbContext;
        #endregion

        #region 构造函数

        #region 

        /// <summary>
        /// 全部流水
        /// </summary>
        private ObservableCollection<MoneyInfo> allMoney;

        /// <summary>
        /// Assigning a new collection raises the notification so bindings switch to it, while Add
        /// and Remove on the existing one notify through CollectionChanged instead.
        /// </summary>
        public ObservableCollection<MoneyInfo> AllMoney
        {
            get
            {
                return allMoney;
            }
            set
            {
                allMoney = value;
                NotifyPropertyChanged("AllMoney");
            }
        }

        /// <summary>
        /// 全部支出流水
        /// </summary>
        private ObservableCollection<MoneyInfo> allMoneyOut;

        public ObservableCollection<MoneyInfo> AllMoneyOut
        {
            get
            {
                return allMoneyOut;
            }
            set
            {
                allMoneyOut = value;
                NotifyPropertyChanged("AllMoneyOut");
            }
        }

        /// <summary>
        /// 全部收入流水
        /// </summary>
        private ObservableCollection<MoneyInfo> allMoneyIn;

        public ObservableCollection<MoneyInfo> AllMoneyIn
        {
            get
            {
                return allMoneyIn;
            }
            set
            {
                allMoneyIn = value;
                NotifyPropertyChanged("AllMoneyIn");
            }
        }

        /// <summary>
        /// 全部月份
        /// </summary>
        private ObservableCollection<MonthInfo> allMonth;

        public ObservableCollection<MonthInfo> AllMonth
        {
            get
            {
                return allMonth;
            }
            set
            {
                allMonth = value;
                NotifyPropertyChanged("AllMonth");
            }
        }
        #endregion

        #region 获取所有的列表信息

        /// <summary>
        /// Load Collection
        /// </summary>
        public void LoadCollectionsFromDB(DateTime? date, bool isMonth)
        {
            // When isMonth is false nothing is loaded and AllMonth keeps its previous value.
            if (isMonth)
            {
                // Descending order puts the latest month first, which the insertion step in
                // AddItems relies on to keep order.
                var monthItems = from MonthInfo moninfo in dbContext.MonthItems orderby moninfo.Month descending select moninfo;
                AllMonth = new ObservableCollection<MonthInfo>(monthItems);
            }
        }
        #endregion

        #region 增加

        /// <summary>
        /// 增加
        /// </summary>
        public void AddItems(MoneyInfo money, MonthInfo month)
        {
            // The money record and the month are handled independently, so either or both may be
            // null and each non-null one is submitted in its own SubmitChanges.
            if (money != null)
            {
                //插入到数据中
                dbContext.MoneyItems.InsertOnSubmit(money);
                dbContext.SubmitChanges();

                //插入到容器中
                AllMoney.Add(money);
            }

            //直接创建月账
            if (month != null)
            {
                //插入到数据中
                dbContext.MonthItems.InsertOnSubmit(month);
                dbContext.SubmitChanges();

                //插入到容器中
                AllMonth.Add(month);

                //冒泡排序
                for (int i = 0; i < AllMonth.Count; i++)
                {
                    // The new month was appended at the end, so this finds the first slot whose
                    // month is not later, shifts the rest right over the appended copy and drops
                    // the month there. Example: [Mar, Jan] plus Feb becomes [Mar, Jan, Feb]; at
                    // i=1 Feb >= Jan, Jan moves to index 2 and Feb goes to index 1, giving [Mar,
                    // Feb, Jan]. If no earlier slot matches, the loop reaches the appended item
                    // itself, which compares equal, so it stays at the end.
                    if (month.Month >= AllMonth[i].Month)
                    {
                        for (int j = AllMonth.Count - 1; j > i; j--)
                        {
                            AllMonth[j] = AllMonth[j - 1];
                        }
                        AllMonth[i] = month;
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Load Collection
        /// </summary>
        public void LoadCollectionFromDB(bool isOut)
        {
            // The window runs from Date up to but not including the same day a month later, and
            // the query runs only when the collection constructor enumerates it.
            var queryItems = from MoneyInfo minfo in dbContext.MoneyItems
                             where minfo.IsOut == isOut && (minfo.Date >= Date && minfo.Date < Date.AddMonths(1))
                             orderby minfo.Date descending
                             select minfo;
            if (isOut)
            {
                AllMoneyOut = new ObservableCollection<MoneyInfo>(queryItems);
            }
            else
            {
                AllMoneyIn = new ObservableCollection<MoneyInfo>(queryItems);
            }
        }

        /// <summary>
        /// 增加开支流水
        /// </summary>
        public void AddItemsMoneyOutAndIn(MoneyInfo money, bool isOut)
        {
            //插入到数据库
            dbContext.MoneyItems.InsertOnSubmit(money);
            // The record is stored in the database before the collection is touched, so a failing
            // submit leaves the collection unchanged.
            dbContext.SubmitChanges();

            //插入到容器中
            if (isOut)
            {
                AllMoneyOut.Add(money);

                //冒泡排序
                for (int i = 0; i < AllMoneyOut.Count; i++)
                {
                    // Same newest-first insertion as for months, keyed on Date; a record dated
                    // equal to an existing one goes in front of it.
                    if (money.Date >= AllMoneyOut[i].Date)
                    {
                        for (int j = AllMoneyOut.Count - 1; j > i; j--)
                        {
                            AllMoneyOut[j] = AllMoneyOut[j - 1];
                        }
                        AllMoneyOut[i] = money;
                        break;
                    }
                }
            }
            else
            {
                AllMoneyIn.Add(money);

                //冒泡排序
                for (int i = 0; i < AllMoneyIn.Count; i++)
                {
                    if (money.Date >= AllMoneyIn[i].Date)
                    {
                        for (int j = AllMoneyIn.Count - 1; j > i; j--)
                        {
                            AllMoneyIn[j] = AllMoneyIn[j - 1];
                        }
                        AllMoneyIn[i] = money;
                        break;
                    }

                }
            }

        }

        /// <summary>
        /// 增加收入流水
        /// </summary>
        public void AddItemsMoneyIn(MoneyInfo money)
        {
            //插入到数据库
            dbContext.MoneyItems.InsertOnSubmit(money);
            // Unlike AddItemsMoneyOutAndIn this only appends, so AllMoneyIn is not kept in date
            // order.
            dbContext.SubmitChanges();

            //插入到容器中
            AllMoneyIn.Add(money);
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteItems(MoneyInfo money, MonthInfo month, bool isOut)
        {
            // Deleting a month removes every record dated within that month, incomes and outgoings
            // alike, in one submit, then returns without using money or isOut; AllMoneyOut and
            // AllMoneyIn are not updated here.
            if (month != null)
            {
                //清空月份容器中的信息
                AllMonth.Remove(month);

                //清空月份下的流水
                dbContext.MonthItems.DeleteOnSubmit(month);

                var items = from MoneyInfo m in dbContext.MoneyItems where m.Date >= month.Month && m.Date < month.Month.AddMonths(1) select m;

                dbContext.MoneyItems.DeleteAllOnSubmit(items);

                dbContext.SubmitChanges();
                return;
            }

            //从容器中删除
            if (isOut)
            {
                // Remove returns false when the item isn't in the collection, but the database
                // delete below still runs.
                AllMoneyOut.Remove(money);
            }
            else
            {
                AllMoneyIn.Remove(money);
            }

            //移除数据库中Item
            dbContext.MoneyItems.DeleteOnSubmit(money);
            dbContext.SubmitChanges();

        }

        #endregion

        #region 计算总共消费总量

        /// <summary>
        /// 计算总消费
        /// </summary>
        /// <returns></returns>
        public double CountAllFromDB(bool isOut, DateTime date)
        {
            // Casting to double? lets Sum return null when no rows match, and ?? turns that into
            // 0; with a non-nullable sum, an empty match would fail when the null result is
            // converted.
            return (from MoneyInfo n in dbContext.MoneyItems where n.IsOut == isOut && (n.Date >= date && n.Date < date.AddMonths(1)) select (double?)n.Money).Sum() ?? 0;
        }

        /// <summary>
        /// 计算总消费
        /// </summary>
        /// <returns></returns>
        public double CountAll(bool isOut, int type)
        {
            // Sums the in-memory collections rather than the database, so the result reflects
            // whatever was last loaded or added. Type 0 totals every entry and other codes total
            // one category label; an unknown code returns 0.
            if (isOut)
            {
                switch (type)
                {
                    case 0: return (from MoneyInfo n in this.AllMoneyOut where n.IsOut == isOut select n.Money).Sum();
                    case 1: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "餐饮" select n.Money).Sum();
                    case 2: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "服饰" select n.Money).Sum();
                    case 3: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "交通" select n.Money).Sum();
                    case 4: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "医疗" select n.Money).Sum();
                    case 5: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "日杂" select n.Money).Sum();
                    case 6: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "通信" select n.Money).Sum();
                    case 7: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "投资" select n.Money).Sum();
                    case 8: return (from MoneyInfo n in this.AllMoneyOut where n.Type == "其它" select n.Money).Sum();
                    default: return 0;
                }
            }
            else
            {
                switch (type)
                {
                    // Income codes run only 0 to 3, so a code valid for outgoings such as 5
                    // returns 0 here.
                    case 0: return (from MoneyInfo n in this.AllMoneyIn where n.IsOut == isOut select n.Money).Sum();
                    case 1: return (from MoneyInfo n in this.AllMoneyIn where n.Type == "工资" select n.Money).Sum();
                    case 2: return (from MoneyInfo n in this.AllMoneyIn where n.Type == "投资" select n.Money).Sum();
                    case 3: return (from MoneyInfo n in this.AllMoneyIn where n.Type == "其它" select n.Money).Sum();
                    default: return 0;
                }
            }
        }
        #endregion
        #endregion
    }
}
