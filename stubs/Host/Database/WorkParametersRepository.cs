// Stand-in for the FK work-parameters repository: reports each change of the in-memory work parameters.
using System;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class WorkParametersRepository : IWorkParametersRepository
    {
        public WorkParametersRepository(InMemoryDatabase db)
        {
            db.WorkParameters.Changed += name => WorkParametersChanged?.Invoke(this, new WorkParametersChangedEventArgs { ParameterName = name });
        }

        public event EventHandler<WorkParametersChangedEventArgs> WorkParametersChanged;
    }
}
