/*
 * Chooses a dashboard maker for a server object by naming convention, using the default maker when
 * no matching class exists.
 */
using DbStudio.Core;
using System;
using System.Reflection;

namespace DbStudio.Data.Common.Dashboard {
    internal class DefaultDashboardMakerFactory : IDashboardMakerFactory {

        private string BaseNamespace = "DbStudio.Data.Common.Dashboard";

        private string ClassNameSuffix = "DashboardMaker";

        [Obfuscation(Exclude = true)]
        public IDashboardMaker GetDashboardMaker(IServerChild serverChild) {
            // For a Table the type name looked up is
            // "DbStudio.Data.Common.Dashboard.TableDashboardMaker". The class needs a constructor
            // that takes the object, otherwise CreateInstance throws. A found type that is not an
            // IDashboardMaker falls back to the default maker.
            Type typeEx = FwExtensions.GetTypeEx(BaseNamespace + "." + serverChild.GetType().Name + ClassNameSuffix);
            if (typeEx != null) {
                if (!(Activator.CreateInstance(typeEx, serverChild) is IDashboardMaker result)) {
                    return new DefaultDashboardMaker(serverChild);
                }
                return result;
            }
            return new DefaultDashboardMaker(serverChild);
        }
    }

}
