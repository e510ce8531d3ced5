// Namespaces that CopyDocumentToAnotherYearValidationService.cs imports but takes nothing from; they
// are declared here until types of their own fill them.
namespace Lorvomex.PL.Common.eArchive.API.DTO { }
namespace Sage.PL.Common.Business.Interfaces { }
namespace Sage.PL.FK.Api.Interfaces.Args { }
namespace Sage.PL.FK.Api.ApplicationLayer.Resources { }
