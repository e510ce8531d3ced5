/*
 * Supplies default KSeF loading choices: cost invoices are included only when the permissions
 * manager grants the KSEF_COSTINVOICES operation, while trading invoices are always included.
 */
using Sage.PL.Users.Interfaces.DTO;
using Sage.PL.Users.Interfaces.Services;
using Symfonia.Business.Cloud.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
  public class KSeFDefaultLoadParameters : IKSeFDefaultLoadParameters
  {
    private readonly IPermissionsManager _permissionsManager;

    public KSeFDefaultLoadParameters(IPermissionsManager permissionsManager)
    {
      _permissionsManager = permissionsManager;
    }

    /// <summary>
    /// <see cref="KSeFOperation.Cost"/>
    /// </summary>
    public bool IsCost()
    {
      return _permissionsManager.VerifyAccess(new OperationId("KSEF_COSTINVOICES")) ? true : false;
    }

    /// <summary>
    /// Always true
    /// </summary>
    public bool IsTrading()
    {
      return true;
    }
  }
}
