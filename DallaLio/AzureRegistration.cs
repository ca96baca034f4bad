using System.Collections.Generic;

namespace DallaLio
{
    /// <summary>
    /// Registers this device for push notifications under the given tags; each platform head
    /// provides it through the DependencyService.
    /// </summary>
    public interface AzureRegistration
    {
        void Register(List<string> tags);
    }
}
