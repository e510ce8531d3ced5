// Stand-in for the users module's login service.
using System;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface ILoginService
    {
        event EventHandler UserLoggedOff;
    }
}
