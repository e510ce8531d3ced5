using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// Rows of one table. The key columns are the properties marked [Key], in declaration order
    /// (else Id); a single int key left 0 is assigned on Create.
    /// </summary>
    public interface IGenericRepository<T> where T : class
    {
        List<T> Read(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null);

        T ReadByPK(params object[] keys);

        T Create(T entity);

        void Create(List<T> entities);

        void Update(T entity);

        void Update(List<T> entities);

        void DeleteByPK(params object[] keys);
    }
}
