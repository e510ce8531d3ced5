/*
 * Assigns a booking template to the contractor NIP, invoice kind and invoice type combinations of
 * selected KSeF invoices, storing one reconciliation-template row per combination.
 * AssignBookingTemplate removes any rows for those combinations and, unless the template id is 0,
 * recreates them with the new template id, all within one transaction. Passing 0 therefore only
 * clears the assignment. ValidateInvoices and ValidateTemplate report problems as lists of
 * messages instead of throwing. AssignBookingTemplate does not call either of them.
 */
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Lorvomex.PL.Common.eArchive.DTO;
using Symfonia.Business.Cloud.Interfaces.DTO;
using Sage.PL.FK.Api.BusinessLayer.Helpers;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Repository rows are keyed by NIP, kind and type. The current year id is stored on each
	/// created row.
	/// </summary>
	public class KSeFInvoiceBookingTemplateAssignmentService : IKSeFInvoiceBookingTemplateAssignmentService
	{
		private readonly IDateProvider _dateProvider;
		private readonly IBookingTemplateRepository _bookingTemplateRepository;
		private readonly IVatRegisterDefinitionRepository _vatRegisterDefinitionRepository;
		private readonly IGenericRepository<KsefReconciliationTemplateDTO> _ksefReconciliationTemplateRepository;
		private readonly IKSeFBookingTemplateService _bookingTemplateService;
		private const string AssignBookingTemplateErrorMessage = "Nie można przypisać wzorca jednocześnie do faktur zakupowych i sprzedażowych. Wybierz dokumenty tego samego rodzaju, aby wskazać wzorzec.";
		private const string EmptyNipErrorMessage = "Nie można przypisać wzorca do kontrahentów bez uzupełnionego numeru identyfikacyjnego.";
		public KSeFInvoiceBookingTemplateAssignmentService(
			IDateProvider dateProvider,
			IBookingTemplateRepository bookingTemplateRepository,
			IVatRegisterDefinitionRepository vatRegisterDefinitionRepository,
			IGenericRepository<KsefReconciliationTemplateDTO> ksefReconciliationTemplateRepository,
			IKSeFBookingTemplateService bookingTemplateService)
		{
			_dateProvider = dateProvider;
			_bookingTemplateRepository = bookingTemplateRepository;
			_vatRegisterDefinitionRepository = vatRegisterDefinitionRepository;
			_ksefReconciliationTemplateRepository = ksefReconciliationTemplateRepository;
			_bookingTemplateService = bookingTemplateService;
		}

		public void AssignBookingTemplate(IList<KSeFCardIndexDTO> invoices, int templateId)
		{
			// Distinct on a value tuple compares its components. For example, three invoices where
			// two share the same NIP, kind and type produce two keys, so each combination is
			// deleted and created once.
			var keys = invoices.Select(dto =>
			(
				Nip: KSeFCardIndexDTOHelper.GetNip(dto),
				Kind: KSeFCardIndexDTOHelper.GetKind(dto),
				Type: KSeFCardIndexDTOHelper.GetType(dto)
			))
			.Distinct()
			.ToList();
			// DeleteData and CreateData open Required scopes that join this ambient one, so the
			// delete and the create commit or roll back together. If an exception skips Complete,
			// disposing the scope rolls back both steps.
			using (var tran = new TransactionScope(TransactionScopeOption.Required))
			{
				DeleteData(keys);
				// default for int is 0, so a zero template id leaves the combinations with no row
				// after the delete.
				if (templateId != default)
				{
					CreateData(keys, templateId);
				}
				tran.Complete();
			}
		}

		/// <summary>
		/// Only checks that the invoices are all the same kind and that every invoice has a NIP. A
		/// null or empty list returns no messages, and both messages can be returned together.
		/// </summary>
		public List<string> ValidateInvoices(IList<KSeFCardIndexDTO> invoices)
		{
			var messages = new List<string>();
			if (invoices == null || !invoices.Any())
				return messages;

			// Every invoice is compared with the kind of the first invoice, so any mix of kinds
			// adds a single message.
			var invoiceKind = KSeFCardIndexDTOHelper.GetKind(invoices.First());
			if (invoices.Any(x => KSeFCardIndexDTOHelper.GetKind(x) != invoiceKind))
				messages.Add(AssignBookingTemplateErrorMessage);

			if (invoices.Any(x => string.IsNullOrEmpty(KSeFCardIndexDTOHelper.GetNip(x))))
				messages.Add(EmptyNipErrorMessage);
			return messages;
		}

		/// <summary>
		/// Deletes by primary key, with the enum values cast to int to form the key values. It
		/// throws if keys is null.
		/// </summary>
		private void DeleteData(IEnumerable<(string Nip, InvoiceBoundEnumType Kind, RodzajFaktury Type)> keys)
		{
			if (keys == null)
				throw new ArgumentNullException(nameof(keys));
			using (var tran = new TransactionScope(TransactionScopeOption.Required))
			{
				foreach (var key in keys)
				{
					_ksefReconciliationTemplateRepository.DeleteByPK(new object[] { key.Nip, (int)key.Kind, (int)key.Type });
				}
				tran.Complete();
			}
		}

		/// <summary>
		/// Creates one row per key with the given template id. GetCurrentYearId is called once per
		/// row.
		/// </summary>
		private void CreateData(IEnumerable<(string Nip, InvoiceBoundEnumType Kind, RodzajFaktury Type)> keys, int templateId)
		{
			if (keys == null)
				throw new ArgumentNullException(nameof(keys));
			using (var tran = new TransactionScope(TransactionScopeOption.Required))
			{
				foreach (var key in keys)
				{
					var dto = new KsefReconciliationTemplateDTO
					{
						Nip = key.Nip,
						Kind = key.Kind,
						Type = key.Type,
						TemplateId = templateId,
						YearId = _dateProvider.GetCurrentYearId()
					};
					_ksefReconciliationTemplateRepository.Create(dto);
				}
				tran.Complete();
			}
		}

		/// <summary>
		/// A null or zero template id means there is no template to check, matching how
		/// AssignBookingTemplate treats 0 as clearing the assignment. If the template is not found
		/// for the current year, a single error is returned and no further checks run.
		/// </summary>
		public List<string> ValidateTemplate(int? templateId, IList<KSeFCardIndexDTO> invoices)
		{
			var errors = new List<string>();
			if ((templateId == null) || (templateId == 0))
				return errors;
			var yearId = _dateProvider.GetCurrentYearId();
			var bookingTemplate = _bookingTemplateRepository.ReadTemplate(yearId, templateId.Value);
			if (bookingTemplate == null)
			{
				errors.Add($"Nie znaleziono wzorca księgowania o identyfikatorze {templateId.Value} dla roku obrotowego {yearId}.");
				return errors;
			}

			var vatRegisters = PrepareVatRegisters(bookingTemplate);
			// The list holds one invoice type per invoice, without removing duplicates, and is
			// passed to the booking template service together with the resolved VAT registers.
			var rodzajeFaktur = invoices.Select(x => KSeFCardIndexDTOHelper.GetType(x)).ToList();
			var validationMessages = _bookingTemplateService.Validate(bookingTemplate, vatRegisters, rodzajeFaktur);
			// Each message from the service is appended directly to the fixed prefix.
			errors.AddRange(validationMessages.Select(x => "Nie można przypisać wzorca." + x));
			return errors;
		}

		/// <summary>
		/// Loads all VAT register definitions once. Each of the template's VAT registers is then
		/// joined to its definition by RegistryDefinitionId: name, register type and register kind
		/// come from the definition, and every other field comes from the template's register. A
		/// register whose definition is missing throws instead of producing a validation message.
		/// </summary>
		private List<AmsFileVatRegister> PrepareVatRegisters(Interfaces.DTO.BookingTemplateDTO bookingTemplate)
		{
			var definitions = _vatRegisterDefinitionRepository.ReadAllVatRegisterDefinitions();
			var vatRegisters = new List<AmsFileVatRegister>();

			foreach (var vatRegister in bookingTemplate.VatRegisters)
			{
				var definition = definitions.FirstOrDefault(v => v.Id == vatRegister.RegistryDefinitionId);
				if (definition == null)
					throw new InvalidOperationException($"Nie znaleziono definicji rejestru VAT o identyfikatorze {vatRegister.RegistryDefinitionId}.");

				var amsRegister = new AmsFileVatRegister
				{
					Id = vatRegister.Id,
					RegistryDefinitionId = vatRegister.RegistryDefinitionId,
					Name = definition.Name,
					Rate = vatRegister.Rate,
					RegisterType = definition.RegisterType,
					RegisterKind = definition.RegisterKind,
					PurchaseRegisterType = vatRegister.PurchaseRegisterType,
					Marker = vatRegister.Marker,
					UeMarker = vatRegister.UeMarker,
					ServiceMarker = vatRegister.ServiceMarker,
					VatRegisterBreakdownParentId = vatRegister.VatRegisterBreakdownParentId,
					VatRegisterBreakdownType = vatRegister.VatRegisterBreakdownType
				};

				vatRegisters.Add(amsRegister);
			}

			return vatRegisters;
		}
	}
}
