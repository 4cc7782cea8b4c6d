/*
 * Runs a new BootstrapperRunner over the caller's modules in their given order, with a
 * PlatformModule prepended ahead of them.
 */
using System.Linq;

namespace SolmeTix
{
    public static class Bootstrapper
    {
        public static void Run(params Module[] modules)
        {
            var bootstrapper = new BootstrapperRunner();

            bootstrapper.Run(modules.Prepend(new PlatformModule()).ToArray());
        }
    }
}
