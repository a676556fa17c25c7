using System;
using FluentNHibernate.Conventions;

namespace EvlaVo.Mappings
{
    /// <summary>
    ///     Convention for all DateTime props, nullable or not, that maps them to the "DateTimeNoMs" custom type
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class DateTimeNoMsConvention : IPropertyConvention
    {

        public void Accept(FluentNHibernate.Conventions.Instances.IPropertyInstance instance)
        {

        }

        public void Apply(FluentNHibernate.Conventions.Instances.IPropertyInstance instance)
        {
            // Only exact DateTime and DateTime? property types match; DateTimeOffset and other
            // date types keep their default mapping.
            if (instance.Property.PropertyType == typeof(System.DateTime) || instance.Property.PropertyType == typeof(Nullable<System.DateTime>))
            {
                // NHibernate resolves the custom type by this name, so a type called
                // "DateTimeNoMs" must be resolvable when mappings are built.
                instance.CustomType("DateTimeNoMs");
            }
        }
    }
}
