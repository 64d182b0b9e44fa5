/*
 * Identifies object kinds whose support can be checked per engine. The values are grouped by
 * thousands: 1000s for server objects, 3000s for database objects and 5000s for schema objects.
 */
using System;

namespace DbStudio.Data.Common
{
    internal enum DbFeature
    {
        // Server objects
        Server = 1000,
        ServerLogin = 1001,
        Job = 1002,

        // Database objects
        Database = 3000,
        DatabaseUser = 3001,
        Schema = 3002,
        Extension = 3003,
        Language = 3004,
        ForeignDataWrapper = 3005,

        // Schema objects (Selectable)
        Table = 5000,
        View = 5001,
        StoredProcedure = 5002,
        Function = 5003,
        FunctionOverload = 5004,
        Index = 5005,
        Trigger = 5006,
        ForeignTable = 5007
    }
}
