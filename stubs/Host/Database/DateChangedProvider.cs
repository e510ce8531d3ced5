// Stand-in for the host's year switch: sets the current year of the in-memory database and tells the listeners.
using System;
using Sage.PL.FK.Api.Interfaces;

namespace FK.Host.Database
{
    public class DateChangedProvider : IDateChangedProvider
    {
        private readonly InMemoryDatabase db;

        public DateChangedProvider(InMemoryDatabase db)
        {
            this.db = db;
        }

        public event Action YearChanged;

        public void ChangeYear(int yearId)
        {
            db.CurrentYearId = yearId;
            YearChanged?.Invoke();
        }
    }
}
