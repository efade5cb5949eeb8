// Stand-in for the phone platform: isolated storage settings and LINQ to SQL, which on the phone
// runs over SQL Server Compact; here it hands on to SQLite through Microsoft.Data.Sqlite.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace System.IO.IsolatedStorage
{
    /// <summary>The folder that stands for the phone's isolated storage; tests point it elsewhere.</summary>
    internal static class Isostore
    {
        internal static string Folder = "isostore";
    }

    /// <summary>Kept in a file of the isolated storage folder, written on each change.</summary>
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings settings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file = Path.Combine(Isostore.Folder, "__ApplicationSettings");

        IsolatedStorageSettings()
        {
            if (!File.Exists(file)) return;
            // Only string and bool values come back from the file; any other kind of stored value
            // makes GetBoolean throw when the settings are read again. The phone's settings keep
            // any serializable type.
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                values[pair.Key] = pair.Value.ValueKind == JsonValueKind.String ? (object)pair.Value.GetString() : pair.Value.GetBoolean();
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return settings ?? (settings = new IsolatedStorageSettings()); }
        }

        /// <summary>A new start of the app reads the file again.</summary>
        internal static void Reload() { settings = null; }

        public bool Contains(string key) { return values.ContainsKey(key); }

        public bool TryGetValue<T>(string key, out T value)
        {
            object found;
            bool ok = values.TryGetValue(key, out found) && found is T;
            value = ok ? (T)found : default(T);
            return ok;
        }

        public object this[string key]
        {
            get { return values[key]; }
            // Every assignment writes the whole file at once, whereas the phone's settings are
            // written only by Save or when the app closes.
            set
            {
                values[key] = value;
                Save();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Isostore.Folder);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }
}

namespace System.Data.Linq.Mapping
{
    public enum AutoSync { Default, Always, Never, OnInsert, OnUpdate }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool IsVersion { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
    }
}

namespace System.Data.Linq
{
    using System.Data.Linq.Mapping;

    public sealed class Binary
    {
        readonly byte[] bytes;
        public Binary(byte[] value) { bytes = (byte[])value.Clone(); }
        public byte[] ToArray() { return (byte[])bytes.Clone(); }
    }

    /// <summary>
    /// The table is only IEnumerable here, so Where, OrderBy and similar operators run in memory
    /// over every row read back. LINQ to SQL's table is IQueryable and sends such queries to the
    /// database.
    /// </summary>
    public sealed class Table<TEntity> : IEnumerable<TEntity> where TEntity : class
    {
        readonly DataContext context;
        internal Table(DataContext context) { this.context = context; }

        public void InsertOnSubmit(TEntity entity) { context.Inserts.Add(entity); }

        public void DeleteOnSubmit(TEntity entity)
        {
            if (!context.Tracked.ContainsValue(entity)) throw new InvalidOperationException("Cannot remove an entity that has not been attached.");
            if (!context.Deletes.Contains(entity)) context.Deletes.Add(entity);
        }

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (var entity in entities.ToList()) DeleteOnSubmit(entity);
        }

        /// <summary>Each query reads the rows back from the file.</summary>
        public IEnumerator<TEntity> GetEnumerator() { return context.Read(typeof(TEntity)).Cast<TEntity>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Tables and columns come from the mapping attributes; the entities that it hands out or
    /// inserts are tracked by key, and only a tracked one can be deleted.
    /// </summary>
    public class DataContext : IDisposable
    {
        readonly string connection, file;
        internal readonly Dictionary<string, object> Tracked = new Dictionary<string, object>();
        internal readonly List<object> Inserts = new List<object>(), Deletes = new List<object>();

        public DataContext(string fileOrConnection)
        {
            var builder = new SqliteConnectionStringBuilder(fileOrConnection.Replace("isostore:", Isostore.Folder)) { Pooling = false };
            file = builder.DataSource;
            connection = builder.ToString();
            foreach (var field in Tables())
                field.SetValue(this, Activator.CreateInstance(field.FieldType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null));
        }

        IEnumerable<FieldInfo> Tables()
        {
            return GetType().GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>));
        }

        static string TableName(Type type)
        {
            var table = type.GetCustomAttribute<TableAttribute>();
            return "[" + (table.Name ?? type.Name) + "]";
        }

        // The mapping of each entity type, read from its attributes once.
        static readonly Dictionary<Type, List<Tuple<MemberInfo, ColumnAttribute>>> mappings = new Dictionary<Type, List<Tuple<MemberInfo, ColumnAttribute>>>();

        static List<Tuple<MemberInfo, ColumnAttribute>> Columns(Type type)
        {
            List<Tuple<MemberInfo, ColumnAttribute>> columns;
            if (!mappings.TryGetValue(type, out columns))
                mappings[type] = columns = type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.GetCustomAttribute<ColumnAttribute>() != null)
                    .Select(m => Tuple.Create(m, m.GetCustomAttribute<ColumnAttribute>())).ToList();
            return columns;
        }

        static string ColumnName(Tuple<MemberInfo, ColumnAttribute> column) { return "[" + (column.Item2.Name ?? column.Item1.Name) + "]"; }
        static Type TypeOf(MemberInfo member) { return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType; }
        static object Get(MemberInfo member, object entity) { return member is PropertyInfo ? ((PropertyInfo)member).GetValue(entity) : ((FieldInfo)member).GetValue(entity); }

        static void Set(MemberInfo member, object entity, object value)
        {
            if (member is PropertyInfo) ((PropertyInfo)member).SetValue(entity, value);
            else ((FieldInfo)member).SetValue(entity, value);
        }

        static string Key(object entity)
        {
            var key = Columns(entity.GetType()).Single(c => c.Item2.IsPrimaryKey);
            return entity.GetType().Name + ":" + Get(key.Item1, entity);
        }

        public bool DatabaseExists() { return File.Exists(file); }

        public void CreateDatabase()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            Execute(command =>
            {
                foreach (var field in Tables())
                {
                    var type = field.FieldType.GetGenericArguments()[0];
                    command.CommandText = "CREATE TABLE " + TableName(type) + " (" + string.Join(", ", Columns(type).Select(c => ColumnName(c) + " " + SqlType(c))) + ")";
                    command.ExecuteNonQuery();
                }
            });
        }

        static string SqlType(Tuple<MemberInfo, ColumnAttribute> column)
        {
            if (column.Item2.IsPrimaryKey && column.Item2.IsDbGenerated) return "INTEGER PRIMARY KEY AUTOINCREMENT";
            var type = TypeOf(column.Item1);
            return type == typeof(int) || type == typeof(bool) ? "INTEGER" : type == typeof(double) ? "REAL" : type == typeof(Binary) ? "BLOB" : "TEXT";
        }

        /// <summary>
        /// Only pending inserts and deletes are written. Changes made to the members of an entity
        /// that is already tracked never reach the file, unlike LINQ to SQL, which updates changed
        /// rows on SubmitChanges.
        /// </summary>
        public void SubmitChanges()
        {
            Execute(command =>
            {
                foreach (var entity in Inserts)
                {
                    var columns = Columns(entity.GetType()).Where(c => !c.Item2.IsDbGenerated).ToList();
                    command.Parameters.Clear();
                    for (int i = 0; i < columns.Count; i++)
                    {
                        var value = Get(columns[i].Item1, entity);
                        command.Parameters.AddWithValue("$p" + i, value is Binary ? ((Binary)value).ToArray() : value ?? DBNull.Value);
                    }
                    command.CommandText = "INSERT INTO " + TableName(entity.GetType()) + " (" + string.Join(", ", columns.Select(ColumnName))
                        + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "$p" + i)) + "); SELECT last_insert_rowid()";
                    long id = (long)command.ExecuteScalar();
                    foreach (var generated in Columns(entity.GetType()).Where(c => c.Item2.IsDbGenerated && c.Item2.AutoSync == AutoSync.OnInsert))
                        Set(generated.Item1, entity, Convert.ChangeType(id, TypeOf(generated.Item1)));
                }
                foreach (var entity in Deletes)
                {
                    var key = Columns(entity.GetType()).Single(c => c.Item2.IsPrimaryKey);
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("$key", Get(key.Item1, entity));
                    command.CommandText = "DELETE FROM " + TableName(entity.GetType()) + " WHERE " + ColumnName(key) + " = $key";
                    command.ExecuteNonQuery();
                }
            });
            foreach (var entity in Inserts) Tracked[Key(entity)] = entity;
            foreach (var entity in Deletes) Tracked.Remove(Key(entity));
            Inserts.Clear();
            Deletes.Clear();
        }

        /// <summary>All rows of the type's table; a row already handed out comes back as the same entity.</summary>
        internal List<object> Read(Type type)
        {
            var rows = new List<object>();
            var columns = Columns(type);
            Execute(command =>
            {
                command.CommandText = "SELECT " + string.Join(", ", columns.Select(ColumnName)) + " FROM " + TableName(type);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var entity = Activator.CreateInstance(type);
                        for (int i = 0; i < columns.Count; i++)
                            if (!reader.IsDBNull(i)) Set(columns[i].Item1, entity, FromDb(reader.GetValue(i), TypeOf(columns[i].Item1)));
                        object known;
                        string key = Key(entity);
                        if (Tracked.TryGetValue(key, out known)) entity = known;
                        else Tracked[key] = entity;
                        rows.Add(entity);
                    }
            });
            return rows;
        }

        static object FromDb(object value, Type type)
        {
            if (type == typeof(DateTime)) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return (long)value != 0;
            if (type == typeof(Binary)) return new Binary((byte[])value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        void Execute(Action<SqliteCommand> work)
        {
            using (var db = new SqliteConnection(connection))
            {
                db.Open();
                using (var transaction = db.BeginTransaction())
                using (var command = db.CreateCommand())
                {
                    command.Transaction = transaction;
                    work(command);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The body is empty because no connection is held between calls: each Execute opens and
        /// closes its own. LINQ to SQL's Dispose releases the context's connection.
        /// </summary>
        public void Dispose() { }
    }
}
