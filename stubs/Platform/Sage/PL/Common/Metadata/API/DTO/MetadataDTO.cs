// Stand-in for the metadata module's DTO base: named fields kept as XML, change tracking and warnings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public abstract class DataField
    {
        public bool IsChanged { get; protected set; }

        public abstract string Text { get; }

        public abstract void Load(string text);
    }

    public class DataField<T> : DataField
    {
        private T value;

        public T Value
        {
            get => value;
            set
            {
                if (!Equals(this.value, value))
                {
                    this.value = value;
                    IsChanged = true;
                }
            }
        }

        public string DisplayValue => value?.ToString();

        public override string Text => value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

        public void SetValue(T newValue)
        {
            Value = newValue;
        }

        public override void Load(string text)
        {
            value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public abstract class MetadataDTO
    {
        public List<DataFieldMessage> Warnings { get; } = new List<DataFieldMessage>();

        public bool IsChanged => Fields().Any(f => f.Field.IsChanged);

        public void AddWarning(string message)
        {
            Warnings.Add(new DataFieldMessage(message, null, MessageSeverity.Warning));
        }

        private IEnumerable<(string Name, DataField Field)> Fields()
        {
            return GetType().GetProperties().Where(p => typeof(DataField).IsAssignableFrom(p.PropertyType))
                .Select(p => (p.Name, (DataField)p.GetValue(this))).Where(f => f.Item2 != null);
        }

        /// <summary>
        /// One element per field; a field without a value is left out.
        /// </summary>
        public string ToXml()
        {
            return new XElement(GetType().Name, Fields().Where(f => f.Field.Text != null)
                .Select(f => new XElement(f.Name, f.Field.Text))).ToString();
        }

        public void LoadXml(string xml)
        {
            var root = XElement.Parse(xml);
            foreach (var (name, field) in Fields())
            {
                var element = root.Element(name);
                if (element != null)
                {
                    field.Load(element.Value);
                }
            }
        }
    }
}
