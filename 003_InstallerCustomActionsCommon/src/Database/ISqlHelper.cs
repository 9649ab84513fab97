/*
 * Contract for listing the SQL Server instances found on a machine.
 */
using System.Collections.Generic;

namespace InstallerCustomActions.Common.Database
{
    public interface ISqlHelper
    {
        IList<ISqlInstance> GetSqlInstances();
    }
}
