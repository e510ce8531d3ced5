namespace Sage.PL.FK.Api.Interfaces.Events
{
    /// <summary>
    /// The JPK_KR_PD settings were saved.
    /// </summary>
    public class JpkKrPdSettingsChangedEvent
    {
    }
}
