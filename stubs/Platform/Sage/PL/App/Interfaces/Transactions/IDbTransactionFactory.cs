// Stand-in for the application's database transactions.
using System;

namespace Sage.PL.App.Interfaces.Transactions
{
    public interface IDbTransactionFactory
    {
        IDbTransactionScope BeginTransaction();
    }

    public interface IDbTransactionScope : IDisposable
    {
        void Commit();
    }
}
