/*
 * Maps two LINQ to SQL tables. MoneyInfo rows carry an amount, a description, a date, an IsOut
 * flag and a type string, while MonthInfo rows carry only a month date. Both classes key rows by a
 * database-generated integer and carry a hidden version column. Every setter compares the new
 * value with the stored field and, only on a real change, raises PropertyChanging before writing
 * and PropertyChanged after, so the data context's change tracker and any bindings see each edit
 * in that order.
 */
namespace WalletAccountant.MyModel
{
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;

    [Table]
    public class MoneyInfo : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// LINQ to SQL updates this version column on each write and checks it on update, so a row
        /// changed since it was read makes SubmitChanges fail with a conflict instead of
        /// overwriting it.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        private int itemId;

        /// <summary>
        /// The database assigns this identity key, and AutoSync.OnInsert copies the generated value
        /// back into ItemId once the insert is submitted, so a new object reads 0 until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ItemId
        {
            get
            {
                return this.itemId;
            }
            set
            {
                // An equal value returns without notifying, so reassigning the same id marks
                // nothing as changed.
                if (this.itemId != value)
                {
                    this.NotifyPropertyChanging("ItemId");
                    this.itemId = value;
                    this.NotifyPropertyChanged("ItemId");
                }
            }
        }

        private double money;
        [Column]
        public double Money
        {
            get
            {
                return this.money;
            }
            set
            {
                // This is an exact double comparison: 0.1 + 0.2 differs from 0.3 in binary, so
                // assigning one where the other is stored still raises both events.
                if (this.money != value)
                {
                    this.NotifyPropertyChanging("Money");
                    this.money = value;
                    this.NotifyPropertyChanged("Money");
                }
            }
        }

        private string describe;
        [Column]
        public string Describe
        {
            get
            {
                return this.describe;
            }
            set
            {
                // String inequality compares contents, so an equal but separate string raises no
                // events, while going from null to empty does raise them.
                if (this.describe != value)
                {
                    this.NotifyPropertyChanging("Describe");
                    this.describe = value;
                    this.NotifyPropertyChanged("Describe");
                }
            }
        }
        private DateTime date;
        [Column]
        public DateTime Date
        {
            get
            {
                return this.date;
            }
            set
            {
                // DateTime equality compares ticks only, so a value that differs just in Kind
                // counts as unchanged.
                if (this.date != value)
                {
                    this.NotifyPropertyChanging("Date");
                    this.date = value;
                    this.NotifyPropertyChanged("Date");
                }
            }
        }
        private bool isOut;
        [Column]
        public bool IsOut
        {
            get
            {
                return this.isOut;
            }
            set
            {
                if (this.isOut != value)
                {
                    this.NotifyPropertyChanging("IsOut");
                    this.isOut = value;
                    this.NotifyPropertyChanged("IsOut");
                }
            }
        }
        private string type;
        [Column]

        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                if (value != this.type)
                {
                    this.NotifyPropertyChanging("Type");
                    this.type = value;
                    this.NotifyPropertyChanged("Type");
                }

            }

        }


        /// <summary>
        /// Raised after the field is written, and the null check skips raising it when nothing is
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Raised before the field is written so the change tracker can record the old state, which
        /// is why it stays ahead of the assignment in every setter.
        /// </summary>
        private void NotifyPropertyChanging(string propertyName)
        {
            if (null != PropertyChanging)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }

    [Table]
    public class MonthInfo : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        [Column(IsVersion = true)]
        private Binary _version;

        private int itemId;

        /// <summary>
        /// Works as in MoneyInfo: the database generates this key and it is filled in only after
        /// insertion.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ItemId
        {
            get
            {
                return this.itemId;
            }
            set
            {
                if (this.itemId != value)
                {
                    this.NotifyPropertyChanging("ItemId");
                    this.itemId = value;
                    this.NotifyPropertyChanged("ItemId");
                }
            }
        }

        /// <summary>
        /// The whole DateTime is stored untrimmed, so callers decide which parts of it identify the
        /// month.
        /// </summary>
        private DateTime month;
        [Column]
        public DateTime Month
        {
            get
            {
                return this.month;
            }
            set
            {
                if (this.month != value)
                {
                    this.NotifyPropertyChanging("Month");
                    this.month = value;
                    this.NotifyPropertyChanged("Month");
                }
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private void NotifyPropertyChanging(string propertyName)
        {
            if (null != PropertyChanging)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
