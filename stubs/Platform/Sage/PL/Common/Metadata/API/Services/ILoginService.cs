// Stand-in for the platform's sign-in service.
using System;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface ILoginService
    {
        event EventHandler UserLoggedOff;
    }
}
