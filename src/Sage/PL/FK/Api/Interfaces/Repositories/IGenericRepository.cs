using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	/// <summary>
	/// The rows of one table, T being the row.
	/// </summary>
	public interface IGenericRepository<T> where T : class
	{
		T ReadByPK(int yearId, int? id);
		List<T> Read(Expression<Func<T, bool>> predicate, object options = null);
	}
}
