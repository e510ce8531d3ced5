// Stand-in for the FK generic repository: the rows of the in-memory table of T, keyed by (YearId, Id).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class GenericRepository<T> : IGenericRepository<T> where T : class
    {
        private readonly InMemoryDatabase db;

        public GenericRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public T ReadByPK(int yearId, int? id)
        {
            return db.Table<T>().FirstOrDefault(r => Equals(Key(r, "YearId"), yearId) && Equals(Key(r, "Id"), id));
        }

        public List<T> Read(Expression<Func<T, bool>> predicate, object options = null)
        {
            return db.Table<T>().Where(predicate.Compile()).ToList();
        }

        private static int? Key(T row, string name)
        {
            return Convert.ToInt32(typeof(T).GetProperty(name).GetValue(row));
        }
    }
}
