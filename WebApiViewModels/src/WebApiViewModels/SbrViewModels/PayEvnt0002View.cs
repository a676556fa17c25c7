/*
 * An empty 0002 employer row that inherits every shared employer member.
 */
namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002View : PayEvntViewBase
    {
    }
}
