// Stand-in for the FK generic repository: the rows of one table of the in-memory database, the table being
// the database's public List<T>, or one kept here for a T that has none. Reads and writes copy the rows.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class GenericRepository<T> : IGenericRepository<T> where T : class
    {
        private static readonly ConcurrentDictionary<(InMemoryDatabase, Type), IList> OwnTables = new ConcurrentDictionary<(InMemoryDatabase, Type), IList>();
        private static readonly PropertyInfo[] Keys = KeyColumns();
        private readonly List<T> table;

        public GenericRepository(InMemoryDatabase db)
        {
            table = (List<T>)(typeof(InMemoryDatabase).GetProperties().FirstOrDefault(p => p.PropertyType == typeof(List<T>))?.GetValue(db)
                ?? OwnTables.GetOrAdd((db, typeof(T)), _ => new List<T>()));
        }

        public List<T> Read(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null)
        {
            lock (table)
            {
                IEnumerable<T> rows = filter == null ? table : table.Where(filter.Compile());
                if (orderBy != null)
                {
                    rows = orderBy(rows.AsQueryable());
                }
                return rows.Select(InMemoryDatabase.Copy).ToList();
            }
        }

        public T ReadByPK(params object[] keys)
        {
            lock (table)
            {
                var row = table.FirstOrDefault(r => HasKey(r, keys));
                return row == null ? null : InMemoryDatabase.Copy(row);
            }
        }

        public T Create(T entity)
        {
            lock (table)
            {
                if (Keys.Length == 1 && Keys[0].PropertyType == typeof(int) && (int)Keys[0].GetValue(entity) == 0)
                {
                    Keys[0].SetValue(entity, table.Select(r => (int)Keys[0].GetValue(r)).DefaultIfEmpty().Max() + 1);
                }
                if (Keys.Length > 0 && table.Any(r => HasKey(r, KeyOf(entity))))
                {
                    throw new InvalidOperationException($"Wiersz o kluczu ({string.Join(", ", KeyOf(entity))}) już istnieje.");
                }
                table.Add(InMemoryDatabase.Copy(entity));
                return InMemoryDatabase.Copy(entity);
            }
        }

        public void Create(List<T> entities)
        {
            entities.ForEach(e => Create(e));
        }

        public void Update(T entity)
        {
            lock (table)
            {
                var index = table.FindIndex(r => HasKey(r, KeyOf(entity)));
                if (index < 0)
                {
                    throw new InvalidOperationException($"Brak wiersza o kluczu ({string.Join(", ", KeyOf(entity))}).");
                }
                table[index] = InMemoryDatabase.Copy(entity);
            }
        }

        public void Update(List<T> entities)
        {
            entities.ForEach(Update);
        }

        public void DeleteByPK(params object[] keys)
        {
            lock (table)
            {
                table.RemoveAll(r => HasKey(r, keys));
            }
        }

        /// <summary>
        /// The [Key] properties in declaration order, else the property Id.
        /// </summary>
        private static PropertyInfo[] KeyColumns()
        {
            var keys = typeof(T).GetProperties().Where(p => p.IsDefined(typeof(KeyAttribute))).OrderBy(p => p.MetadataToken).ToArray();
            return keys.Length > 0 ? keys : typeof(T).GetProperties().Where(p => p.Name == "Id").ToArray();
        }

        private static object[] KeyOf(T row)
        {
            return Keys.Select(k => k.GetValue(row)).ToArray();
        }

        private static bool HasKey(T row, object[] keys)
        {
            if (keys == null || keys.Length != Keys.Length)
            {
                throw new ArgumentException($"Klucz tabeli {typeof(T).Name} ma {Keys.Length} kolumn.");
            }
            return Keys.Select((k, i) => keys[i] != null && Equals(k.GetValue(row), ToKeyType(keys[i], k.PropertyType))).All(b => b);
        }

        private static object ToKeyType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
