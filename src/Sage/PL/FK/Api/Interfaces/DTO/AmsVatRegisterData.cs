/*
 * Holds the VAT register entries of one invoice; the list starts empty.
 */
using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsVatRegisterData
	{
		public List<AmsVatRegisterEntry> Entries { get; set; } = new List<AmsVatRegisterEntry>();
	}
}
