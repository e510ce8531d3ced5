using Sage.PL.Common.Interfaces.CardIndex;

namespace Sage.PL.FK.Api.Interfaces.Providers
{
	/// <summary>
	/// The card-index features switch of the FK module.
	/// </summary>
	public interface IFKFCardIndexFeaturesSwitch : ICardIndexFeaturesSwitch
	{
	}
}
