using System.Collections.Generic;
using System.Xml.Serialization;

namespace selmcrmi.FiltersSettings
{
    public enum FieldOperator
    {
        Equal,
        NotEqual,
        Less,
        More
    }

    public enum LinkOperator
    {
        And,
        Or
    }

    /// <summary>
    /// One condition of a filter, linked to the next line by LineLinkOperator. An extended line
    /// tests a field of the event's data, named by FieldName.
    /// </summary>
    public class FilterLine
    {
        [XmlAttribute] public int OpenBracketsCount { get; set; }
        [XmlAttribute] public int ClosedBracketsCount { get; set; }
        [XmlAttribute] public bool IsExtended { get; set; }
        [XmlAttribute] public string FieldName { get; set; }
        [XmlAttribute] public string SqlFieldName { get; set; }
        [XmlAttribute] public string Value { get; set; }
        [XmlAttribute] public FieldOperator FieldOperator { get; set; }
        [XmlAttribute] public LinkOperator LineLinkOperator { get; set; }
    }

    public class FilterLines : List<FilterLine>
    {
        public FilterLine GetAt(int index)
        {
            return this[index];
        }
    }

    public class Filter
    {
        [XmlElement("Line")] public FilterLines Lines { get; set; } = new FilterLines();
    }
}
