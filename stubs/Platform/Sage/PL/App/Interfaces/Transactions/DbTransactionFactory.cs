// Stand-in for the application's database transactions: counts begun and committed scopes (the in-memory tables need no rollback).
namespace Sage.PL.App.Interfaces.Transactions
{
    public class DbTransactionFactory : IDbTransactionFactory
    {
        public int Begun { get; private set; }
        public int Committed { get; private set; }

        public IDbTransactionScope BeginTransaction()
        {
            Begun++;
            return new Scope(this);
        }

        private class Scope : IDbTransactionScope
        {
            private readonly DbTransactionFactory factory;

            public Scope(DbTransactionFactory factory)
            {
                this.factory = factory;
            }

            public void Commit()
            {
                factory.Committed++;
            }

            public void Dispose()
            {
            }
        }
    }
}
