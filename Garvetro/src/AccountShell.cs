/*
 * Logs out of the account; it returns early when not logged in, and throws
 * NotAllProjectsClosedException while the engine still holds any project.
 */
using ZenlaNia.Garvetro.Licensing;
using System.Linq;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Shell
{
    public static class AccountShell
    {
        public static async Task LogoutAsync()
        {
            if (!GarvetroAccount.IsLoggedIn)
                return;

            if (Program.Engine.Projects.Any())
                throw new NotAllProjectsClosedException();

            await GarvetroAccount.LogoutAsync();
        }
    }
}
