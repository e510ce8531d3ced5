using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.ApplicationLayer.Factories;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.ApplicationLayer.Implementations;
using Sage.PL.FK.Api.ApplicationLayer.Metadata.Services;
using Sage.PL.FK.Api.ApplicationLayer.Providers;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.ApplicationLayer.Services.eArchive;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer
{
	/// <summary>
	/// The start of the module: registers its classes in the host's container and starts what works
	/// only once created.
	/// </summary>
	public static class ApplicationLayerModule
	{
		public static IServiceCollection AddApplicationLayer(this IServiceCollection services)
		{
			services.AddService<InstancesRegistry>();
			services.AddService<FKCloudDocumentRootNameProvider>();
			services.AddService<FKFCardIndexFeaturesSwitch>();
			services.AddService<FkApplicationRootUserSettings>();
			services.AddService<FkModuleRightToCheck>();
			services.AddService<AccountToStringHelper>();
			services.AddService<QuarterOfTheYearService>();
			services.AddService<FKCurrentFinancialYearProvider>();
			services.AddService<JpkFinancialYearProvider>();
			services.AddService<WorkParametersService>();
			services.AddService<AutoPostingService>();
			services.AddService<FKDictionaryElementsService>();
			foreach (var xpath in FKDictionaryDataOperationsService.DataXPaths)
			{
				services.AddKeyedSingleton<IDataOperationsService, FKDictionaryDataOperationsService>(xpath);
			}
			services.AddService<WorkParametersNotificationServicePlugin>();
			services.AddService<FKFTelemetryService>();
			services.AddService<CopyDocumentToAnotherYearService>();
			services.AddService<CopyDocumentToAnotherYearValidationService>();
			services.AddService<YearDefinitionValidationService>();
			services.AddService<DocumentDefinitionValidationService>();
			services.AddService<OneTimeContractorValidationService>();
			services.AddService<OneTimeContractorDataService>();
			services.AddService<AccountingDocumentExportImportService>();
			services.AddService<AccountsMarkersService>();
			services.AddService<AccountsMarkersExtService>();
			services.AddService<AccountsMarkersRPDService>();
			services.AddService<JpkKrPdSettingsAndDataStateService>();
			services.AddService<FinancialStatementsParametersService>();
			services.AddSingleton<FKBasUpdateHandlers>();
			// The mask check is served through its cache.
			services.AddSingleton<AccountsMaskValidationService>();
			services.AddSingleton<IAccountsMaskValidationService>(p => new AccountsMaskValidationServiceCache(
				p.GetRequiredService<AccountsMaskValidationService>(), p.GetRequiredService<ILoginService>(), p.GetRequiredService<IBasUpdateSubscription>()));
			foreach (var xpath in JPK_KR_PD_SettingsDataOperationsService.DataXPaths)
			{
				services.AddKeyedSingleton<IDataOperationsService, JPK_KR_PD_SettingsDataOperationsService>(xpath);
			}
			services.AddService<KSeFInvoicesExportToAmsFileService>();
			services.AddService<AmsFileValidationService>();
			services.AddService<KSeFBookingTemplateService>();
			services.AddService<KSeFImportSettingsProvider>();
			services.AddKeyedSingleton<IKSeFInvoiceAmsDataProvider, KSeFInvoiceAmsDataProviderV2>("KSEF_V2");
			services.AddKeyedSingleton<IKSeFInvoiceAmsDataProvider, KSeFInvoiceAmsDataProviderV3>("KSEF_V3");
			services.AddTransient<IKSeFAmsExportContext, KSeFAmsExportContext>();
			services.AddService<PdfReportLayout>();
			services.AddService<EDPEntriesExportService>();
			services.AddService<KSeFCardIndexCloudSynchronizationService>();
			services.AddService<KSeFDefaultLoadParameters>();
			services.AddService<InvoiceStatusService>();
			return services;
		}

		public static void Start(IServiceProvider provider)
		{
			// The hub joins the notification plug-ins; the data-operation plug-ins register with it.
			provider.GetRequiredService<IDataNotificationsService>();
			provider.GetKeyedServices<IDataOperationsService>(KeyedService.AnyKey).ToList();
			provider.GetRequiredService<FKBasUpdateHandlers>();
			// AMS files are written and read in code page 1250.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// One instance of T under each of its module interfaces, and an IFactory of each interface
		/// that looks the service up on every Get.
		/// </summary>
		private static IServiceCollection AddService<T>(this IServiceCollection services) where T : class
		{
			services.AddSingleton<T>();
			foreach (var type in typeof(T).GetInterfaces().Where(i => !i.Namespace.StartsWith("System")))
			{
				services.AddSingleton(type, p => p.GetRequiredService<T>());
				typeof(ApplicationLayerModule).GetMethod(nameof(AddFactory), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
					.MakeGenericMethod(type).Invoke(null, new object[] { services });
			}
			return services;
		}

		private static void AddFactory<T>(IServiceCollection services) where T : class
		{
			services.AddSingleton<IFactory<T>>(p => new Factory<T>(() => p.GetRequiredService<T>()));
		}
	}
}
