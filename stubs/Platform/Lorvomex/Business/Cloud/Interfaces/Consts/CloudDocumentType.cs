// Stand-in for the cloud module's document types.
namespace Lorvomex.Business.Cloud.Interfaces.Consts
{
	public enum CloudDocumentType
	{
		KSeF_SubmittedInvoice,
		Accounting_Dicers
	}
}
