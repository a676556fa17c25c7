/*
 * Holds only a long Id key, virtual so NHibernate can proxy it.
 */
namespace EvlaVo.Utils
{
    public class AuditHeaderView
    {
        public virtual long Id { get; set; }
    }

}
