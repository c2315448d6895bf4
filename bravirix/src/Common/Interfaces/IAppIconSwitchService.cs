/*
 * Platform contract to switch the app icon by name, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace bravirix.Common.Interfaces
{
    public interface IAppIconSwitchService
    {
        Task<bool> SwitchAppIcon(string iconName);
    }
}
