// Stand-in for Vici.CoolStorage's mapping attributes, written from this program's callers.
using System;

namespace Vici.CoolStorage
{
    /// <summary>The table an entity class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MapToAttribute : Attribute
    {
        public MapToAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Base of the relation attributes: LocalKey is a column of this table, ForeignKey one of the other.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class CSRelationAttribute : Attribute
    {
        public string LocalKey { get; set; }
        public string ForeignKey { get; set; }
    }

    /// <summary>This row's LocalKey column holds the other row's ForeignKey (default Id).</summary>
    public class ManyToOneAttribute : CSRelationAttribute
    {
    }

    /// <summary>As ManyToOne; with LocalKey "Id" both rows share the key.</summary>
    public class OneToOneAttribute : CSRelationAttribute
    {
    }

    /// <summary>Rows of the other table whose ForeignKey column holds this row's LocalKey (default Id).</summary>
    public class OneToManyAttribute : CSRelationAttribute
    {
    }

    /// <summary>Rows of the other table reached through LinkTable (LocalLinkKey to this Id, ForeignLinkKey to theirs).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToManyAttribute : Attribute
    {
        public ManyToManyAttribute(string linkTable)
        {
            LinkTable = linkTable;
        }

        public string LinkTable { get; }
        public string LocalLinkKey { get; set; }
        public string ForeignLinkKey { get; set; }
        public bool Pure { get; set; }
    }

    /// <summary>Accepted for compatibility; relations are always read when first used.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrefetchAttribute : Attribute
    {
    }
}
