/*
 * One operation that sends a prepared request and returns its response.
 */
namespace Dradatix.Core.Services.Requester
{
    public interface IServiceQuery
    {
        IResponse SendRequest(IRequest request);
    }
}
