/*
 * Supplies the current user's id; the example host returns a fixed one.
 */
namespace Lordetro.Em2s.Application.Web.API.Identity
{
    public interface IIdentityService
    {
        string CurrentUserId { get; }
    }
}
