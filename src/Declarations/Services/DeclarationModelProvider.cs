/*
 * Keeps a map from declaration key to model type, filled through RegisterDeclarationModel<T>. Each
 * GetDeclarationModel call builds a fresh instance of the registered type, and an unknown key
 * gives null rather than an exception.
 */
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DeclarationModelProvider : IDeclarationModelProvider
    {
        private IDictionary<string, Type> declarationModels;

        public DeclarationModelProvider()
        {
            declarationModels = new Dictionary<string, Type>();
        }

        public IDeclarationModel GetDeclarationModel(string declarationKey)
        {
            if (declarationModels.TryGetValue(declarationKey, out var modelType))
            {
                // Activator needs a public parameterless constructor on the registered type. Each
                // call returns a new instance, so callers never share a model.
                IDeclarationModel model = (IDeclarationModel)Activator.CreateInstance(modelType);
                if (model == null)
                {
                    throw new ModelForEDeclarationException("Brak modelu danych do obsługi generowania e-Deklaracji typu '" +
                                                   declarationKey + "'");
                }

                return model;
            }

            return null;
        }

        public void RegisterDeclarationModel<T>(string key) where T : IDeclarationModel
        {
            // Registering a key that already exists does nothing, so the first type registered for
            // a key wins.
            if (!declarationModels.ContainsKey(key))
            {
                declarationModels.Add(key, typeof(T));
            }
        }
    }
}
