namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Annotations
{
}
