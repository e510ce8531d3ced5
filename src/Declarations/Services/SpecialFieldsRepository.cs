/*
 * Reads the special-field definitions for one declaration type and version from an XML file in the
 * entry assembly's folder. Every element below the root becomes one SpecialFieldDefinition.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;

    using Interfaces;
    using DTO;

    public class SpecialFieldsRepository : ISpecialFieldsRepository
    {
        public IReadOnlyCollection<SpecialFieldDefinition> ReadAllSpecialFields(string declarationType, string declarationVersion)
        {
            var root = XDocument.Load(this.GetFilePath(declarationType, declarationVersion)).Root;
            // Descendants walks all depths, so nested elements become definitions as well; the
            // root itself is not included.
            var specialFieldsNodesSet = root.Descendants();

            var result = new List<SpecialFieldDefinition>();
            foreach (var node in specialFieldsNodesSet)
            {
                var item = new SpecialFieldDefinition();

                // The element's local name becomes FieldName. Each attribute is optional and stays
                // null when absent.
                item.FieldName = node.Name.LocalName;
                item.RepoFieldName = node.Attribute("RepoFieldName")?.Value;
                item.EDeclarationFieldName = node.Attribute("EDeclarationFieldName")?.Value;
                item.Trim = node.Attribute("Trim")?.Value;

                // LeaveBlank is set only when the attribute parses as true or false, ignoring
                // case; otherwise it keeps its default.
                if (bool.TryParse(node.Attribute("LeaveBlank")?.Value, out var leaveBlank))
                {
                    item.LeaveBlank = leaveBlank;
                }

                result.Add(item);
            }

            return result;
        }

        private string GetFilePath(string declarationType, string declarationVersion)
        {
            var executablePath = Assembly.GetEntryAssembly().Location;
            var folder = Path.GetDirectoryName(executablePath);
            // Spaces are dropped and slashes become dashes; for example, type "AB C/D" with
            // version "2" gives Resources/Declarations/ABC-D_2_definitions.xml.
            return Path.Combine(folder, "Resources", "Declarations", $"{declarationType.Replace(" ", string.Empty).Replace("/", "-")}_{declarationVersion}_definitions.xml");
        }
    }
}
