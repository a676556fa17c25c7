/*
 * Carries one import header: a nullable id plus ImportSource and Payload, both held as plain
 * strings.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class AnnualisedSalImportHeaderView
    {
        public virtual Nullable<int> AnnualisedSalImportHeaderId { get; set; }
        public virtual string ImportSource { get; set; }
        public virtual string Payload { get; set; }
    }
}
