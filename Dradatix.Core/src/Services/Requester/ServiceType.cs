/*
 * Four values, named like the List, Lodge, PreFill and PreLodge service contracts.
 */
using System.ServiceModel;
using Dradatix.Core.List;
using Dradatix.Core.Lodge;
using Dradatix.Core.PreFill;
using Dradatix.Core.PreLodge;
using Dradatix.Core.Util;

namespace Dradatix.Core.Services.Requester
{
    public enum ServiceType
    {
        List,
        Lodge,
        Prefill,
        Prelodge,
    }
}
