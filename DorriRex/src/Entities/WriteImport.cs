using System.ComponentModel.DataAnnotations;

namespace DorriRex.Entities
{
}
