// Stand-in for the application's database transactions: a plain scope (the in-memory tables need no commit or rollback).
namespace Sage.PL.App.Interfaces.Transactions
{
    public class DbTransactionFactory : IDbTransactionFactory
    {
        public IDbTransactionScope BeginTransaction()
        {
            return new Scope();
        }

        private class Scope : IDbTransactionScope
        {
            public void Commit()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
