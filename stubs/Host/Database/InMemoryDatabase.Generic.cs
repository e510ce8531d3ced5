// The in-memory database: one table per row type, for the generic repository.
using System;
using System.Collections.Generic;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        private readonly Dictionary<Type, object> tables = new Dictionary<Type, object>();

        public List<T> Table<T>()
        {
            lock (tables)
            {
                if (!tables.TryGetValue(typeof(T), out var table))
                    tables[typeof(T)] = table = new List<T>();
                return (List<T>)table;
            }
        }
    }
}
