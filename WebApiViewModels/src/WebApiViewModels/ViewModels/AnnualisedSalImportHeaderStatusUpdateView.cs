/*
 * Adds a nullable AnnualisedSalImportHeaderId to the members StatusUpdateView carries.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class AnnualisedSalImportHeaderStatusUpdateView : StatusUpdateView
    {
        public virtual Nullable<int> AnnualisedSalImportHeaderId { get; set; }
    }
}
