using System.Xml.Serialization;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// An e-declaration XML model; it names the namespace prefixes of its document.
    /// </summary>
    public interface IDeclarationModel
    {
        XmlSerializerNamespaces GetDeclarationModelNamespaces();
    }
}
