/*
 * Runs the export of one declaration. It checks the id and target path, then gets the plugin and
 * an empty model for the declaration key. The plugin fills that model in place from the stored
 * data for the id and guid, and only then is the model written as XML to the file, so this order
 * of steps is required.
 */
using System;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DeclarationSerializerService : IDeclarationSerializerService
    {
        private readonly IDataPluginForDeclarationProvider dataPluginForDeclarationProvider;
        private readonly IDeclarationSerializer declarationSerializer;
        private readonly IDeclarationModelProvider declarationModelProvider;

        public DeclarationSerializerService(
            IDeclarationSerializer declarationSerializer,
            IDeclarationModelProvider declarationModelProvider,
            IDataPluginForDeclarationProvider dataPluginForDeclarationProvider
            )
        {
            this.declarationSerializer = declarationSerializer;
            this.declarationModelProvider = declarationModelProvider;
            this.dataPluginForDeclarationProvider = dataPluginForDeclarationProvider;
        }

        public void SerializeDeclarationToXml(string declarationKey, int declarationId, Guid dataGuid, string xmlFilePath)
        {
            // Only zero is rejected here; negative ids are passed on to the plugin.
            if (declarationId == 0)
            {
                throw new InvalidArgumentException("", new ArgumentOutOfRangeException(nameof(declarationId)));
            }

            if (string.IsNullOrWhiteSpace(xmlFilePath))
            {
                throw new InvalidArgumentException("Pusta ścieżka zapisu e-Deklaracji.",
                    new ArgumentNullException(nameof(xmlFilePath)));
            }

            // A missing plugin throws at this step, before any model is created or any file is
            // touched.
            IDeclarationDataPlugin plugin =
                this.dataPluginForDeclarationProvider.GetDataPluginForDeclaration(declarationKey);
            // An unregistered key yields a null model, which is handed to the plugin as it is.
            IDeclarationModel model = this.declarationModelProvider.GetDeclarationModel(declarationKey);

            plugin.FillDeclarationModel(model, declarationId, dataGuid);

            // Serialization errors surface as SerializerForEDeclarationException, and the target
            // file is overwritten if it exists.
            this.declarationSerializer.SerializeToFile(model, xmlFilePath);
        }
    }
}
