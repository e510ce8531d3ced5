// Stand-in for the common documents client: the e-document registry and the e-declaration licence.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Bus;

namespace Sage.PL.CommonDocuments.Client
{
    public static class ClientFacade
    {
        private static readonly List<(string Name, IIdentifier Id)> declarations = new List<(string, IIdentifier)>();

        public static bool IsElectronicTaxDeclarationEnabled { get; set; }

        /// <summary>
        /// The e-declaration licence: never held here.
        /// </summary>
        public static bool IsElectronicTaxDeclarationExisting => false;

        public static void AddDeclaration(string name, IIdentifier id)
        {
            lock (declarations)
                declarations.Add((name, id));
        }

        public static bool RemoveDeclaration(Guid guid)
        {
            lock (declarations)
                return declarations.RemoveAll(d => d.Id.GuidId == guid) > 0;
        }

        public static void CheckDeclarationExists(string name, ref bool exists, ref IIdentifier identifier)
        {
            lock (declarations)
            {
                var found = declarations.FirstOrDefault(d => d.Name == name);
                exists = found.Id != null;
                identifier = found.Id;
            }
        }

        public static void CheckDeclarationExists(CIdentifier identifier, ref bool exists)
        {
            lock (declarations)
                exists = declarations.Any(d => d.Id.GuidId == identifier.GuidId);
        }
    }
}
