/*
 * Base class that keeps the EnvironmentManager given at construction for derived settings classes
 * to use.
 */
using SOLRETOR.Data;

namespace SOLRETOR.Business.EnvironmentSettings
{
    public class BaseEnvironmentSettings
    {
        protected EnvironmentManager environmentManager;

        public BaseEnvironmentSettings(EnvironmentManager environmentManager)
        {
            this.environmentManager = environmentManager;
        }
    }
}
