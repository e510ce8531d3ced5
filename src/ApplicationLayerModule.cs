/*
 * Registers the application layer's services in a Microsoft.Extensions.DependencyInjection
 * collection and, once the provider is built, starts the ones needed before first use. Most
 * classes go through AddService, which makes one singleton per class and forwards each of its
 * non-System interfaces, and an IFactory of each, to that instance. Data-operation services are
 * keyed by the XPaths their classes list, and declaration plugins by the keys in
 * DeclarationPlugins. Start resolves services eagerly and registers each declaration model under
 * its plugin's key, so AddApplicationLayer must run first.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.JPK;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.VIU_DO;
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
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace Sage.PL.FK.Api.ApplicationLayer
{
	/// <summary>
	/// The start of the module: registers its classes in the host's container and starts what works
	/// only once created.
	/// </summary>
	public static class ApplicationLayerModule
	{
		/// <summary>
		/// Only adds descriptors and constructs nothing. Order matters only where two registrations
		/// share a service type, because a single resolution takes the last one added. Returns the
		/// same collection so calls can chain.
		/// </summary>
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
			// There is one keyed descriptor per XPath, so a separate
			// FKDictionaryDataOperationsService singleton exists for each XPath, and an empty
			// DataXPaths registers none. The JPK_KR_PD settings loop further down works the same
			// way.
			foreach (var xpath in FKDictionaryDataOperationsService.DataXPaths)
			{
				services.AddKeyedSingleton<IDataOperationsService, FKDictionaryDataOperationsService>(xpath);
			}
			services.AddService<WorkParametersNotificationServicePlugin>();
			services.AddService<FKFTelemetryService>();
			services.AddService<DeclarationsService>();
			services.AddService<Declarations.Services.DeclarationSerializerService>();
			services.AddService<Declarations.Services.DeclarationSerializer>();
			services.AddService<Declarations.Services.DeclarationModelProvider>();
			services.AddService<Declarations.Services.DataPluginForDeclarationProvider>();
			services.AddService<Declarations.Services.DeclarationDataPluginFactory>();
			services.AddService<Declarations.Services.DeclarationsFillOutService>();
			services.AddService<Declarations.Services.SpecialFieldsRepository>();
			services.AddService<CIT8ValidatorService>();
			services.AddService<DeclarationUIMetadataService>();
			services.AddSingleton<JpkReportsExportService>();
			// The Lazy is itself a singleton, so the declarations service is resolved on the first
			// Value and then reused. Taking the Lazy in a constructor does not build the service
			// at that point.
			services.AddSingleton(p => new Lazy<IDeclarationsService>(() => p.GetRequiredService<IDeclarationsService>()));
			services.AddSingleton(p => new Lazy<IJpkReportRepository>(() => p.GetRequiredService<IJpkReportRepository>()));
			// Only Key and Plugin are used here. Start registers the Model under the same Key, so
			// a single tuple wires up both the plugin and its model.
			foreach (var (key, plugin, _) in DeclarationPlugins)
				services.AddKeyedSingleton(typeof(IDeclarationDataPlugin), key, plugin);
			// This key is not in DeclarationPlugins, so Start registers no model under it. The
			// same plugin class is also keyed as "ORD-ZU_3_3", and each key gets its own instance.
			services.AddKeyedSingleton<IDeclarationDataPlugin, ORDZU_3_DataPlugin>("ORD-ZU_3");
			services.AddService<CopyDocumentToAnotherYearService>();
			services.AddService<RegistrationNumberService>();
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
			// The inner service is resolved by its concrete type, not through
			// IAccountsMaskValidationService, so this factory never resolves itself. Callers of
			// the interface get the cache wrapping that one instance.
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
			// The two providers differ only by key. A consumer asks for "KSEF_V2" or "KSEF_V3",
			// and an unkeyed request for the interface finds neither.
			services.AddKeyedSingleton<IKSeFInvoiceAmsDataProvider, KSeFInvoiceAmsDataProviderV2>("KSEF_V2");
			services.AddKeyedSingleton<IKSeFInvoiceAmsDataProvider, KSeFInvoiceAmsDataProviderV3>("KSEF_V3");
			services.AddTransient<IKSeFAmsExportContext, KSeFAmsExportContext>();
			services.AddService<PdfReportLayout>();
			services.AddService<EDPEntriesExportService>();
			services.AddService<KSeFCardIndexCloudSynchronizationService>();
			services.AddService<KSeFDefaultLoadParameters>();
			services.AddService<InvoiceStatusService>();
			services.AddService<KSeFInvoiceBookingTemplateAssignmentService>();
			services.AddService<KSeFInvoicesImportToBufferService>();
			services.AddService<KSeFInvoicesImportToBufferFromAmsFileService>();
			services.AddService<FkEvidenceNumbers>();
			services.AddService<JpkKrPdReportDataService>();
			// One cache per export: the JPK module's working context keeps it and disposes of it.
			services.AddTransient<IJpkKrPdDataSourceWithCache, JpkKrPdDataSourceWithCache>();
			return services;
		}

		/// <summary>
		/// The declaration keys with the data plugin and the XML model of each.
		/// </summary>
		private static readonly (string Key, Type Plugin, Type Model)[] DeclarationPlugins =
		{
			("CIT-8E_3", typeof(CIT8E_3_DataPlugin), typeof(CIT8E_3_Declaration)),
			("CIT/EZ_3_3", typeof(CITEZ_3_DataPlugin), typeof(Declarations.CIT8E.v3.Zalacznik_CIT_EZ)),
			("ORD-ZU_3_3", typeof(ORDZU_3_DataPlugin), typeof(Declarations.CIT8E.v3.Zalacznik_ORDZU)),
			("CIT-8E_4", typeof(CIT8E_4_DataPlugin), typeof(CIT8E_4_Declaration)),
			("CIT/EZ_3_4", typeof(CITEZ_4_DataPlugin), typeof(Declarations.CIT8E.v4.Zalacznik_CIT_EZ)),
			("ORD-ZU_3_4", typeof(ORDZU_4_DataPlugin), typeof(Declarations.CIT8E.v4.Zalacznik_ORDZU)),
			("VIU-DO_2", typeof(VIU_DO_DataPlugin), typeof(VIU_DO_Declaration)),
		};

		/// <summary>
		/// Resolving singletons here runs their constructors at startup rather than at first use.
		/// The last step registers the code page provider; without it, Encoding.GetEncoding(1250)
		/// is unavailable on .NET Core and later.
		/// </summary>
		public static void Start(IServiceProvider provider)
		{
			// The hub joins the notification plug-ins; the data-operation plug-ins register with it.
			provider.GetRequiredService<IDataNotificationsService>();
			// ToList forces the enumeration, which constructs every keyed IDataOperationsService
			// registered above; the list itself is discarded.
			provider.GetKeyedServices<IDataOperationsService>(KeyedService.AnyKey).ToList();
			var declarationModelProvider = provider.GetRequiredService<IDeclarationModelProvider>();
			// RegisterDeclarationModel is generic in the model type, which is known only from the
			// table, so each call is built by reflection. For example, the "CIT-8E_4" tuple
			// becomes RegisterDeclarationModel<CIT8E_4_Declaration>("CIT-8E_4"). An exception
			// thrown inside arrives wrapped in TargetInvocationException.
			foreach (var (key, _, model) in DeclarationPlugins)
				typeof(IDeclarationModelProvider).GetMethod(nameof(IDeclarationModelProvider.RegisterDeclarationModel)).MakeGenericMethod(model)
					.Invoke(declarationModelProvider, new object[] { key });
			provider.GetRequiredService<JpkReportsExportService>();
			provider.GetRequiredService<IDeclarationsService>();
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
			// Every forwarding registration returns the one T instance, so all of T's interfaces
			// share its state. Interfaces whose namespace starts with "System" are skipped: a
			// class implementing IDisposable and one module interface is registered under the
			// module interface only.
			foreach (var type in typeof(T).GetInterfaces().Where(i => !i.Namespace.StartsWith("System")))
			{
				services.AddSingleton(type, p => p.GetRequiredService<T>());
				// AddFactory is private and static, hence NonPublic | Static. MakeGenericMethod
				// closes it over the interface found at run time.
				typeof(ApplicationLayerModule).GetMethod(nameof(AddFactory), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
					.MakeGenericMethod(type).Invoke(null, new object[] { services });
			}
			return services;
		}

		private static void AddFactory<T>(IServiceCollection services) where T : class
		{
			// The factory captures the provider p. Because the interface resolves to the
			// AddService singleton, every lookup through the factory yields the same instance.
			services.AddSingleton<IFactory<T>>(p => new Factory<T>(() => p.GetRequiredService<T>()));
		}
	}
}
