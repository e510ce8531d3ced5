/*
 * Turns a declaration model into indented UTF-8 XML with XmlSerializer, either as a string or
 * written to a file. SerializeToFile builds the whole string through SerializeToString first and
 * then writes it out. Errors on either path are rethrown as SerializerForEDeclarationException,
 * with the original as the inner exception.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DeclarationSerializer : IDeclarationSerializer
    {
        public void SerializeToFile(IDeclarationModel declarationModel, string filePath)
        {
            try
            {
                string serialized = SerializeToString(declarationModel);

                // File.Create overwrites an existing file. The StreamWriter writes UTF-8 by
                // default, which matches the encoding named in the XML declaration.
                using (FileStream fileStream = File.Create(filePath))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.Write(serialized);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure inside SerializeToString is already a
                // SerializerForEDeclarationException, so it arrives here wrapped a second time.
                throw new SerializerForEDeclarationException("Błąd serializacji modelu danych e-Deklaracji.", e);
            }
        }

        public string SerializeToString(IDeclarationModel declarationModel)
        {
            string output = string.Empty;

            try
            {
                using (StringWriterUtf8 stringWriter = new StringWriterUtf8())
                {
                    // The serializer is built for the runtime type, so the concrete model's own
                    // root element and member attributes decide the output.
                    XmlSerializer xSer = new XmlSerializer(declarationModel.GetType());

                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 }))
                    {
                        xSer.Serialize(xmlWriter, declarationModel, declarationModel.GetDeclarationModelNamespaces());
                    }

                    // This is read only after the XmlWriter has been disposed, because disposing
                    // flushes its buffered output into stringWriter.
                    output = stringWriter.ToString();
                }
            }
            catch (Exception e)
            {
                throw new SerializerForEDeclarationException("Błąd serializacji modelu danych e-Deklaracji.", e);
            }

            return output;
        }

        /// <summary>
        /// A plain StringWriter reports UTF-16, and an XmlWriter over a TextWriter writes that
        /// writer's encoding into the XML declaration. This override makes the declaration say
        /// utf-8.
        /// </summary>
        private class StringWriterUtf8 : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
