using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.API.Extensions;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Usługa obsługująca zwracanie metadanych UI dla deklaracji VAT UE i VAT UEK
	/// </summary>
	public class DeclarationUIMetadataService : IUIMetadataService
	{
		private readonly IDataToValuesService dataToValuesService;
		private readonly IOperationsPermissionsService permissionsService;


		/// <summary>
		/// Ścieżki reprezentujące źródła danych, na potrzeby pobierania widoków UI (AltViews).
		/// </summary>
		public static IList<string> DataXPaths => new string[]
		{
			XPathExtensions.JoinWithRoot("VAT_UE_Declaration"),
			XPathExtensions.JoinWithRoot("VAT_UEK_Declaration"),
		};


		public DeclarationUIMetadataService(IDataToValuesService dataToValuesService, IOperationsPermissionsService permissionsService)
		{
			this.dataToValuesService = dataToValuesService;
			this.permissionsService = permissionsService;
		}


		/// <summary>
		/// Wymagane przez <see cref="IUIMetadataService"/>. Zwraca metadane UI.
		/// </summary>
		public UIOperationResult GetUIMetadata(ExecuteUIOperationArgs args)
		{
			// With no metadata there is nothing to parse, so the result carries null metadata.
			if (args.UIMetadata == null)
			{
				return new UIOperationResult(args, null);
			}

			return new UIOperationResult(args, ModifyUIMetadata(args));
		}

		/// <summary>
		/// Ujednolica metadane UI pod kontem potrzeb komponentów UI po stronie klienta HTML.
		/// </summary>
		private string ModifyUIMetadata(ExecuteUIOperationArgs args)
		{
			// A missing IsEdited parameter is treated as not editing.
			bool isEdited = args.GetParam("IsEdited", false);
			XDocument uiMetadata = XDocument.Parse(args.UIMetadata);

			// The navigation style is touched only for these operations. For the others the grid
			// keeps whatever style its metadata already has.
			if (new List<string> { "Undo", "Edit", "Update" }.Contains(args.OperationName))
			{
				SetFGridNavigationStyle(uiMetadata, isEdited);
			}

			// The filter is applied for every operation, independent of the navigation change.
			SetFGridFilterString(uiMetadata, args);

			return uiMetadata.ToString();
		}

		/// <summary>
		/// Ustawia sposób nawigacji po komórkach w gridzie z danymi (grid nazywany w XMLu FGrid, a w JS UIPartGridTableBody). 
		/// Grid musi zawierać informaję w UI Metadata na temat typu nawigacji po komórkach. 
		/// Gdy grid jest w trybie edycji - ta konfiguracja pozwala na nawigowanie za pomocą strzałek i tabulatora.
		/// Domyślnie w edycji grid nie pozwala na nawigowanie i taka potrzeba powstała tworząc edycję deklaracji.
		/// </summary>
		/// <param name="uiMetadata">Metadane UI deklaracji.</param>
		/// <param name="isEdited">Określa czy edytuje deklarację.</param>
		protected virtual void SetFGridNavigationStyle(XDocument uiMetadata, bool isEdited)
		{
			// When no grid element is found, the metadata is returned unchanged.
			var element = uiMetadata.Root.GetElementByPartialAttributePath(
				new List<string> { "PartFGrid" }, "Name");

			// "Cell" allows moving between cells with the arrow keys and Tab while editing. "None"
			// applies outside editing.
			element?.SetAttributeValue("NavigationStyle",
				isEdited ? "Cell" : "None");
		}


		/// <summary>
		/// Ustawia parametr FilterString gridu, aby mógł wyfiltrować poprawne dane.
		/// </summary>
		protected virtual void SetFGridFilterString(XDocument uiMetadata, ExecuteUIOperationArgs args)
		{
			// A missing or non-boolean ShowOnlyCorrected leaves FilterString untouched.
			if (args.OperationParams.TryGetValue("ShowOnlyCorrected", out object value))
			{
				if (value is bool showCorrected)
				{
					var element = uiMetadata.Root.GetElementByPartialAttributePath(
						new List<string> { "PartFGrid" }, "Name");

					// Setting null through SetAttributeValue removes the attribute, so passing
					// false clears an earlier corrected-only filter instead of storing an empty
					// filter.
					element?.SetAttributeValue(
						"FilterString",
						showCorrected ? "[Corrected] = true" : null
					);
				}
			}
		}
	}
}
